using System;
using DB.Progress;

namespace DB.Chest
{
	/// <summary>
	/// Слот хранилища: пуст -> сундук (full) -> открывается по таймеру (openning) -> открыт (opened) -> забран (empty)
	/// </summary>
	public class ChestSlot
	{
		// секунд на золото при ускорении; максимум секунд, которые снимает реклама
		public const int secondsPerGold = 360;
		/// <summary>
		/// 30 minutes is 1800 seconds.
		/// </summary>
		public const int advertisementTime = 30 * 60;

		public static event Action<ChestSlot> onSlotChanged;

		public Chest chest { get; private set; }
		public ChestSlotState state { get; private set; }
		internal int openTime;

		public ChestSlot()
		{
			state = ChestSlotState.empty;
		}

		// секунд до открытия
		public int openingDelay
		{
			get
			{
				switch (state)
				{
					case ChestSlotState.full:
						// Before opening starts, the full opening time is reported.
						return chest.GetOpeningTime();
					case ChestSlotState.openning:
						int delay = openTime - LanteTra.Application.localTime;
						return delay > 0 ? delay : 0;
				}
				return 0;
			}
		}

		// золото за немедленное открытие: 1 за каждые начатые secondsPerGold секунд
		public int openingPrice
		{
			get
			{
				int delay = openingDelay;
				if (delay <= 0) { return 0; }
				// Rounds up. A delay of 360 s costs 1 gold and 361 s costs 2.
				return (delay + secondsPerGold - 1) / secondsPerGold;
			}
		}

		public int advertisementBonus
		{
			get { return Math.Min(advertisementTime, openingDelay); }
		}

		internal void SetChest(Chest chest, ChestSlotState state, int openTime)
		{
			this.chest = chest;
			// A null chest always leaves the slot empty.
			this.state = chest == null ? ChestSlotState.empty : state;
			this.openTime = openTime;
		}

		public void BeginOpening()
		{
			// Absolute end time, so the timer keeps running across a save and reload.
			openTime = LanteTra.Application.localTime + chest.GetOpeningTime();
			state = ChestSlotState.openning;
			Changed();
		}

		public void AdvTimeBonus()
		{
			openTime -= advertisementBonus;
			// If the bonus covers the rest of the delay, the slot opens at once.
			if (openTime <= LanteTra.Application.localTime)
			{
				state = ChestSlotState.opened;
			}
			Changed();
		}

		public void ForcedOpen()
		{
			state = ChestSlotState.opened;
			Changed();
		}

		// забрать открытый сундук: показ содержимого, слот освобождается
		public void Open()
		{
			Chest opened = chest;
			// The slot is cleared and saved before the chest is shown.
			SetChest(null, ChestSlotState.empty, 0);
			Changed();
			opened.Open(OpenChestSource.storage);
		}

		internal void Update()
		{
			if (state == ChestSlotState.openning && openTime <= LanteTra.Application.localTime)
			{
				state = ChestSlotState.opened;
				Changed();
			}
		}

		// a restart drops the listeners of the old screens, as Car does
		internal static void RestartPreparing()
		{
			onSlotChanged = null;
		}

		private void Changed()
		{
			if (onSlotChanged != null)
			{
				onSlotChanged(this);
			}
			GameProgress.Save();
		}
	}
}
