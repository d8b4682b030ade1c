/*
 * Base class for a shift lamp object placed inside a cockpit; the base Update does nothing.
 * lampObject is not created here, so it must be assigned before CreateGO runs. CreateGO caches the
 * lamp's transform, which SetCar and SetTransform need. After that, SetCar parents the lamp to the
 * cockpit, and SetTransform positions it relative to the cockpit.
 */
using UnityEngine;

namespace DB.Cars.Cockpit
{
    public class ShiftLamp
    {
        //-----------------------------------------------------------------------------
        protected GameObject lampObject;
        protected Transform lampTransform;

        protected Transform cocpitTransform;
        protected DB.Physic.Car.CarPhysic phisics;


        public ShiftLamp()
        {

        }

        public void SetTransform(Vector3 position, Quaternion rotation)
        {
            // Both values are local, so once SetCar has parented the lamp they are relative to the
            // cockpit model.
            lampTransform.localPosition = position;
            lampTransform.localRotation = rotation;
        }

        public virtual void CreateGO()
        {
            lampTransform = lampObject.transform;
        }
        public virtual void SetCar(BodyObject cockpitModel, DB.Physic.Car.CarPhysic phisics)
        {
            cocpitTransform = cockpitModel.gameObject.transform;
            this.phisics = phisics;
            // Parenting makes the lamp follow the cockpit model as it moves.
            lampTransform.parent = cocpitTransform;
        }

        public virtual void Update()
        {

        }

        public virtual void Remove()
        {
            // Destroying the lamp GameObject also destroys its transform.
            if (lampObject != null)
                GameObject.Destroy(lampObject);
        }
    }
}
