/*
 * Auto service building whose reward turns ready once localTime passes the time set at
 * construction, 10800 units later.
 */
using System.Text;
using DB.Progress;
using DB.Events;


namespace DB.Immovables{
public class AutoService : Immovable{
	public AutoService():base(){
		_icon = "icon.carService";
		
		_nextReward = LanteTra.Application.localTime + 10800;
	}
	public override GUI.Immovables.RightMenu ShowMenu(){
		return new GUI.Immovables.AutoService(this);
	}
	public override string GetLevelDescription(int level){
		return LanteTra.Localization.GetString("immovable.service.levelDesc."+level);
	}
	public override void Update(){
		base.Update();
		
		// Once set, ready stays set here; nothing in this class clears it.
		if(!_ready && _nextReward <= LanteTra.Application.localTime){
			_ready = true;
		}
	}
}
}
