/*
 * Base for the premium-shop tabs: it fills the whole shop area and remembers its owner and tab ID.
 * Activation shows the tab and logs a premShop "show" metric named after it; Deactivation only
 * hides it.
 */
using DB.Chest;
using UnityEngine;
using LanteTra.UI;

namespace DB.GUI.PremiumShop
{
public class Partition : LanteTra.UI.Rect
{
	private Shop ownerShop;
	public readonly ShopPartition partitionID;

	public Partition(Shop owner, ShopPartition partitionID)
	{
		this.ownerShop = owner;

		this.Style("width:100%;height:100%;");

		this.partitionID = partitionID;
	}


	public virtual void Deactivation()
	{
		this.Hide();
	}

	public virtual void Activation()
	{
		this.Show();

		// A partition ID not listed here is shown without logging a metric.
		switch(this.partitionID)
		{
		case ShopPartition.gold:
			Metrics.LogEvent("premShop", new MetricEventParam[]{new MetricEventParam("gold", "show")});
			break;

		case ShopPartition.chests:
			Metrics.LogEvent("premShop", new MetricEventParam[]{new MetricEventParam("chest", "show")});
			break;

		case ShopPartition.resources:
			Metrics.LogEvent("premShop", new MetricEventParam[]{new MetricEventParam("resources", "show")});
			break;

		case ShopPartition.silver:
			Metrics.LogEvent("premShop", new MetricEventParam[]{new MetricEventParam("silver", "show")});
			break;
		}
	}
}
}
