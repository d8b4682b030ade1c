/*
 * Tracks which styling variants the player owns for each car prefab, as one 64-bit mask per body
 * slot. It also tracks which styling tier is unlocked from the count of collected styling items.
 * Load builds both the owned-variant state and the tier sequence, so it must run before Init,
 * which reads that sequence. Init finds the first tier whose threshold is above the current count;
 * after that, each count-change event can open at most one tier and queue a reward. Save writes
 * JSON only for prefabs with a nonzero mask.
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
using UnityEngine;

namespace DB.Cars
{
	public struct StylingOpeningData
	{
		public readonly int tier;
		public readonly int collectionCount;

		public StylingOpeningData(int tier, int collectionCount)
		{
			this.tier = tier;
			this.collectionCount = collectionCount;
		}
	}

	public class Styling
	{
		// Sequence
		private static StylingOpeningData[] openingSequence;
		/// <summary>
		/// Index of the first tier not yet opened. It equals openingSequence.Length when all tiers
		/// are open.
		/// </summary>
		private static int openedPartitionIndex;

		/// <summary>
		/// Keyed by prefab id. A prefab with no entry is treated as having only variant 0.
		/// </summary>
		private static Dictionary<int, Styling> state;		

		// INSTANSE DATA
		private ulong _frontBumber;    
		private ulong _frontLight;     
		private ulong _hood;           
		private ulong _skirt;          
		private ulong _backBumber;     
		private ulong _backLight;      
		private ulong _spoiler;        
		private ulong _decor;          

		/// <summary>
		/// A mask of 1 means only variant 0, bit 0, is available in each slot.
		/// </summary>
		public Styling()
		{
			_frontBumber = 1ul;
			_frontLight  = 1ul;
			_hood        = 1ul;
			_skirt       = 1ul;
			_backBumber  = 1ul;
			_backLight   = 1ul;
			_spoiler     = 1ul;
			_decor       = 1ul;
		}

		//========== Open sequence
		public static void Init()
		{
			Manager.onCollection_ItemCountChange += CollectionItemsChanged;

			var info = CollectionItemID.styling;
			var info2 = Storage.GetItems(info);
			int count = info2.count;
			// This default stands when the count meets every threshold. For example, with count 50
			// the first threshold above 50 is 80 at index 3. Tier 0 needs 0 items, so a
			// non-negative count always leaves the index at 1 or more.
			openedPartitionIndex = openingSequence.Length;

			for (int i = 0; i < openingSequence.Length; i++)
			{
				if(openingSequence[i].collectionCount > count)
				{
					Debug.Log("Это нужный ! " + count + "   " + openingSequence[i].collectionCount);
					openedPartitionIndex = i;
					break;
				}
			}
		}

		private static void CollectionItemsChanged(Collection_ItemsContChange evnt)
		{
			if (evnt.item == CollectionItemID.styling)
			{
				Debug.Log("Aerograph count changed " + evnt.count + " -> " + evnt.delta);
				// Once every tier is open, further changes are ignored.
				if (openedPartitionIndex >= openingSequence.Length)
					return;
				var state = openingSequence[openedPartitionIndex];
				// Only one tier opens per event. If the count jumps from 4 to 45, this event opens
				// tier 1 and moves the index to 2, and tier 2 waits for the next change.
				if (state.collectionCount <= evnt.count)
				{
					RewardAction.EnqueueRewards(new StylngOpened(openedPartitionIndex));
					openedPartitionIndex++;
				}
			}
		}

		/// <summary>
		/// Compares the tier's threshold with the stored item count directly, without using
		/// openedPartitionIndex. A tier outside 0–6 throws IndexOutOfRangeException.
		/// </summary>
		public static StylingCost GetTierOpenState(int tier)
		{
			StylingCost ret = new StylingCost();
			StylingOpeningData e = openingSequence[tier];            

			int playerCount = Storage.GetItems(CollectionItemID.styling).count;

            ret.openningCount = e.collectionCount;
            ret.openned = e.collectionCount <= playerCount;

			return ret;
		}

		/// <summary>
		/// Returns the progress fraction toward the next tier before and after adding delta. For
		/// example, at index 2 (previous threshold 5, next 40) with 20 items and delta 10: maxCount
		/// is 35, and the range is 15/35 to 25/35. It returns (1, 1) once every tier is open.
		/// </summary>
		public static Range GetProgressDelta(int delta)
		{
			if (openedPartitionIndex >= openingSequence.Length)
				return new Range(1f, 1f);
			int playerCount = Storage.GetItems(CollectionItemID.styling).count;
			int before = openedPartitionIndex == 0 ? 0 : openingSequence[openedPartitionIndex - 1].collectionCount;
			int after = delta + playerCount;
			float maxCount = openingSequence[openedPartitionIndex].collectionCount - before;
			Range ret = new Range((playerCount - before) / maxCount, (after - before) / maxCount);
			return ret;
		}

		//=========== Load-Save system
		public static void Load(Dictionary<string, object> data)
		{
			// Replaces any earlier state. A missing "bougth" object produces an empty state.
			state = new Dictionary<int, Styling>(30);

			Dictionary<string, object> bougthData = data.GetJSON("bougth");
			if (bougthData == null)
				bougthData = new Dictionary<string, object>(5);
			foreach(var e in bougthData)
			{
				// Keys are prefab ids written as text; a key that is not a number throws
				// FormatException.
				int prefab = int.Parse(e.Key);
				var instance = new Styling();
				instance.ParseJSON(e.Value as List<object>);
				state[prefab] = instance;
			}

            // opning sequence
            openingSequence = new StylingOpeningData[]
            {
                new StylingOpeningData(0, 0),
                new StylingOpeningData(1, 5),
                new StylingOpeningData(2, 40),
                new StylingOpeningData(3, 80),
                new StylingOpeningData(4, 130),
                new StylingOpeningData(5, 190),
                new StylingOpeningData(6, 260),
            };
		}

		public static void Save(StringBuilder stream)
		{
			stream.Append('{');

			// Bougth data
			stream.Append("\"bougth\":{");
			// The flag becomes true after the first entry is written, so commas appear only
			// between entries.
			bool first = false;
			foreach(var e in state)
			{
				var val = e.Value;
				// Prefabs whose masks are all zero are not written. A typical output is
				// {"bougth":{"12":[1,1,9,1,1,1,1,1]}}.
				if ((val._frontBumber | val._frontLight | val._hood | val._skirt | val._backBumber | val._spoiler | val._backLight | val._decor) != 0ul)
				{
					if (first)
						stream.Append(',');
					first = true;
					stream.Append('"').Append(e.Key).Append("\":");
					val.SaveInstance(stream);
				}
            }
			stream.Append('}');

			stream.Append('}');
        }

		//============== Public interface

		public static ulong GetAvailable(int prefab, StylingSlots slot)
		{
			// A prefab that was never stored reports variant 0 only, matching the constructor's
			// default.
			if (state.ContainsKey(prefab))
			{
				var instance = state[prefab];
				return instance.GetAvailable(slot);
			}
			else
				return 1ul;
		}

		/// <summary>
		/// Creates the prefab's entry on first use, starting from the default masks, and then adds
		/// the variant.
		/// </summary>
		public static void SetAvailable(int prefab, StylingSlots slot, int variant)
		{
			Styling instance = null;

			if (state.ContainsKey(prefab))
				instance = state[prefab];
			else
			{
				instance = new Styling();
				state[prefab] = instance;
			}

			instance.SetAvailable(slot, variant);
        }

		/// <summary>
		/// Only tier 0 sets a progress flag; any other index does nothing.
		/// </summary>
		public static void UnlockTier(int tierIndex)
		{
			if(tierIndex == 0)
					GameProgress.SetFlag(ProgressFlag.__Legacy__partition_available_upgrade_styling_body);
		}

		//=============== INSTANCE ========
		private void SaveInstance(StringBuilder stream)
		{
			// The slot order written here matches the indexes 0–7 that ParseJSON reads.
			stream.Append('[');
			stream.Append(_frontBumber).Append(',');
			stream.Append(_frontLight).Append(',');
			stream.Append(_hood).Append(',');
			stream.Append(_skirt).Append(',');
			stream.Append(_backBumber).Append(',');
			stream.Append(_backLight).Append(',');
			stream.Append(_spoiler).Append(',');
			stream.Append(_decor);
			stream.Append(']');
		}

		/// <summary>
		/// A null list leaves the constructor defaults in place.
		/// </summary>
		private void ParseJSON(List<object> list)
		{
			if (list == null)
				return;
			_frontBumber = list.GetUlong(0, 1ul);
			_frontLight =  list.GetUlong(1, 1ul);
			_hood =        list.GetUlong(2, 1ul);
			_skirt =       list.GetUlong(3, 1ul);
			_backBumber =  list.GetUlong(4, 1ul);
			_backLight =   list.GetUlong(5, 1ul);
			_spoiler =     list.GetUlong(6, 1ul);
			_decor =       list.GetUlong(7, 1ul);
		}

		//======== Getter-Setter for instance
		private ulong GetAvailable(StylingSlots slot)
		{
			switch(slot)
			{
				case StylingSlots.frontBumber:
					return _frontBumber;
				case StylingSlots.frontLight:
					return _frontLight;
				case StylingSlots.hood:
					return _hood;
				case StylingSlots.skirt:
					return _skirt;
				case StylingSlots.backBumber:
					return _backBumber;
				case StylingSlots.backLight:
					return _backLight;
				case StylingSlots.spoiler:
					return _spoiler;
				case StylingSlots.decor:
					return _decor;
			}
			// A slot value with no case returns 0.
			return 0; // impossible
		}

		private ulong SetAvailable(StylingSlots slot, int variant)
		{
			// Adds the variant's bit to the existing mask; for example, variant 3 on mask 1 gives
			// 1 | 8 = 9. For a ulong, C# uses only the low 6 bits of the shift count, so variant
			// 64 maps back to bit 0.
			ulong result = GetAvailable(slot) | (1ul << variant);
			switch (slot)
			{
				case StylingSlots.frontBumber:
					_frontBumber = result;
					break;
				case StylingSlots.frontLight:
					_frontLight = result;
					break;
				case StylingSlots.hood:
					_hood = result;
					break;
				case StylingSlots.skirt:
					_skirt = result;
					break;
				case StylingSlots.backBumber:
					_backBumber = result;
					break;
				case StylingSlots.backLight:
					_backLight = result;
					break;
				case StylingSlots.spoiler:
					_spoiler = result;
					break;
				case StylingSlots.decor:
					_decor = result;
					break;
			}
			return result;
		}
	}
}
