/*
 * A car wash property that pays a fixed 2000 silver. Update marks it ready once local time reaches
 * the next reward time, and TakeReward pays only when ready, then schedules the next reward.
 */
using System;
using System.Text;
using DB.GUI;
using DB.Progress;

namespace DB.Immovables{
public class CarWash : Immovable{
	public CarWash():base(){
		_icon = "icon.carWash";
	}
	public override GUI.Immovables.RightMenu ShowMenu(){
		return new GUI.Immovables.CarWash(this);
	}
	public override string GetLevelDescription(int level){
		return LanteTra.Localization.GetString("immovable.carWash.levelDesc."+level);
	}
	
	int GetSumm(){
		return 2000;
	}
	
	public override string GetRevardString(){
		return String.Format("<* e=silver;> {0}",GetSumm());
	}
	public override void Update(){
		base.Update();
		
		if(!_ready && _nextReward <= LanteTra.Application.localTime){
			_ready = true;
		}
	}
	public override void TakeReward(){
		if(_ready){
			_ready = false;
			PlayerState.AddSilver(GetSumm(), CurrencyStream.unknown_In);
			// The next reward is counted from when it is taken, so an unclaimed reward delays the
			// one after it.
			_nextReward = LanteTra.Application.localTime + 45;	
		}
	}
}
}
