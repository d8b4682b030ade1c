/*
 * Parts shop building that turns ready 15320 localTime units after construction and cannot be
 * bought.
 */
using System.Text;
using DB.Progress;
using DB.Events;

namespace DB.Immovables{
public class PartShop : Immovable{
	public PartShop():base(){
		_icon = "icon.partsShop";
		
		_nextReward = LanteTra.Application.localTime + 15320;
	}
	public override GUI.Immovables.RightMenu ShowMenu(){
		return new GUI.Immovables.PartShop(this);
	}
	
	/// <summary>
	/// Overrides the base value of true, so this building is reported as not purchasable.
	/// </summary>
	public override bool CheckBuyAbility(){
		return false;
	}
	public override string GetLevelDescription(int level){
		return LanteTra.Localization.GetString("immovable.partShop.levelDesc."+level);
	}
	public override void Update(){
		base.Update();
		
		if(!_ready && _nextReward <= LanteTra.Application.localTime){
			_ready = true;
		}
	}
}
}
