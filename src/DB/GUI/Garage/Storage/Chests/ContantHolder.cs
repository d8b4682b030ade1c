using System;
using LanteTra;
using LanteTra.UI;

namespace DB.GUI.Garage.Storage.Chests
{
	/// <summary>
	/// Строка содержимого сундука в хранилище: та же, что в магазине (DB.GUI.PremiumShop.ContantHolder), но с диапазоном "от-до"
	/// </summary>
	public class ContantHolder : DB.GUI.PremiumShop.ContantHolder
	{
		public ContantHolder(int index, Element parent) : base(index, parent)
		{
		}

		/// <summary>
		/// max drives the base display. The "min-max" text replaces it only when max is non-zero
		/// and differs from min. For example, (2, 5) shows "x2-5", while (3, 3) keeps the base
		/// display.
		/// </summary>
		public void SetCount(int min, int max)
		{
			SetCount(max);
			if (max != 0 && min != max)
			{
				this.label.SetText(String.Format(Helpers.numberFormat, "x{0:N}-{1:N}", min, max));
			}
		}
	}
}
