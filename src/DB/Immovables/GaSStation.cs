/*
 * Gas station that stores up to three fuel units, earning one every 20 localTime units, and hands
 * them to the player on TakeReward.
 */
using System.Text;
using System;
using DB.Progress;
using DB.GUI.Immovables;
using DB.Events;

namespace DB.Immovables{
public class GasStation : Immovable{
	
	public GasStation():base(){
		_icon = "icon.gasStation";
		
		_currentLevel = 0;
		
		_nextReward = LanteTra.Application.localTime + 20; 
		
		fuelCount = 0;
		
	}
	public override RightMenu ShowMenu(){
		return new GUI.Immovables.GasStation(this);
	}
	public override string GetLevelDescription(int level){
		return LanteTra.Localization.GetString("immovable.gasStation.levelDesc."+level);
	}
	int fuelCount  =0;
	

	public override string GetRevardString(){
		return String.Format("<* e=fuel;> {0}",fuelCount);
	}
	public int FuelCapacity(){
		return 3;
	}
	/// <summary>
	/// Example: with three stored and two missing from the player, two are given and the timer
	/// restarts 20 units from now because the station was full. One unit stays, so the station
	/// remains ready.
	/// </summary>
	public override void TakeReward(){
		if(!_ready) return;
		int delta = PlayerState.maxFuel - PlayerState.fuel;
		if(delta == 0) return;
		int fuelToRefill = this.fuelCount;
		if(fuelToRefill > delta) fuelToRefill = delta;
		
		if(this.fuelCount == FuelCapacity())
			_nextReward = LanteTra.Application.localTime + 20; 
		
		this.fuelCount -= fuelToRefill;
		if(this.fuelCount == 0) _ready = false;
		
		PlayerState.AddFuel(fuelToRefill);
		
	}
	public override void Update(){
		base.Update();
		int cap = FuelCapacity();
		if(fuelCount != cap){
			// Catches up after a pause at one unit per elapsed 20-unit interval and stops at
			// capacity. When the station is full this loop does not run, which is why TakeReward
			// restarts the timer.
			while(nextReward <= LanteTra.Application.localTime){
				fuelCount++;
				_nextReward += 20;
				_ready = true;
				if(fuelCount == cap) break;
			}
		}
	}
}
}
