/*
 * Tire shop building that opens the tire service menu and turns ready once localTime passes its
 * reward time, 12844 units after construction.
 */
using DB.Progress;
using DB.Events;
namespace DB.Immovables{
public class TireShop : Immovable{
	public TireShop():base(){
		_icon = "icon.tireShop";
		
		_nextReward = LanteTra.Application.localTime + 12844;
	}
	
	public override GUI.Immovables.RightMenu ShowMenu(){
		return new GUI.Immovables.TireService(this);
	}
	public override string GetLevelDescription(int level){
		return LanteTra.Localization.GetString("immovable.tireShop.levelDesc."+level);
	}
	public override void Update(){
		base.Update();
		
		if(!_ready && _nextReward <= LanteTra.Application.localTime){
			_ready = true;
		}
	}
}
}
