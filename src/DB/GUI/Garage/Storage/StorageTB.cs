/*
 * Builds the storage menu with three partition tiles placed left to right: chests, boosters and
 * resources. It locks the storage atlas and loads two icon bundles, and Remove releases all three.
 * The tiles fade in one after another, but only on the first activation.
 */
using System;
using UnityEngine;
using LanteTra;
using LanteTra.UI;
using LanteTra.Develop;

namespace DB.GUI.Garage.Storage
{
	///<summary>Класс меню хранилища</summary>
	public class StorageTB : Menu
	{
		public static Atlas storageAtlas;
		PartitionSelector[] selectors;

		const int partitionCount = 3;

		///<summary>Конструктор меню хранилища</summary>
		public StorageTB (LanteTra.Environment environment) : base (environment)
		{
			#region Preload
			var atlas = Atlas.LockTemporary ("texture/gui/atlas/storage/", "storage");
			#endregion
			var offset = 0f;
			// Screens with an aspect ratio above 1.4 place the side tiles 0.5 screen heights from
			// the centre instead of 0.435.
			if (LanteTra.UI.GUI.active.aspectRation > 1.4f) offset = 0.5f;
			else offset = 0.435f;
			// The indices are fixed as 0 for chests, 1 for boosters and 2 for resources, which is
			// the order ShowAttention relies on.
			selectors = new PartitionSelector [partitionCount];

			var middleSelector = new PartitionSelector (StoragePartition.chasts, this) .AppendTo (container) as PartitionSelector;
			selectors [0] = middleSelector;
			middleSelector.center = new Unit (-offset, SUnit.screenHeight);

			middleSelector = new PartitionSelector (StoragePartition.boosters, this) .AppendTo (container) as PartitionSelector;
			selectors [1] = middleSelector;
			middleSelector.center = new Unit (0, SUnit.screenHeight);

			middleSelector = new PartitionSelector (StoragePartition.resources, this) .AppendTo (container) as PartitionSelector;
			selectors [2] = middleSelector;
			middleSelector.center = new Unit (offset, SUnit.screenHeight);

			BundleManager.LoadBundle ("textures/gui/bmp_icons_big", "icon_big", null);
			BundleManager.LoadBundle ("textures/gui/bmp_icons_small", "icon_small", null);
		}

		public void ShowAttention (bool chest = false, bool booster = false, bool resource = false)
		{
			if (chest) selectors [0].ShowAttention ();
			if (booster) selectors [1].ShowAttention ();
			if (resource) selectors [2].ShowAttention ();
		}



		bool isActivated = false;

		public override void Activation(Action onComplited)
		{
			base.Activation(onComplited);
			// Later activations skip the appear sequence because the tiles are already visible.
			if (isActivated) return;
			isActivated = true;
			// Each tile's Apear is added to the sequence with a 0.07 step, so the tiles fade in in
			// index order.
			var sequence = new ActionSequence (partitionCount, true);
			for (int i = 0; i < partitionCount; ++ i) {
				var index = i;
				sequence.Add (0.07f, selectors [index] .Apear);
			}
		}

		public override void Deactivation(Action onComplited)
		{
			base.Deactivation(onComplited);
		}
		
		///<summary>Утилизация хранилища</summary>
		public override void Remove ()
		{
			Atlas.UnlockTemporary("storage");
			BundleManager.UnloadBundle("icon_big");
			BundleManager.UnloadBundle("icon_small");
		}
	}
}
