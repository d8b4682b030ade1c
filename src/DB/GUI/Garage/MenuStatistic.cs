/*
 * Shows a table of the player's statistics: a title, then one row per figure, with a localized
 * name on the left and a value on the right. AddRow builds each row and appends to two parallel
 * lists, values and getters, so their indexes always match. UpdateValues calls every getter and
 * writes its text into the label at the same index. The table is filled once in the constructor
 * and again on each onStatisticChanged event. Remove unsubscribes that handler so the removed menu
 * is no longer refreshed.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using LanteTra;
using LanteTra.UI;
using DB.Progress;
using Rect = LanteTra.UI.Rect;

namespace DB.GUI.Garage
{
	/// <summary>
	/// Статистика игрока (DB.Progress.Statistics): время в игре, гонки, ресурсы, сундуки
	/// </summary>
	public class MenuStatistic : Menu
	{
		/// <summary>
		/// Parent of all rows; each row is placed inside it by its own top offset.
		/// </summary>
		private Element holder;
		/// <summary>
		/// values[i] shows the text of getters[i]; AddRow appends to both lists together, which
		/// keeps the indexes paired.
		/// </summary>
		private List<Label> values;
		private List<Func<string>> getters;

		public MenuStatistic(LanteTra.Environment environment) : base(environment)
		{
			new Label(new Unit(0.065f, SUnit.screenHeight)).SetText(Localization.GetString("menu.char.statistic.title"))
				.SetColorFilling(Color.white, new Color(0.55f, 0.75f, 0.98f), FontColorFilling.verticalGradient).SDF_SetThreshold(0.06f, 0.5f)
				.Style("center:0px;top:0.10sh;width:0.8sh;height:0.06sh;").AppendTo(container);

			holder = new Rect().Style("width:1.2sh;height:0.7sh;center:0px;top:0.2sh;").AppendTo(container);

			// Capacity 16 leaves room for the twelve rows added below; the lists still grow if
			// more rows are added.
			values = new List<Label>(16);
			getters = new List<Func<string>>(16);

			// Seconds are split into unpadded hours and two-digit minutes: 7384 gives 7384/3600 =
			// 2 and 7384%3600/60 = 3, which is shown as 2:03.
			AddRow("ingameTime", () => (Statistics.ingameTime / 3600) + ":" + (Statistics.ingameTime % 3600 / 60).ToString("00"));
			AddRow("race.win", () => Statistics.race.common_win.ToString(Helpers.numberFormat));
			AddRow("race.lose", () => Statistics.race.common_lose.ToString(Helpers.numberFormat));
			AddRow("race.random", () => Statistics.race.race_random.ToString(Helpers.numberFormat));
			AddRow("race.best", () => Statistics.race.common_best.ToString("0.000"));
			AddRow("race.distance", () => Statistics.race.common_distance.ToString(Helpers.numberFormat));
			AddRow("race.wheely", () => Statistics.race.common_wheely.ToString(Helpers.numberFormat));
			AddRow("silver.spend", () => Statistics.resources.silver_spend.ToString(Helpers.numberFormat));
			AddRow("resources.earn", () => Statistics.resources.reources_earn_all.ToString(Helpers.numberFormat));
			AddRow("boosters.use", () => Statistics.resources.boosters_use.ToString(Helpers.numberFormat));
			AddRow("chests.opened", () => Statistics.chest.opened.ToString(Helpers.numberFormat));
			AddRow("chests.win", () => Statistics.chest.win.ToString(Helpers.numberFormat));

			// Fill the values now; the subscription below only refreshes them when an event
			// arrives.
			UpdateValues();
			Events.Manager.onStatisticChanged += StatisticChanged;
		}

		private void AddRow(string key, Func<string> getter)
		{
			// The index is the count before adding, so row n sits at top 0.055*n sh (row 2 at
			// 0.11sh), and even rows get the #fff1 tint.
			int index = getters.Count;
			Element row = new Rect().Style("width:100%;height:0.055sh;top:" + (0.055f * index) + "sh;" + (index % 2 == 0 ? "color:#fff1;" : string.Empty)).AppendTo(holder);
			new Label(new Unit(0.042f, SUnit.screenHeight), TextAlign.left, TextVAlign.top).SetText(Localization.GetString("menu.statistic." + key))
				.Style("width:70%;height:0.05sh;left:0.02sh;top:0.005sh;color:#8ed6f3;").AppendTo(row);
			Label value = new Label(new Unit(0.042f, SUnit.screenHeight), TextAlign.right, TextVAlign.top).MakeDynamic()
				.Style("width:30%;height:0.05sh;right:0.02sh;top:0.005sh;").AppendTo(row) as Label;
			values.Add(value);
			getters.Add(getter);
		}

		private void UpdateValues()
		{
			for (int i = 0; i < getters.Count; i++)
			{
				values[i].SetText(getters[i](), true);
			}
		}

		private void StatisticChanged(Events.Statistic_Value_Changed evnt)
		{
			UpdateValues();
		}

		public override void Remove()
		{
			base.Remove();
			// Unsubscribe so the event stops calling into a removed menu.
			Events.Manager.onStatisticChanged -= StatisticChanged;
		}
	}
}
