/*
 * Gold packs, where each pack grants its base count plus a bonus when bought. Variants in a set
 * share a unify name and icon but have distinct store ids, so StoreManager can pick one with no
 * pending receipt.
 */
using DB.Progress;


namespace DB.IAP.Products {
public abstract class Gold : ConsumableProduct {
	/// <summary>
	/// count is the base amount granted on purchase; addCount is the bonus added on top.
	/// </summary>
	public readonly int count;
	public readonly int addCount;
	public readonly string shopIcon;
	
	
	protected Gold(int count, int addCount, string storeId, string unifyName, string shopIcon) : base(storeId, unifyName){
		this.count = count;
		this.addCount = addCount;
		this.shopIcon = shopIcon;
	}
	/// <summary>
	/// Grants count plus addCount, e.g. 700 + 100 = 800 for the Set_2 packs, up to 14000 + 6000 =
	/// 20000 for Set_6.
	/// </summary>
	public override void BuyAction(){
		PlayerState.AddGold(count + addCount);
	}
}
/// <summary>
/// The Set_1 variants give 300 gold with no bonus and differ only in store id.
/// </summary>
public class Gold_1_0 : Gold {
	public Gold_1_0():base(300, 0, "gold_set_1", "Gold.Set_1", "icon.gold.1"){}
}

public class Gold_1_1 : Gold {
	public Gold_1_1():base(300, 0, "gold_set_1_1", "Gold.Set_1", "icon.gold.1"){}
}

public class Gold_1_2 : Gold {
	public Gold_1_2():base(300, 0, "gold_set_1_2", "Gold.Set_1", "icon.gold.1"){}
}

public class Gold_1_3 : Gold {
	public Gold_1_3():base(300, 0, "gold_set_1_3", "Gold.Set_1", "icon.gold.1"){}
}

public class Gold_1_4 : Gold {
	public Gold_1_4():base(300, 0, "gold_set_1_4", "Gold.Set_1", "icon.gold.1"){}
}

public class Gold_2_0 : Gold {
	public Gold_2_0():base(700, 100, "gold_set_2", "Gold.Set_2", "icon.gold.2"){}
}
public class Gold_2_1 : Gold {
	public Gold_2_1():base(700, 100, "gold_set_2_1", "Gold.Set_2", "icon.gold.2"){}
}
public class Gold_2_2 : Gold {
	public Gold_2_2():base(700, 100, "gold_set_2_2", "Gold.Set_2", "icon.gold.2"){}
}
public class Gold_2_3 : Gold {
	public Gold_2_3():base(700, 100, "gold_set_2_3", "Gold.Set_2", "icon.gold.2"){}
}

/// <summary>
/// In sets 3 to 5, class suffixes run one ahead of store ids: Gold_3_1 uses gold_set_3 and Gold_3_2
/// uses gold_set_3_1.
/// </summary>
public class Gold_3_1 : Gold {
	public Gold_3_1():base(1500, 350, "gold_set_3", "Gold.Set_3", "icon.gold.3"){}
}
public class Gold_3_2 : Gold {
	public Gold_3_2():base(1500, 350, "gold_set_3_1", "Gold.Set_3", "icon.gold.3"){}
}
public class Gold_3_3 : Gold {
	public Gold_3_3():base(1500, 350, "gold_set_3_2", "Gold.Set_3", "icon.gold.3"){}
}

public class Gold_4_1 : Gold {
	public Gold_4_1():base(2500, 1000, "gold_set_4", "Gold.Set_4", "icon.gold.4"){}
}
public class Gold_4_2 : Gold {
	public Gold_4_2():base(2500, 1000, "gold_set_4_1", "Gold.Set_4", "icon.gold.4"){}
}
public class Gold_4_3 : Gold {
	public Gold_4_3():base(2500, 1000, "gold_set_4_2", "Gold.Set_4", "icon.gold.4"){}
}

public class Gold_5_1 : Gold {
	public Gold_5_1():base(6000, 2500, "gold_set_5", "Gold.Set_5", "icon.gold.5"){}
}
public class Gold_5_2 : Gold {
	public Gold_5_2():base(6000, 2500, "gold_set_5_1", "Gold.Set_5", "icon.gold.5"){}
}

/// <summary>
/// Set 6 restarts at suffix 0, so Gold_6_0 matches gold_set_6.
/// </summary>
public class Gold_6_0 : Gold {
	public Gold_6_0():base(14000, 6000, "gold_set_6", "Gold.Set_6", "icon.gold.6"){}
}
public class Gold_6_1 : Gold {
	public Gold_6_1():base(14000, 6000, "gold_set_6_1", "Gold.Set_6", "icon.gold.6"){}
}
public class Gold_6_2 : Gold {
	public Gold_6_2():base(14000, 6000, "gold_set_6_2", "Gold.Set_6", "icon.gold.6"){}
}
public class Gold_6_3 : Gold {
	public Gold_6_3():base(14000, 6000, "gold_set_6_3", "Gold.Set_6", "icon.gold.6"){}
}
}
