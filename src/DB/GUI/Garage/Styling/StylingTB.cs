/*
 * Runs the garage styling tool, where the player swaps body parts of the selected car. The
 * constructor installs a styling camera, wires the slot selector and variant switcher events to
 * SetSlot, SetVariant and ApplayVariant, and opens the first slot that offers a choice. SetVariant
 * swaps the part in 3D: it releases the old body, waits for the slot's onReady, then animates the
 * old and new parts along curves while _locked blocks further swaps and deactivation.
 * ApplayVariant commits the choice and saves progress, and Remove undoes the constructor's static,
 * atlas and camera changes.
 */
using DB.Cars;
using DB.Environments;
using DB.Progress;
using LanteTra;
using LanteTra.Tools.Unity;
using LanteTra.UI;
using UnityEngine;
namespace DB.GUI.Garage.Styling
{
	public class StylingTB : DB.GUI.Garage.Toolkit
	{
		/// <summary>
		/// Shared with the rest of the styling UI; it is set in the constructor and unloaded in
		/// Remove.
		/// </summary>
		public static Atlas stylingAtlas;
		public SlotSelector slotSelector;
		public VariantSwitcher variantSwitcher;
		/// <summary>
		/// The live instance, which other styling widgets read (VariantPreview reads
		/// variantsAvailable through it); it is cleared in Remove.
		/// </summary>
		public static DB.GUI.Garage.Styling.StylingTB current;
		private DB.GUI.Cameras.Styling stylingCC;
		private CameraController oldController;
		/// <summary>
		/// Bit mask of variants available for the current slot; variant n is available when bit (1
		/// &lt;&lt; n) is set.
		/// </summary>
		private ulong _variantAvailable;
		private StylingSlots currentSlot;
		/// <summary>
		/// True while a part-swap animation runs; it is cleared when the fly-away routine finishes.
		/// </summary>
		private bool _locked;
		public ulong variantsAvailable
		{
			get
			{
				return this._variantAvailable;
			}
		}
		public bool locked
		{
			get
			{
				return this._locked;
			}
		}
		public StylingTB()
		{
			DB.GUI.Garage.Styling.StylingTB.stylingAtlas = Atlas.LockTemporary("texture/gui/atlas/styling/", "styling");
			DB.GUI.Garage.Styling.StylingTB.current = this;
			this.variantSwitcher = new VariantSwitcher();
			this.slotSelector = new SlotSelector();
			// _count is never a real slot, so the first SetSlot call below always passes its "slot
			// changed" check.
			this.currentSlot = StylingSlots._count;
			// Kept so Remove can give the garage back the camera controller it had before.
			this.oldController = DB.Environments.Garage.current.cameraController;
			this.stylingCC = new DB.GUI.Cameras.Styling();
			this.slotSelector.onSlotChanged += new System.Action<int>(this.SetSlot);
			this.variantSwitcher.onVariantChanged += new System.Action<int>(this.SetVariant);
			this.variantSwitcher.onVariantAplayed += new System.Action<int>(this.ApplayVariant);
			DB.Environments.Garage.current.cameraController = this.stylingCC;
			DB.Cars.Car selected = DB.Cars.Car.selected;
			// Picks the first of the 8 slots whose prefab offers more than one variant; if none
			// does, no slot is selected here.
			for (int i = 0; i < 8; i++)
			{
				StylingVariantDescription[] array = selected.prefab.stylingVariant[i];
				if (array != null && array.Length > 1)
				{
					this.SetSlot(i);
					break;
				}
			}
			// Starts the styling tutorial when the feature still needs introducing.
			if (DB.Progress.MetaData.GameMetaData.featureReference.NeedReference(DB.Progress.MetaData.GameFeature.stylingPartition))
			{
				new DB.GUI.Tutorial.Features.Styling(this);
			}
		}
		/// <summary>
		/// Commits the variant to the current slot and applies it, recomputes the availability mask
		/// so preview badges update, and forces a save.
		/// </summary>
		private void ApplayVariant(int variant)
		{
			StylingSlot stylingSlot = DB.Cars.Car.selected.GetStylingSlot(this.currentSlot);
			stylingSlot.ChangeVariant(variant);
			stylingSlot.Applay();
			this._variantAvailable = DB.Cars.Styling.GetAvailable(DB.Cars.Car.selected.prefab.model, this.currentSlot);
			GameProgress.ForseSave();
		}
		/// <summary>
		/// Refuses while a swap animation is running; otherwise, if the car reports an unsaved
		/// slot, shows a notification for that slot and stays open.
		/// </summary>
		public override bool TryDeactivate()
		{
			if (this._locked)
			{
				return false;
			}
			DB.Cars.Car selected = DB.Cars.Car.selected;
			StylingSlots stylingSlots = selected.CheckUnsavedSlot();
			bool result;
			if (stylingSlots != StylingSlots._undefined)
			{
				new AttentionNotification(stylingSlots, this);
				result = false;
			}
			else
			{
				result = true;
			}
			return result;
		}
		public override bool StopRendering()
		{
			return false;
		}
		/// <summary>
		/// The completion callback is invoked before the base call, so activation finishes
		/// immediately.
		/// </summary>
		public override void Activation(System.Action onComplited)
		{
			onComplited.Invoke();
			base.Activation(onComplited);
		}
		public override void Deactivation(System.Action onComplited)
		{
			onComplited.Invoke();
			base.Deactivation(onComplited);
			// On leaving, the car's thumbnail is refreshed and progress saved so the new look
			// persists.
			DB.Cars.Car.selected.UpdateThumbPicture();
			GameProgress.Save();
		}
		/// <summary>
		/// Reverses the constructor: releases widgets, unlocks and unloads the atlas, clears the
		/// static instance and restores the previous camera controller.
		/// </summary>
		public override void Remove()
		{
			this.slotSelector.Remove();
			this.variantSwitcher.Remove();
			base.Remove();
			Atlas.UnlockTemporary("styling");
			StylingTB.stylingAtlas.Unload();
			DB.GUI.Garage.Styling.StylingTB.current = null;
			DB.Environments.Garage.current.cameraController = this.oldController;
		}
		public void SetSlot(int slotIndex)
		{
			// The int from the selector is cast straight to the slot enum; a repeated slot does
			// nothing.
			StylingSlots stylingSlots = (StylingSlots)slotIndex;
			if (this.currentSlot != stylingSlots)
			{
				this._variantAvailable = DB.Cars.Styling.GetAvailable(DB.Cars.Car.selected.prefab.model, stylingSlots);
				this.currentSlot = stylingSlots;
				// Focuses the camera on the slot, then loads that slot's variant set into the
				// switcher with the car's current variant selected.
				this.stylingCC.SetFocusSlot(stylingSlots);
				StylingSlot stylingSlot = DB.Cars.Car.selected.GetStylingSlot(stylingSlots);
				this.variantSwitcher.ChangeVariantSet((StylingSlots)slotIndex, stylingSlot.variant);
			}
		}
		public void SetVariant(int variant)
		{
			// Ignored while locked or when the variant is already shown, so rapid clicks cannot
			// start overlapping swaps.
			if (!this._locked)
			{
				StylingSlot slot = DB.Cars.Car.selected.GetStylingSlot(this.currentSlot);
				if (slot.currentVariant != variant)
				{
					// Locks before releasing the old body; the lock is released only at the end of
					// the fly-away routine.
					this._locked = true;
					// The part takes the car's body paint before the old body is released.
					slot.part.paint = DB.Cars.Car.selected.paint_Body;
					GameObject old = slot.part.ReleaseBody();
					Transform oldTrans = old.transform;
					Transform newTrans = null;
					// Each part moves along its own X, Y and Z curves; the impulse direction is up
					// unless the slot is the skirt, which uses right.
					Vector3 impulseDirection = Vector3.up;
					Vector2 applayImpulse = Vector2.zero;
					AnimationCurve oldX = null;
					AnimationCurve oldY = null;
					AnimationCurve oldZ = null;
					AnimationCurve newX = null;
					AnimationCurve newY = null;
					AnimationCurve newZ = null;
					// Each case picks curves that move the old part out and the new part in on
					// that slot's side of the car, plus the pair of impulses applied to the car
					// body.
					switch (this.currentSlot)
					{
					case StylingSlots.hood:
						oldX = Common.CurveDeserealize("0:0:0:0;0.20:0.039:0:0;1:4:2.03:2.03");
						oldY = Common.CurveDeserealize("0.0:0:2.953544:2.953544;0.3:0.3:0:0;1:0.3:0:0");
						oldZ = Common.CurveDeserealize("0:0:0:0;1:0:0:0");
						newX = Common.CurveDeserealize("1:0:0:0;0.80:-0.039:0:0;0:-4:2.03:2.03");
						newY = Common.CurveDeserealize("0:0.3:0:0;0.8:0.3:0:0;1:0:-4.185629:-4.185629");
						newZ = Common.CurveDeserealize("0:0:0:0;1:0:0:0");
						applayImpulse = new Vector2(-120f, -60f);
						break;
					case StylingSlots.frontBumber:
						oldX = Common.CurveDeserealize("0:0:0:0;0.20:0.039:0:0;1:4:2.03:2.03");
						oldY = Common.CurveDeserealize("0:0:0:0;1:0:0:0");
						oldZ = Common.CurveDeserealize("0.0:0:2.953544:2.953544;0.3:0.3:0:0;1:0.3:0:0");
						newX = Common.CurveDeserealize("1:0:0:0;0.80:-0.039:0:0;0:-4:2.03:2.03");
						newY = Common.CurveDeserealize("0:0:0:0;1:0:0:0");
						newZ = Common.CurveDeserealize("0:0.3:0:0;0.8:0.3:0:0;1:0:-4.185629:-4.185629");
						applayImpulse = new Vector2(70f, -70f);
						break;
					case StylingSlots.frontLight:
						oldX = Common.CurveDeserealize("0:0:0:0;0.20:0.039:0:0;1:4:2.03:2.03");
						oldY = Common.CurveDeserealize("0:0:0:0;1:0:0:0");
						oldZ = Common.CurveDeserealize("0.0:0:2.953544:2.953544;0.3:0.3:0:0;1:0.3:0:0");
						newX = Common.CurveDeserealize("1:0:0:0;0.80:-0.039:0:0;0:-4:2.03:2.03");
						newY = Common.CurveDeserealize("0:0:0:0;1:0:0:0");
						newZ = Common.CurveDeserealize("0:0.3:0:0;0.8:0.3:0:0;1:0:-4.185629:-4.185629");
						applayImpulse = new Vector2(25f, -25f);
						break;
					case StylingSlots.backBumber:
						oldX = Common.CurveDeserealize("0:0:0:0;0.20:-0.039:0:0;1:-4:-2.03:-2.03");
						oldY = Common.CurveDeserealize("0:0:0:0;1:0:0:0");
						oldZ = Common.CurveDeserealize("0.0:0:2.953544:-2.953544;0.3:-0.3:0:0;1:-0.3:0:0");
						newX = Common.CurveDeserealize("1:0:0:0;0.80:0.039:0:0;0:4:-2.03:-2.03");
						newY = Common.CurveDeserealize("0:0:0:0;1:0:0:0");
						newZ = Common.CurveDeserealize("0:-0.3:0:0;0.8:-0.3:0:0;1:0:4.185629:4.185629");
						applayImpulse = new Vector2(-70f, 70f);
						break;
					case StylingSlots.backLight:
						oldX = Common.CurveDeserealize("0:0:0:0;0.20:-0.039:0:0;1:-4:-2.03:-2.03");
						oldY = Common.CurveDeserealize("0:0:0:0;1:0:0:0");
						oldZ = Common.CurveDeserealize("0.0:0:2.953544:-2.953544;0.3:-0.3:0:0;1:-0.3:0:0");
						newX = Common.CurveDeserealize("1:0:0:0;0.80:0.039:0:0;0:4:-2.03:-2.03");
						newY = Common.CurveDeserealize("0:0:0:0;1:0:0:0");
						newZ = Common.CurveDeserealize("0:-0.3:0:0;0.8:-0.3:0:0;1:0:4.185629:4.185629");
						applayImpulse = new Vector2(-25f, 25f);
						break;
					case StylingSlots.spoiler:
						oldX = Common.CurveDeserealize("0:0:0:0;0.20:-0.039:0:0;1:-4:-2.03:-2.03");
						oldY = Common.CurveDeserealize("0.0:0:2.953544:2.953544;0.3:0.3:0:0;1:0.3:0:0");
						oldZ = Common.CurveDeserealize("0:0:0:0;1:0:0:0");
						newX = Common.CurveDeserealize("1:0:0:0;0.80:0.039:0:0;0:4:2.03:-2.03");
						newY = Common.CurveDeserealize("0:0.3:0:0;0.8:0.3:0:0;1:0:-4.185629:-4.185629");
						newZ = Common.CurveDeserealize("0:0:0:0;1:0:0:0");
						applayImpulse = new Vector2(-60f, -120f);
						break;
					case StylingSlots.skirt:
						oldX = Common.CurveDeserealize("0.0:0:-2.953544:-2.953544;0.3:-0.3:0:0;1:-0.3:0:0");
						oldY = Common.CurveDeserealize("0:0:0:0;1:0:0:0");
						oldZ = Common.CurveDeserealize("0:0:0:0;0.20:0.039:0:0;1:4:2.03:2.03");
						newX = Common.CurveDeserealize("0:-0.3:0:0;0.8:-0.3:0:0;1:0:4.185629:4.185629");
						newY = Common.CurveDeserealize("0:0:0:0;1:0:0:0");
						newZ = Common.CurveDeserealize("1:0:0:0;0.80:-0.039:0:0;0:-4:2.03:2.03");
						impulseDirection = Vector3.right;
						applayImpulse = new Vector2(80f, 80f);
						break;
					}
					// The routine is built now but only registered once the new part is ready,
					// because it moves newTrans, which is null until then.
					UpdatableObject flyawayRoutine = null;
					float progress = 0f;
					bool inited = false;
					flyawayRoutine = new UpdatableObject(delegate(float dt)
					{
						// The first tick does not advance progress, so both parts are first placed
						// at the curve start (progress 0).
						if (inited)
						{
							// Progress grows at twice dt, so the swap ends once the summed dt
							// passes 0.5.
							progress += dt * 2f;
						}
						inited = true;
						oldTrans.localPosition = new Vector3(oldX.Evaluate(progress), oldY.Evaluate(progress), oldZ.Evaluate(progress));
						newTrans.localPosition = new Vector3(newX.Evaluate(progress), newY.Evaluate(progress), newZ.Evaluate(progress));
						// On finish the new part snaps to its rest position, the old body is
						// destroyed, the routine unregisters itself and the lock is released.
						if (progress > 1f)
						{
							newTrans.localPosition = Vector3.zero;
							UnityEngine.Object.Destroy(old);
							LanteTra.Application.RemoveUpdatableObject(flyawayRoutine);
							this._locked = false;
							// Two impulses hit the car, one at z 2.5 and one at z -2.5, each with
							// a random x offset; for the hood that is -120 and -60 along up.
							DB.Cars.Car.selected.physic.ApplayImpulse(impulseDirection * applayImpulse.x, new Vector3(UnityEngine.Random.Range(-1f, 1f), 1f, 2.5f));
							DB.Cars.Car.selected.physic.ApplayImpulse(impulseDirection * applayImpulse.y, new Vector3(UnityEngine.Random.Range(-1f, 1f), 1f, -2.5f));
							// Range(0, 2) with ints yields 0 or 1, choosing one of two sound
							// variants.
							string tag = "shared.styling_elementSet_" + UnityEngine.Random.Range(0, 2);
							float volume = UnityEngine.Random.Range(0.2f, 0.3f);
							float pitch = UnityEngine.Random.Range(0.85f, 1.15f);
							LanteTra.UI.SoundManager.PlayIntarface(tag, volume, false, 0f, pitch, false);
						}
					}, -1f);
					// One-shot handler: it unsubscribes itself first so a later onReady on this
					// slot does not restart the swap.
					System.Action<StylingSlot> loaded = null;
					loaded = delegate(StylingSlot s)
					{
						slot.onReady -= loaded;
						newTrans = s.part.gameObject.transform;
						// Puts the new part at its curve start before anything is rendered.
						newTrans.localPosition = new Vector3(newX.Evaluate(progress), newY.Evaluate(progress), newZ.Evaluate(progress));
						// The car first gets the opposite kick at 0.4 strength; for the hood, -120
						// and -60 become 48 and 24 along up.
						DB.Cars.Car.selected.physic.ApplayImpulse(impulseDirection * applayImpulse.x * -0.4f, new Vector3(UnityEngine.Random.Range(-1f, 1f), 1f, 2.5f));
						DB.Cars.Car.selected.physic.ApplayImpulse(impulseDirection * applayImpulse.y * -0.4f, new Vector3(UnityEngine.Random.Range(-1f, 1f), 1f, -2.5f));
						LanteTra.Application.RegisterUpdatableObject(flyawayRoutine);
						string tag = "shared.styling_elementOut_" + UnityEngine.Random.Range(0, 2);
						float volume = UnityEngine.Random.Range(0.3f, 0.4f);
						float pitch = UnityEngine.Random.Range(0.85f, 1.15f);
						LanteTra.UI.SoundManager.PlayIntarface(tag, volume, false, 0f, pitch, false);
						new LanteTra.Timer(0.1f, delegate
						{
							string tag2 = "shared.styling_elementSwitch";
							float volume2 = UnityEngine.Random.Range(0.8f, 1f);
							float pitch2 = UnityEngine.Random.Range(0.85f, 1.15f);
							LanteTra.UI.SoundManager.PlayIntarface(tag2, volume2, false, 0f, pitch2, false);
						}, "StylingTool.loaded", false, null);
					};
					// Subscribed before ChangeVariant, so the handler is in place whenever the
					// slot raises onReady.
					slot.onReady += loaded;
					slot.ChangeVariant(variant);
				}
			}
		}
	}
}
