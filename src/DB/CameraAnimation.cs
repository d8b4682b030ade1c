/*
 * Drives a camera from two sampled position curves: one gives the camera's position and the other
 * the point it looks at. A roll curve and an FOV curve add to this, and the result is written into
 * an optional camera controller. Instances come only from ParseJSON, and Prepare must run next to
 * hook the curves' and the environment's events and to store the world. Play adds Update to the
 * world's onUpdate, and Pause or Stop remove it. Curve events are passed on to eventProcessing
 * listeners. Removing the environment triggers Remove, which stops playback and unhooks
 * everything.
 */
using System;
using System.Collections.Generic;
using System.Text;
using DB.GUI.Cameras;
using LanteTra;
using LanteTra.Common;
using LanteTra.Tools.Unity;
using UnityEngine;
using LanteTra.UI;

namespace DB
{
	public class CameraAnimation
	{
		/// <summary>
		/// Raised with each curve event name that CurveEvents lets through; DefaultCameraEvents has
		/// a matching signature and can be attached here.
		/// </summary>
		public event Action<String> eventProcessing;

		public PositionCurve cameraPosition;

		public PositionCurve targetPosition;

		/// <summary>
		/// Copied into both curves' relativeTransform at the start of every Sample, so a change
		/// takes effect on the next sample.
		/// </summary>
		public Transform relativeAnchor;

		private Handled cameraController;

		public AnimationCurve rollCurve;

		public AnimationCurve fovCurve;

		private float progress;


		private LanteTra.Environment environment;


		/// <summary>
		/// Set the first time "__complite__" arrives and never cleared in this class, so later
		/// completion events are swallowed.
		/// </summary>
		private bool complited;

			
		private DB.Physic.World world;

		/// <summary>
		/// Private so that ParseJSON is the only way in, which guarantees both curves exist before
		/// Prepare subscribes to them.
		/// </summary>
		private CameraAnimation ()
		{
		}


		/// <summary>
		/// Must be called before Play, Pause or Stop, because those use the world stored here.
		/// </summary>
		public CameraAnimation Prepare(LanteTra.Environment environment, DB.Physic.World world)
		{
			cameraPosition.eventProcessing += CurveEvents;
			targetPosition.eventProcessing += CurveEvents;

			this.world = world;

			this.environment = environment;
			this.environment.eventProcessing += EnvironmentEvent;

			return this;
		}

		/// <summary>
		/// The first "__complite__" pauses playback, sets complited, then falls through and is
		/// forwarded. A repeat returns early without forwarding. Any other name is forwarded
		/// unchanged.
		/// </summary>
		private void CurveEvents(string evnt)
		{
			switch (evnt) 
			{ 
				case "__complite__":
					if(!complited)
					{
						Pause ();
						complited = true;
					}
					else
						return;
					break;
			} 

			if (eventProcessing != null) 
			{
				eventProcessing.Invoke(evnt);
			}
		}

		/// <summary>
		/// Runs the same path as a curve reaching its end, so it pauses and notifies listeners at
		/// most once.
		/// </summary>
		public void Complite() {
			CurveEvents("__complite__");
		}
		
		private void EnvironmentEvent (LanteTra.Environment env, Environment_State evnt)
		{ 
			switch (evnt) 
			{ 
				case Environment_State.remove:
					Remove();
					break;
			} 
		}

		public CameraAnimation SetCameraController(Handled cameraController)
		{
			this.cameraController = cameraController;

			return this;
		}

		/// <summary>
		/// The order matters: advance both curves, then position the camera, then fire events, so
		/// handlers see the camera already placed for this tick.
		/// </summary>
		public void Update(float dT)
		{
			progress += dT;

			cameraPosition.Update(dT);
			targetPosition.Update(dT);
			Sample(dT);

			cameraPosition.CheckEvents();
			targetPosition.CheckEvents();
		}


		/// <summary>
		/// Each call adds another delegate, and each Pause or Stop removes one; two Plays without a
		/// Pause make Update run twice per tick.
		/// </summary>
		public CameraAnimation Play()
		{
			world.onUpdate += Update;
			return this;
		}
		
		public CameraAnimation Pause()
		{
			world.onUpdate -= Update;
			return this;
		}
		
		public CameraAnimation Stop()
		{
			world.onUpdate -= Update;
			progress = 0;
			return this;
		}

		/// <summary>
		/// Seeks by overwriting the time on both curves, then samples once with the default
		/// argument so the controller shows the new pose without a tick.
		/// </summary>
		public void SetPlaybackTime(float time)
		{
			progress = time;
			cameraPosition.playbackTime = time; 
			targetPosition.playbackTime = time; 
			
			Sample();
		}

		/// <summary>
		/// Both curves are sampled with 1 regardless of dT. Roll and FOV are read at the camera
		/// curve's lastFramesProgress, so they follow the camera curve's timing. Nothing is written
		/// when no controller is set.
		/// </summary>
		public void Sample(float dT = 1)
		{
			cameraPosition.relativeTransform = relativeAnchor;
			targetPosition.relativeTransform = relativeAnchor;

			PositionValue cameraPositionValue = cameraPosition.Sample(1);
			PositionValue centerPositionValue = targetPosition.Sample(1);

			if (cameraController != null) 
			{
				cameraController.cameraPosition = cameraPositionValue.position;

				// LookRotation aims from camera to target with world up. The Euler term then rolls
				// about the view's forward axis, in degrees. For example, camera at the origin,
				// target at (0,0,10) and roll 0 give an identity rotation.
				cameraController.cameraRotation = Quaternion.LookRotation (centerPositionValue.position - cameraPositionValue.position, Vector3.up) 
					* Quaternion.Euler (0.0f, 0.0f, rollCurve.Evaluate (cameraPosition.lastFramesProgress));

				cameraController.fov = fovCurve.Evaluate (cameraPosition.lastFramesProgress);


				if(cameraController != null)
				{
					cameraController.Update ();
				}

			}
		}
		
		/// <summary>
		/// Stop unsubscribes from the world tick, and dropping the controller makes later Sample
		/// calls write nothing.
		/// </summary>
		public void Remove()
		{
			Stop ();
			cameraController = null;
			this.environment.eventProcessing -= EnvironmentEvent;
		}
		
		/// <summary>
		/// Produces {"position":…,"target":…,"roll":"…","fov":"…"}; roll and FOV are stored as
		/// quoted curve strings, which is the shape ParseJSON reads back.
		/// </summary>
		public void ToJSON(StringBuilder stream)
		{
			stream.Append ("{");
			
			stream.Append ("\"position\":");
			cameraPosition.ToJSON (stream);
			
			stream.Append (",\"target\":");
			targetPosition.ToJSON (stream);
			
			stream.Append (",\"roll\":\"").Append (Common.CurveSerilize(rollCurve)).Append('\"');
			
			stream.Append (",\"fov\":\"").Append (Common.CurveSerilize(fovCurve)).Append ('\"');

			
			stream.Append ("}");
		}
		
		/// <summary>
		/// Throws if "position" or "target" is absent. A missing "roll" gives a flat 0 curve over
		/// 0..1, and a missing "fov" gives a flat 60 curve over 0..1.
		/// </summary>
		public static CameraAnimation ParseJSON(Dictionary<string,object> root)
		{
			CameraAnimation result = new CameraAnimation ();
			
			Dictionary<string,object> positionDictionary = root.GetJSON("position");
			Dictionary<string,object> targetDictionary = root.GetJSON("target");
			
			if(positionDictionary == null || targetDictionary == null)
				throw new Exception("Animation file invalid");
			
			result.cameraPosition = PositionCurve.ParseJSON (positionDictionary);
			result.targetPosition = PositionCurve.ParseJSON (targetDictionary);
			
			String rollCurveDictionary = root.GetString("roll");

			if(rollCurveDictionary == null)
			   result.rollCurve = AnimationCurve.Linear(0, 0, 1, 0);
			else
				result.rollCurve = Common.CurveDeserealize(rollCurveDictionary);

			
			String fovCurveDictionary = root.GetString("fov");
			
			if(fovCurveDictionary == null)
			   result.fovCurve = AnimationCurve.Linear(0, 60, 1, 60);
			else
				result.fovCurve = Common.CurveDeserealize(fovCurveDictionary);
			
			return result;
		}

		/// <summary>
		/// "_fade_out_" puts a full-size black rect above other UI (z-index 50) at the root and
		/// hands it to FadeRemove with 0.35. Other names do nothing.
		/// </summary>
		public static void DefaultCameraEvents(string evnt)
		{
			switch (evnt) 
			{ 
			case "_fade_out_":
				new TexturedRect().Style("width:100%;height:100%;color:#000f;z-index:50;")
					.AppendToRoot().FadeRemove(0.35F);
				break;
				
			}
		}
	}
}
