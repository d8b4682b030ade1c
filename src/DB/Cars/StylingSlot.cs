/*
 * Tracks one styling slot of a car and lets a model variant be previewed before it is committed.
 * The committed variant and a temporary one (-1 when none) are kept apart. ChangeVariant loads a
 * preview, Rollback reloads the committed model, and Applay commits the preview and notifies the
 * Manager. Each successful load reaches PartReady through the BodyObject's onReady, which reports
 * the slot's mask to the car and raises onReady.
 */
using System;
using System.Collections.Generic;
using LanteTra;
using UnityEngine;
using LanteTra.Tools;
using DB.Events;

namespace DB.Cars
{
    public class StylingSlot
	{
		public StylingSlots slot;
		public BodyObject part;
		public Car car;
		public int variant;
		int _tmpVariant;

		public event System.Action<StylingSlot> onReady;
		
		public int currentVariant
		{
			get { return _tmpVariant != -1 ? _tmpVariant : variant; }
		}
		
		
		int mask;
		public bool changed
		{
		    get { return _tmpVariant != -1; }
		}
		
		public StylingSlot(Car car, StylingSlots slot, Paint paint, int mask)
		{
			this.car = car;
			this.part = new BodyObject(car, paint);
			this.slot = slot;
			this.mask = mask;
			this.part.onReady = PartReady;
			_tmpVariant = -1;
		}
		
		
		/// <summary>
		/// The asset name is the slot prefix plus the current variant: a hood with variant 3 gives
		/// hd_3. A slot not handled by the switch keeps an empty prefix, so the name is just the
		/// number.
		/// </summary>
		public void LoadModel()
		{
			string assetId = string.Empty;

			switch (slot)
			{
				case StylingSlots.backBumber:
					assetId = "bb_";
					break;
				case StylingSlots.backLight:
					assetId = "bl_";
					break;
				case StylingSlots.decor:
					assetId = "dcr_";
					break;
				case StylingSlots.frontBumber:
					assetId = "fb_";
					break;
				case StylingSlots.frontLight:
					assetId = "fl_";
					break;
				case StylingSlots.hood:
					assetId = "hd_";
					break;
				case StylingSlots.skirt:
					assetId = "skr_";
					break;
				case StylingSlots.spoiler:
					assetId = "sp_";
					break;
			}
			var i = assetId + (_tmpVariant != -1 ?  _tmpVariant : variant);
			part.LoadAsset(i);
		}
		
		void PartReady()
		{
			car.SubpartLoaded(mask);
			if (onReady != null)
			{
				onReady(this);
			}
		}

		/// <summary>
		/// Example: with committed 2 and no preview, ChangeVariant(3) loads variant 3. A later
		/// ChangeVariant(2) goes through Rollback, which clears the preview and reloads 2. A
		/// request for the variant already shown does nothing.
		/// </summary>
		public void ChangeVariant(int variant)
		{
            if (_tmpVariant == -1)
            {
                if (this.variant == variant)
                {
                    return;
                }
            }
            else
            {
                if(_tmpVariant == variant)
                    return;
                if (this.variant == variant)
                {
                    Rollback();
                    return;
                }
            }
            _tmpVariant = variant;
            LoadModel();
        }

		public void Rollback()
		{
            if (_tmpVariant == -1)
            {
                return;
            }
            _tmpVariant = -1;
            LoadModel();
        }

		/// <summary>
		/// Nothing is reloaded here because the preview model is already the loaded one.
		/// </summary>
		public void Applay()
		{
            if (_tmpVariant == -1)
            {
                return;
            }

		    variant = _tmpVariant;
		    _tmpVariant = -1;
            Manager.Cars_StylingChanged(car,slot, variant);
        }
        public bool removed
        {
            get;
            private set;
        }
		public void Remove()
		{
			if (removed)
			{
				return;
			}
			removed = true;
			part.Remove();
		}
	}
}
