/*
 * Builds the gold tab of the premium shop as a three-by-two grid of GoldElement lots, passing
 * product IDs Gold.Set_1 to Gold.Set_6. It asks StoreManager to process the products, then lays
 * out the lots straight away without waiting for the callback.
 */
using DB.IAP;
using UnityEngine;
using LanteTra.UI;

namespace DB.GUI.PremiumShop
{
public class GoldPartition : Partition
{
	public GoldPartition(Shop owner) : base(owner, ShopPartition.gold)
	{
		// Загружаем информацию о продуктах

		StoreManager.ProcessProducts(delegate(StoreInitializationState s) {
		});

		// Показываем все остальные продукты
		this.ShowLots();
	}

	private void ShowLots()
	{
		// Does nothing once the partition has been removed.
		if(removed) return;

		float x_off = 0.305f;
		float top = 0.042f;
		Element lot = new GoldElement("Gold.Set_1").AppendTo(this);
		// Columns sit at -0.305, 0 and +0.305 screen heights. The first three lots are offset from
		// the top and the last three from the bottom, both by 0.042sh.
		lot.center = new ScreenHeight(-x_off); 	lot.top = new ScreenHeight(top);

		lot = new GoldElement("Gold.Set_2").AppendTo(this);
		lot.center = new ScreenHeight(0); 		lot.top = new ScreenHeight(top);

		lot = new GoldElement("Gold.Set_3").AppendTo(this);
		lot.center = new ScreenHeight(x_off); 	lot.top = new ScreenHeight(top);

		lot = new GoldElement("Gold.Set_4").AppendTo(this);
		lot.center = new ScreenHeight(-x_off); 	lot.bottom = new ScreenHeight(top);

		lot = new GoldElement("Gold.Set_5").AppendTo(this);
		lot.center = new ScreenHeight(0); 		lot.bottom = new ScreenHeight(top);

		lot = new GoldElement("Gold.Set_6").AppendTo(this);
		lot.center = new ScreenHeight(x_off); 	lot.bottom = new ScreenHeight(top);
	}
}
}
