/*
 * Holds the fixed wheel catalogue grouped by partition, each wheel's owned state, and which
 * partitions are unlocked by the count of collected wheel items. Load calls PrepareData, which
 * rebuilds the catalogue and opening sequence, and then applies the saved ownership bitmasks, so
 * Init must run after Load. As with styling tiers, each count-change event opens at most one
 * partition and queues a reward naming it.
 */
using DB.Activty;
using DB.Events;
using DB.GUI.Rewards;
using DB.Progress;
using DB.Progress.Collections;
using LanteTra.Common;
using LanteTra.Develop;
using System;
using System.Collections.Generic;
using System.Text;

namespace DB.Cars
{
	/// <summary>
	/// This is a struct, so lists hold copies. Changing opened takes a read, edit and write back
	/// into the list, as Load and UnlockWheel do.
	/// </summary>
	public struct WheelDescription
	{
		public readonly int id;
		public readonly WheelsPartition partition;
		public bool opened;

		public WheelDescription(int id, WheelsPartition partition)
		{
			this.id = id;
			this.partition = partition;
			opened = false;
		}
	}

	public struct WheelsOpeningData
	{
		public readonly int collectionCount;
		public readonly WheelsPartition partition;

		public readonly int silver; // payment method
		public readonly int gold;

		public WheelsOpeningData(WheelsPartition partition, int count, int silver, int gold)
		{
			this.partition = partition;
			collectionCount = count;
			this.silver = silver;
			this.gold = gold;
		}
	}

	public class Wheels
	{
		// PARTS
		private static List<WheelDescription>[] wheelsData;

		private static WheelsOpeningData[] openingSequence;
		private static int openedPartitionIndex;


		#region --- WHEEL LOCKS ---
		private static int partitionLockState;
		private static int radiusLockState;
		#endregion

		#region new Loading
		private static void PrepareData()
		{
			// Bit j of a saved mask refers to the j-th wheel in the list, so the order of the Add
			// calls below defines the save format. Reordering them would change which wheels an
			// existing save marks as opened.
			wheelsData = new List<WheelDescription>[10];

			// 1th partition
			var firstPart = new List<WheelDescription>(10);
			WheelsPartition part = WheelsPartition.standart;
			wheelsData[(int)part] = firstPart;
			firstPart.Add(new WheelDescription(5, part));
			firstPart.Add(new WheelDescription(7, part));
			firstPart.Add(new WheelDescription(6, part));
			firstPart.Add(new WheelDescription(13, part));
			firstPart.Add(new WheelDescription(4, part));
			firstPart.Add(new WheelDescription(8, part));
			firstPart.Add(new WheelDescription(23, part));

			// 2th partition
			var secondPart = new List<WheelDescription>(10);
			part = WheelsPartition.sport;
			wheelsData[(int)part] = secondPart;
			secondPart.Add(new WheelDescription(1, part));
			secondPart.Add(new WheelDescription(3, part));
			secondPart.Add(new WheelDescription(9, part));
			secondPart.Add(new WheelDescription(11, part));
			secondPart.Add(new WheelDescription(15, part));
			secondPart.Add(new WheelDescription(19, part));
			secondPart.Add(new WheelDescription(17, part));
            secondPart.Add(new WheelDescription(18, part));
			secondPart.Add(new WheelDescription(20, part));
			secondPart.Add(new WheelDescription(21, part));
			secondPart.Add(new WheelDescription(22, part));

			// Third partition
			var thirdPart = new List<WheelDescription>(10);
			part = WheelsPartition.rays;
			wheelsData[(int)part] = thirdPart;
			thirdPart.Add(new WheelDescription(2, part));
			thirdPart.Add(new WheelDescription(10, part));
			thirdPart.Add(new WheelDescription(12, part));
			thirdPart.Add(new WheelDescription(14, part));
			thirdPart.Add(new WheelDescription(16, part));

			// Opening sequence
			openingSequence = new WheelsOpeningData[]
			{
				new WheelsOpeningData(WheelsPartition.standart, 5, 7000, 70),
				new WheelsOpeningData(WheelsPartition.sport, 40, 40000, 140),
				new WheelsOpeningData(WheelsPartition.rays, 80, 80000, 200),
			};
		}

		/// <summary>
		/// A partition not found in openingSequence returns not opened, with the placeholder costs
		/// and count set below.
		/// </summary>
		public static WheelCost GetPartitionData(WheelsPartition partition)
		{
			WheelCost ret = new WheelCost();
			ret.openned = false;
			ret.goldCost = 9999;
			ret.silverCost = 9999999;
			ret.openningCount = 65535;
			foreach (var e in openingSequence)
			{
				if (e.partition == partition)
				{
					ret.openningCount = e.collectionCount;
					ret.openned = e.collectionCount <= Storage.GetItems(CollectionItemID.wheels).count;                     
					ret.goldCost = e.gold;
					ret.silverCost = e.silver;
					return ret;
				}
			}

			return ret;
		}
		#endregion

		#region Open sequence
		public static void Init()
		{
			Manager.onCollection_ItemCountChange += CollectionItemsChanged;

			var info = CollectionItemID.wheels;
			var info2 = Storage.GetItems(info);
			int count = info2.count;

			// The first threshold is 5, so a count of 0 gives index 0. A count of 45 gives index
			// 2, the rays partition at 80.
			openedPartitionIndex = openingSequence.Length;
			for (int i = 0; i < openingSequence.Length; i++)
			{
				if (openingSequence[i].collectionCount > count)
				{
					openedPartitionIndex = i;
					break;
				}
			}
		}

		private static void CollectionItemsChanged(Collection_ItemsContChange evnt)
		{
			if (evnt.item == CollectionItemID.wheels)
			{
				if (openedPartitionIndex >= openingSequence.Length)
					return;
				var state = openingSequence[openedPartitionIndex];
				if (state.collectionCount <= evnt.count)
				{
					RewardAction.EnqueueRewards(new WheelsOpened(state.partition));
					openedPartitionIndex++;
				}
			}
		}

		/// <summary>
		/// For example, at index 1 (previous threshold 5, next 40) with 20 items and delta 5:
		/// maxCount is 35, and the range is 15/35 to 20/35. At index 0 the lower bound is 0.
		/// </summary>
		public static Range GetProgressDelta(int delta)
		{
			int playerCount = Storage.GetItems(CollectionItemID.wheels).count;
			if (openedPartitionIndex >= openingSequence.Length)
				return new Range(1f, 1f);
			int before = openedPartitionIndex == 0 ? 0 : openingSequence[openedPartitionIndex - 1].collectionCount;
			int after = delta + playerCount;
			float maxCount = openingSequence[openedPartitionIndex].collectionCount - before;
			Range ret = new Range((playerCount - before) / maxCount, (after - before) / maxCount);
			return ret;
		}
		#endregion

		//=============== LOAD - SAVE ===============
		public static void Load(Dictionary<string, object> data)
		{
			PrepareData();
			var bougth = data.GetArray("bougth", 10);
			for (int i = 0; i < bougth.Count; ++i)
			{
				// Element i is the ownership mask for partition i. Text that is not a number
				// throws FormatException.
				ulong flags = ulong.Parse(bougth[i].ToString());
				List<WheelDescription> wheels = wheelsData[i];
				if (wheels != null)
				{
					for (int j = 0; j < wheels.Count; ++j)
					{
						// For example, flags 5 (binary 101) in the standart partition opens its
						// wheels 0 and 2, which are ids 5 and 6.
						bool isOpened = ((flags >> j) & 1ul) != 0;
						if (isOpened)
						{
							var wheel = wheels[j];
							wheel.opened = true;
							// The edited copy is written back, since wheels[j] returned a copy of
							// the struct.
							wheels[j] = wheel;
						}
					}
				}
			}
			// locks
			radiusLockState = data.GetInt("radius", 0);
			partitionLockState = data.GetInt("parts", 0);
		}

		public static void Save(StringBuilder stream)
		{
			stream.Append('{');
			// BOUGTH
			stream.Append("\"bougth\":[");
			// Writes all 10 slots, with a null partition written as 0, so the array positions line
			// up with Load's indexes.
			for(int i = 0; i < wheelsData.Length; ++i)
			{
				List<WheelDescription> wheels = wheelsData[i];
				ulong flags = 0ul;
				if (wheels != null)
				{
					for(int j = 0; j < wheels.Count; ++j)
					{
						if (wheels[j].opened)
							flags += 1ul << j;
					}
				}
				if (i != 0)
					stream.Append(',');
				stream.Append(flags);
			}
			stream.Append(']');
			// LOCKS
			stream.Append(",\"radius\":").Append(radiusLockState);
			stream.Append(",\"parts\":").Append(partitionLockState);
			stream.Append('}');
		}

		/// <summary>
		/// Returns a copy, so changing it does not affect stored state. An unknown id throws.
		/// </summary>
		public static WheelDescription GetByID(int id)
		{
			foreach (var e in wheelsData)
			{
				if (e == null)
					continue;
				foreach(var w in e)
				{
					if (w.id == id)
						return w;
				}
			}
			throw new Exception("Unknown wheel " + id);
		}

		/// <summary>
		/// Changes only the in-memory state. The change is kept only if Save runs afterwards.
		/// </summary>
		public static void UnlockWheel(int id)
		{
			foreach (var e in wheelsData)
			{
				if (e == null)
					continue;
				for(int i = 0; i < e.Count; ++i)
				{
					var w = e[i];
					if (w.id == id)
					{
						w.opened = true;
						e[i] = w;
						return;
					}
				}
			}
			throw new Exception("Unknown wheel to unlock " + id);
		}

		/// <summary>
		/// A partition with no list logs a warning and returns null, so callers must handle null.
		/// </summary>
		public static List<WheelDescription> GetWheelsByPartition(WheelsPartition partition)
		{
			var parts = wheelsData[(int)partition];
			if (parts == null)
				DevTools.Report("Empty wheel partition " + partition, String.Empty, ReportLevel.warning);
			return parts;
		}
	}
}
