using UnityEngine;
using System;

namespace DB.Physic {
	/// <summary>
	/// Rigid body stepped by IntegratePhysic at world.timeStep. The Apply methods add into
	/// acceleration and torque, and each step consumes and clears both.
	/// </summary>
	public class Body {

		// Linear

		// storate for acceleration
		private Vector3 acceleration;

		// storate for force
		private Vector3 force;

		// storate for angular acceleration
		private Vector3 angularAcceleration;

		// storate for angular force
		private Vector3 torque;

		// velocity
		public Vector3 velocity;
		// angular velocity
		public Vector3 angularVelocity = new Vector3 ();

		// size
		private Vector3 _size;
		// mass
		private float _mass;

		// invertion mass
		private float massInv;

		// inertia tensor
		private Vector3 inertiaTensor = new Vector3(0, 0, 0);

		// directions
		private Vector3 _up = Vector3.up;
		/// <summary>
		/// Refreshed only by IntegratePhysic on steps where the body turns. A direct write to
		/// rotation leaves these stale.
		/// </summary>
		private Vector3 _right = Vector3.right;
		private Vector3 _forward = Vector3.forward;

		// rotation
		public Quaternion rotation = Quaternion.identity;
		/// <summary>
		/// Must stay the inverse of rotation, and is refreshed as rarely as the directions are.
		/// Code that writes rotation directly must also set this.
		/// </summary>
		public Quaternion rotationInv = Quaternion.identity;

		// position
		public Vector3 position;

		// physic world can move this
		public readonly World world;

		// update callback
		public Action onUpdate;

		private bool lockRotation = false;
		private bool lockAngularvelocity = false;
		protected bool lockTransform = false;
		protected bool lockPosition = false;


		public Body(World world) {
			this.world = world;
		}


		// mass Get Set
		public float mass {
			// 1 / value, so a mass of zero gives an infinite inverse. The inertia tensor is not
			// refreshed here; call UpdateTensor after changing mass or size.
			set { 
				_mass = value;
				massInv = 1f / value;
			}
			get{ return _mass; }
		}

		// size Get Set
		public Vector3 size {
			set { 
				_size = value;
			}
			get { return _size; }
		}

		// tensor update
		public void UpdateTensor() {
			// calculate inertia tensor
			inertiaTensor.x = mass * (size.y * size.y + size.z * size.z) / 12f;
			// Solid box inertia, where each axis uses the other two sizes. For example, mass 1200
			// and size (1.45, 1.39, 4.08) give Iy = 1200 * (2.1025 + 16.6464) / 12 = 1874.9.
			inertiaTensor.y = mass * (size.x * size.x + size.z * size.z) / 12f;
			inertiaTensor.z = mass * (size.y * size.y + size.x * size.x) / 12f;
		}

		// up Get
		public Vector3 up { get { return _up; } }
		// right Get
		public Vector3 right { get { return _right; } }
		// forward Get
		public Vector3 forward { get { return _forward; } }

		// pointToWorld
		// convert local point to global point 
		public Vector3 PointToWorld(Vector3 localPoint) {
			return position + rotation * localPoint;
		}

		// vectorToWorld
		// convert vector localVector
		public Vector3 VectorToWorld(Vector3 localVector) {
			return rotation * localVector;
		}

		// velocityAtWorldPoint
		// get velocity at global point
		public Vector3 VelocityAtWorldPoint(Vector3 worldPoint) {
			// Point velocity v + w x r, with r the world offset from position.
			// VelocityAtLocalPoint rotates the local point first.
			return velocity + Vector3.Cross(angularVelocity, worldPoint - position);
		}

		// velocityAtWorldPoint
		// get velocity at local point
		public Vector3 VelocityAtLocalPoint(Vector3 localPoint) {
			return velocity + Vector3.Cross(angularVelocity, rotation * localPoint);
		}


		// lockRotation
		// block rotation in Y axis
		public void LockRotation(bool locked) {
			lockRotation = locked;
			// if status new status true, take the current rotation
			if(locked) {
				// Zeroing the Euler Y angle removes heading and keeps pitch and roll.
				Vector3 euler = rotation.eulerAngles;
				euler.y = 0;
				rotation = Quaternion.Euler(euler);
			}
		}

		// lockAngularVelocity
		// block angular velocity for Y axis
		public void LockAngularVelocity(bool locked) {
			lockAngularvelocity = locked;
		}

		// lockTransform
		// block integration of the body
		public void LockTransform(bool locked) {
			lockTransform = locked;
		}

		// lockPosition
		// block velocity for X and Z axis
		public void LockPosition(bool locked) {
			lockPosition = locked;
		}

		// integrate
		// integrate acceleration for velocity, angular velocity for rotation and get position
		public void IntegratePhysic() {
			// check this not block transform
			if(lockTransform) {
				// This return also skips the clearing at the end of the method. Impulses applied
				// while locked therefore pile up and act on the first unlocked step.
				return;
			}
		


			// get timestep
			float delta = world.timeStep;

			// calculate acceleration
			acceleration += force * massInv * delta;

			// apply acceleration to velocity
			velocity += acceleration * delta;

			// calculate torque magnitude
			float torqueMagnitude = torque.magnitude;

			// check rotation block
			if(lockRotation) {
				// block x velocity
				velocity.x = 0;
			}

			// check position block
			if(lockPosition) {
				// block x and z velocity
				velocity.x = 0;
				velocity.z = 0;
			}

			// apply velocity to position
			position += velocity * delta;

			// we rotate only if have force rotation
			if(torqueMagnitude > 0) {

				// get normalized value of torque axis
				Vector3 torqueAxis = rotationInv * (torque / torqueMagnitude);

				// get inverare body tensor
				float torqueTensorInv = 1f / (inertiaTensor.x * torqueAxis.x * torqueAxis.x 
                    + inertiaTensor.y * torqueAxis.y * torqueAxis.y
                        + inertiaTensor.z * torqueAxis.z * torqueAxis.z);


				// calculate angular acceleration
				angularAcceleration.x += torque.x * torqueTensorInv;
				// Divides the torque by the inertia about the torque's own axis, sum of I_i *
				// a_i^2, with the axis taken into body space. A zero tensor makes this infinite,
				// so UpdateTensor must run first.
				angularAcceleration.y += torque.y * torqueTensorInv;
				angularAcceleration.z += torque.z * torqueTensorInv;
			}


			// applay angular acceleration applayToAngularVelocity
			angularVelocity += angularAcceleration * delta;

			// check block for angular velocity
			if(lockAngularvelocity) {
				// block Y angular velocity
				angularVelocity.y = 0;
			}


			// calculate angulra magnitude
			float angularMagnitude = angularVelocity.magnitude;

			// check angular velocity
			// for rotate only if need rotate
			if(angularMagnitude != 0) {
				// calculate rotate
				Quaternion newRotation = Quaternion.AngleAxis(angularMagnitude * delta * 57.29578f, angularVelocity * (1f / angularMagnitude));

				// applay rotate
				rotation = newRotation * rotation;

				// check rotation block
				if(lockRotation) {
					// block Y rotation
					Vector3 euler = rotation.eulerAngles;
					// With rotation locked, heading is stripped after every turn, as in
					// LockRotation.
					euler.y = 0;
					rotation = Quaternion.Euler(euler);
				}

				// calc invert rotation
				rotationInv = Quaternion.Inverse (rotation);

				// recalculate directions
				_up = rotation * Vector3.up;
				_right = rotation * Vector3.right;
				_forward = rotation * Vector3.forward;

				// apply brake rotate, for slowly stop rotating
				if(angularMagnitude > 0.5f) {
					// Above 0.5 rad/s the spin loses a fixed 0.0001 per step, for example 2 to
					// 1.9999. At or below 0.5 it keeps 99.98% per step, for example 0.4 to
					// 0.39992.
					angularVelocity = angularVelocity * ((angularMagnitude -  0.0001f) / angularMagnitude);
				} else {
					angularVelocity = angularVelocity * 0.9998f;
				}
			}


			// clean force
			force = Vector3.zero;
			// clean acceleration
			acceleration = Vector3.zero;
			// Cleared so that each Apply call affects exactly one step.
			torque = Vector3.zero;
			angularAcceleration = Vector3.zero;
		}


		// applyAcceleration
		// recalculate acceleration without massInv
		public void ApplayAcceleration(Vector3 acceleration) {
			this.acceleration += acceleration;
		}


		// applyForce
		// recalculate force
		public void ApplayForce(Vector3 force) {
			// Adds straight to acceleration, so the force field plays no part here. A zero mass
			// makes massInv infinite.
			acceleration += force * massInv;
		}


		// applyForce
		// recalculate force and torque from global point
		public void ApplayForce(Vector3 force, Vector3 point) {
			// base force
			acceleration += force * massInv;
			
			// direction matrix view point and force vector
			Vector3 cross = Vector3.Cross (point - position, force);
			
			// recalculate torque
			torque.x += cross.x;
			// Torque about the body centre, r x F, with r measured from position.
			torque.y += cross.y;
			torque.z += cross.z;			
		}

		// applayForce
		// recalculate only torque from global force and point
		public void ApplayForceHandle(Vector3 force, Vector3 point) {
			// recalculate torque
			Vector3 cross = Vector3.Cross(point - position, force);
			// Only torque is added here; linear motion is left unchanged.
			torque.x += cross.x;
			torque.y += cross.y;
			torque.z += cross.z;
		}


		// applyTorque
		// recalculate torque
		public void ApplayTorque(Vector3 torque) {
			this.torque.x += torque.x;
			this.torque.y += torque.y;
			this.torque.z += torque.z;
		}


		// applyTorque
		// recalculate torque and convert to local with current rotation
		public void ApplayTorqueLocal(Vector3 torque) {
			// Turns a body-space torque into world space before adding it.
			torque = rotation * torque;
			this.torque.x += torque.x;
			this.torque.y += torque.y;
			this.torque.z += torque.z;
		}


		// applayImpulse
		// apply inpulse to liner velocity and angular velocity
		public void ApplayImpulse(Vector3 impulse, Vector3 point) {
			// decrease impulse force and apply to liner
			velocity += impulse  * massInv;

			// calculate vector
			Vector3 dirVector = point - position;

			// calculate impulse torque
			Vector3 impulseTorque = Vector3.Cross (point - position, impulse);

			// calculate value impulse torque
			float impulseTorqueValue = impulseTorque.magnitude;

			// check torque value
			if(impulseTorqueValue > 0) {
				// calculate torque axis direction
				Vector3 normalisedImpulseTorque = impulseTorque / impulseTorqueValue;
				Vector3 impulseTorqueAxis = rotationInv * normalisedImpulseTorque;


				float impulseTensorInv = 1f / (inertiaTensor.x * impulseTorqueAxis.x * impulseTorqueAxis.x 
                    + inertiaTensor.y * impulseTorqueAxis.y * impulseTorqueAxis.y
                        + inertiaTensor.z * impulseTorqueAxis.z * impulseTorqueAxis.z);


				angularVelocity.x += impulseTorque.x * impulseTensorInv;
				angularVelocity.y += impulseTorque.y * impulseTensorInv;
				angularVelocity.z += impulseTorque.z * impulseTensorInv;
			}
		}


		// hitStaticCollider
		// calculate impulse from static object by collision 
		public void HitStaticCollider(Vector3 contactPoint, Vector3 normal) {
			// ContactWithStatic has already applied normal * j. This adds another 0.3 of it, so
			// the total along the normal is 1.3 * j.
			Vector3 impulse = normal * ContactWithStatic(contactPoint, normal) * 0.3f;
			ApplayImpulse(impulse, contactPoint);
		}


		// ContactWithStatic
		// calculate impulse force
		private float ContactWithStatic(Vector3 contactPoint, Vector3 normal) {
			// calculate static object normal
			Vector3 contactNormal = normal;

			// calculate torque direction axis
			Vector3 contactTorqueAxis = Vector3.Cross(contactPoint - position, normal);

			// normalize if need
			Vector3 normalizeTopRotLocal = contactTorqueAxis.normalized;

			// calculate local space normalize vector
			Vector3 localContactTorqueAxis = rotationInv * normalizeTopRotLocal;

			// calculate impulse torque to force
			float finalContactImpulseTorque = 1f / (inertiaTensor.x * (localContactTorqueAxis.x * localContactTorqueAxis.x) 
                + inertiaTensor.y * (localContactTorqueAxis.y * localContactTorqueAxis.y)
                    + inertiaTensor.z * (localContactTorqueAxis.z * localContactTorqueAxis.z));

			// chack float values
			if(!(finalContactImpulseTorque <= float.MaxValue) || !(finalContactImpulseTorque >= float.MinValue)) {
				// The negated comparisons catch NaN and both infinities. This happens when the
				// contact offset is parallel to the normal: the axis normalizes to zero and the
				// denominator becomes 0.
				finalContactImpulseTorque = 0f;
			}


			// calculate final speed
			float finalSpeed = Vector3.Dot (contactNormal, velocity) + Vector3.Dot (contactTorqueAxis, angularVelocity);

			// apply mass to final speed
			float finalMass = Vector3.Dot (contactNormal, contactNormal) * massInv 
				+ Vector3.Dot (contactTorqueAxis, contactTorqueAxis) * finalContactImpulseTorque;

			// calculated impulse
			float impulse = -finalSpeed / finalMass;

			// check impulse
			if (impulse > 0f) {
				// j is positive only when the contact approaches the surface, so a separating
				// contact gets no impulse. The finalMass term assumes a unit normal.
				impulse *= 0.45f;

				// apply impulse to body
				ApplayImpulse (normal * impulse, contactPoint);

				// return new impIumpulse
				return impulse;
			}

			// return not impulse
			return 0;
		}
	}
}
