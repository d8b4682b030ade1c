/*
 * Runs the wheel styling tool. It points the garage camera at the selected car's wheels, lets the
 * user pick a wheel partition and a disk variant for one of two axes, and animates the old disk
 * being swapped for the new one. Choosing a variant stores a pending id in wheel_model_tmp or
 * wheel2_model_tmp, and applying it commits that disk and forces a progress save. While a swap
 * animates, the selectors are locked and TryDeactivate refuses to close the tool; it also refuses
 * while an unapplied disk is pending. Remove puts back the camera controller, atlas and
 * disk-keeping mode set up by the constructor, and sets the steering angle.
 */
using UnityEngine;
using LanteTra;
using LanteTra.UI;
using LanteTra.Tools.Unity;
using System;
using DB.Cars;

namespace DB.GUI.Garage.Wheels
{
	public class WheelTB : Toolkit
	{
        public static WheelTB current;

        private static WheelsPartition[] partition;
        private static string[] partitionNames;

        public PartitionSelector partitionSelector;
        public VariantSwitcher diskVariantSwitcher;
        public AxisSelector axisSelector;

        private Cameras.WheelsPrewiew wheelPreviewCC;
        private CameraController oldController;

        private Car car;

        AnimationCurve oldX;
        AnimationCurve oldY;
        AnimationCurve oldZ;

        AnimationCurve newX;
        AnimationCurve newY;
        AnimationCurve newZ;

        int selectedAxis;

        /// <summary>
        /// The order of partitions here fixes the selector's indices. SetSlot and UpdateSwitchers
        /// map between indices and partitions through this array.
        /// </summary>
        static WheelTB()
        {
            partition = new WheelsPartition[3] { WheelsPartition.standart, WheelsPartition.sport, WheelsPartition.rays };
            partitionNames = new string[partition.Length];
            for (int i = 0; i < partition.Length; i++)
            {
                partitionNames[i] = Localization.GetString("wheels.type." + partition[i]);
            }
        }

        public WheelTB()
        {
            current = this;

            car = Car.selected;
            // The garage camera controller is saved here and restored in Remove.
            oldController = Environments.Garage.current.cameraController;
            wheelPreviewCC = new Cameras.WheelsPrewiew(car);
            Environments.Garage.current.cameraController = wheelPreviewCC;

            car.physic.control.steerAngle = 0;

            Atlas atlas = Atlas.LockTemporary("texture/gui/atlas/wheels/", "wheels");
            partitionSelector = new PartitionSelector(partitionNames);
            partitionSelector.onPartitionChanged += SetSlot;
            partitionSelector.AppendTo(container);

            diskVariantSwitcher = new VariantSwitcher(this);
            diskVariantSwitcher.onVariantChanged += VariantChanged;
            diskVariantSwitcher.onVariantAplayed += ApplayDisk;
            diskVariantSwitcher.AppendTo(container);

            axisSelector = new AxisSelector(car);
            axisSelector.AppendTo(container);
            // Axis 0 is set before the onChange handler is attached, so this call does not reach
            // SetAxis. selectedAxis already defaults to 0.
            axisSelector.SetAxis(0, false);
            axisSelector.onChange += SetAxis;

            car.KeepChangedDisk(true);

            // Position curves for the outgoing (old) and incoming (new) disk. The swap animation
            // evaluates each axis over progress 0 to 1.
            oldX = Common.CurveDeserealize("0:0:2.43:2.43;0.3:0.3:0:0;1:0.3:0:0");
            oldY = Common.CurveDeserealize("0:0:0:0;1:0:0:0");
            oldZ = Common.CurveDeserealize("0:0:0:0;0.20:0.039:0:0;1:3:2.03:32.03");

            newX = Common.CurveDeserealize("0:0.3:0:0;0.8:0.3:0:0;1:0:-4.18:-4.18");
            newY = Common.CurveDeserealize("0:0:0:0;1:0:0:0");
            newZ = Common.CurveDeserealize("0:-3:0.17:0.17;0.8:-0.039:0:0;1:0:0:0");

            UpdateSwitchers();

            if (Progress.MetaData.GameMetaData.featureReference.NeedReference(Progress.MetaData.GameFeature.stylingPartition))
            {
                new Tutorial.Features.Wheels(this);
            }
        }

        void SetAxis(int axis)
        {
            selectedAxis = axis;
            wheelPreviewCC.SetSlot(axis);
            UpdateSwitchers();
        }

        /// <summary>
        /// Axis 0 reads wheel2_model and any other axis reads wheel_model. The selectors move to
        /// that wheel's partition and id, and stay as they are if its partition is not one of the
        /// three listed.
        /// </summary>
        void UpdateSwitchers()
        {
            int id = selectedAxis == 0 ? car.wheel2_model : car.wheel_model;
            WheelDescription wheel = DB.Cars.Wheels.GetByID(id);
            for (int i = 0; i < partition.Length; i++)
            {
                if (partition[i] == wheel.partition)
                {
                    partitionSelector.ChangePartition(i);
                    diskVariantSwitcher.ChangeVariantSet(wheel.partition, wheel.id);
                    break;
                }
            }
        }

        /// <summary>
        /// A pending id of -1 means the axis has no unapplied choice.
        /// </summary>
        public bool AxisChanged()
        {
            if (selectedAxis == 0)
            {
                return car.wheel2_model_tmp != -1;
            }
            else
            {
                return car.wheel_model_tmp != -1;
            }
        }

        /// <summary>
        /// Commits the pending disk of the selected axis, refreshes the axis selector's changed
        /// marks and forces a save.
        /// </summary>
        private void ApplayDisk(int wheelID)
        {
            if (selectedAxis == 0)
            {
                car.ApplayWheel2();
            }
            else
            {
                car.ApplayWheel();
            }

            axisSelector.UpdateSlotChanging();

            Progress.GameProgress.ForseSave();
        }

        private bool _locked = false;
        public bool locked { get { return _locked; } }
        /// <summary>
        /// Starts the swap animation. The pending id is stored and the old disk's kept copy is
        /// animated out. Once the new model reports ready, its disk slides in while an upward force
        /// pushes the car at the wheel's last contact point on every frame.
        /// </summary>
        private void VariantChanged(int wheelID)
        {
            Transform oldTrans = null;
            Transform newTrans = null;
            // Axis 1 uses suspension slot 1 and any other value uses slot 3, for both the force
            // point and the model-ready event.
            int axis = selectedAxis == 1 ? 1 : 3;
            Vector3 forcePoint = car.physic.suspensionPhysic[axis].lastContactPoint;
            Vector3 force = Vector3.up * car.physic.suspensionPhysic[axis].currentStiffness * 5;
            UpdatableObject flyawayRoutine = null;

            float progress = 0;
            bool inited = false;
            // Runs every frame once wheelLoaded enables it. Progress starts advancing only after
            // the first frame on which both transforms exist, then grows by dt * 2, so the swap
            // lasts about 0.5 s. If either transform is destroyed, the routine removes itself.
            flyawayRoutine = new UpdatableObject((dt) =>
                {
                    if (inited)
                    {
                        progress += dt * 2f;
                    }
                    if (!newTrans || !oldTrans)
                    {
                        LanteTra.Application.RemoveUpdatableObject(flyawayRoutine);
                        return;
                    }
                    else
                    {
                        inited = true;
                    }

                    oldTrans.localPosition = new Vector3(oldX.Evaluate(progress), oldY.Evaluate(progress), oldZ.Evaluate(progress));
                    newTrans.localPosition = new Vector3(newX.Evaluate(progress), newY.Evaluate(progress), newZ.Evaluate(progress));

                    car.physic.ApplayForce(force, forcePoint);

                    // At the end the new disk returns to its rest position, the kept old disk is
                    // destroyed, the routine removes itself, one of two "elementSet" sounds plays
                    // at random, and the selectors unlock.
                    if (progress > 1)
                    {
                        newTrans.localPosition = Vector3.zero;
                        GameObject.Destroy(car.changedDisk[1]);
                        LanteTra.Application.RemoveUpdatableObject(flyawayRoutine);

                        string soundName = "shared.styling_elementSet_" + UnityEngine.Random.Range(0, 2);
                        float volume = UnityEngine.Random.Range(0.2f, 0.3f);
                        float pitch = UnityEngine.Random.Range(0.85f, 1.15f);

                        SoundManager.PlayIntarface(soundName, volume, false, 0, pitch);

                        partitionSelector.locked = false;
                        diskVariantSwitcher.locked = false;
                        _locked = false;
                    }
                }, -1);


            Action<SuspensionVisual> wheelLoaded = null;
            // The handler detaches itself on its first call, so a later model load does not
            // restart the animation. It returns at once if the tool has been removed.
            wheelLoaded = (SuspensionVisual s) =>
            {
                if (removed)
                {
                    return;
                }
                s.onModelReady -= wheelLoaded;
                flyawayRoutine.Enable();
                newTrans = s.GetDiskGO().transform.Find("hide");
                newTrans.localPosition = new Vector3(newX.Evaluate(0), newY.Evaluate(0), newZ.Evaluate(0));

                string soundName = "shared.styling_elementOut_" + UnityEngine.Random.Range(0, 2);
                float volume = UnityEngine.Random.Range(0.3f, 0.4f);
                float pitch = UnityEngine.Random.Range(0.85f, 1.15f);
                SoundManager.PlayIntarface(soundName, volume, false, 0, pitch);
            };

            // The handler is subscribed before the pending id is written, and each early return
            // below detaches it again.
            car.suspension[axis].onModelReady += wheelLoaded;

            if (selectedAxis == 0)
            {
                car.wheel2_model_tmp = wheelID;
            }
            else
            {
                car.wheel_model_tmp = wheelID;
            }

            // Without a saved old disk pair there is nothing to animate out, so the swap is
            // skipped with a warning. The pending id stays set.
            if (car.changedDisk == null)
            {
                LanteTra.Develop.DevTools.Report("Old disk not saved", string.Empty, LanteTra.Develop.ReportLevel.warning);
                car.suspension[axis].onModelReady -= wheelLoaded;
                return;
            }

            if (car.changedDisk[1] == null || car.changedDisk[0] == null)
            {
                car.suspension[axis].onModelReady -= wheelLoaded;
                return;
            }

            // Locks the selectors and makes TryDeactivate refuse until the routine finishes.
            partitionSelector.locked = true;
            diskVariantSwitcher.locked = true;
            _locked = true;

            // The first saved disk is destroyed at once. The "hide" child of the second saved disk
            // is the part that flies away.
            GameObject.Destroy(car.changedDisk[0]);
            oldTrans = car.changedDisk[1].transform.Find("hide");

            axisSelector.UpdateSlotChanging();
        }

        public void SetSlot(int slotIndex)
        {
            WheelsPartition slot = partition[slotIndex];
            diskVariantSwitcher.ChangeVariantSet(slot);
        }

        public override bool StopRendering()
        {
            return false;
        }

        public override void Activation(Action onComplited)
        {
            onComplited();
            base.Activation(onComplited);
        }

        public override void Deactivation(Action onComplited)
        {
            onComplited();
            base.Deactivation(onComplited);
        }

        /// <summary>
        /// Refuses while a swap is animating. When a chosen disk has not been applied, it shows an
        /// AttentionNotification instead of closing, with 0 for a pending wheel_model_tmp and 1 for
        /// a pending wheel2_model_tmp.
        /// </summary>
        public override bool TryDeactivate()
        {
            if (_locked)
            {
                return false;
            }
            else
            {
                if (Car.selected.wheel_model_tmp != -1)
                {
                    new AttentionNotification(0, this);
                    return false;
                }
                else if (Car.selected.wheel2_model_tmp != -1)
                {
                    new AttentionNotification(1, this);
                    return false;
                }
                else
                {
                    return true;
                }
            }
        }

        /// <summary>
        /// Undoes the constructor's setup. The steering angle is set to -0.6, the wheel atlas is
        /// released, disks are no longer kept, and the saved camera controller comes back.
        /// </summary>
        public override void Remove()
        {
            base.Remove();
            car.physic.control.steerAngle = -0.6f;
            Atlas.UnlockTemporary("wheels");
            car.KeepChangedDisk(false);
            Environments.Garage.current.cameraController = oldController;
        }
	}
}
