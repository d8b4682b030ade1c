/*
 * Keeps the five buildings in a static list, loads and saves their level and reward time as JSON,
 * and ticks them from a registered updatable object. Subclasses set the icon and first reward time
 * in their constructors and override Update to raise the ready flag.
 */
using System;
using System.Collections.Generic;
using System.Text;
using DB.Progress;
using DB.Events;
using LanteTra.Common;
using LanteTra;

namespace DB.Immovables{
abstract public class Immovable {
	protected string _icon;
	protected int _currentLevel;
	
	public static void Load(Dictionary<string, object> root){
		// Slot order is the save order: the i-th saved state goes to list[i], so reordering the
		// buildings shifts their saved data.
		list = new Immovables.Immovable[5];
		
		list[0] = new GasStation();
		list[1] = new TireShop();
		list[2] = new CarWash();
		
		list[3] = new AutoService();
		list[4] = new PartShop();
		
		// Saved entries are applied by index; if fewer than five are saved, the later buildings
		// keep their constructor defaults.
		List<object> random = root.GetArray("state", _Count);
		for(int i=0; i<random.Count; i++)
			list[i].ParceJSON(random.GetJSON(i, null));
		
		int lastTime = Application.localTime;
		UpdatableObject uo = new UpdatableObject((dT)=>{
			// Buildings update only when localTime changes, not on every frame.
			if(lastTime == Application.localTime) return;
			lastTime = Application.localTime;
			for(int i=0; i<list.Length; i++)
				list[i].Update();
		}, -1);
		
		Application.RegisterUpdatableObject(uo);
	}
	public static void Save(StringBuilder stream){
		stream.Append('{');
		stream.Append("\"state\":[");
		for(int i=0; i<list.Length; i++){
			if(i!=0)
				stream.Append(',');
			list[i].ToJSON(stream);
		}
		stream.Append(']');
		stream.Append('}');
	}
	
	
	/// <summary>
	/// (!) Константф для количества зданий
	/// </summary>
	public static Immovables.Immovable[] list;
	public const int _Count = 5;
	public Immovable(){
	}
	
	
	
	public string icon{ get{ return _icon; } }
	public int currentLevel{ get{ return _currentLevel; } }
	
	protected int _nextReward;
	public int nextReward{ get{ return _nextReward; } }
	protected bool _ready;
	public bool ready{ get{ return _ready; } }
	
	/// <summary>
	/// Событие которое происходит после успешного апгрейда
	/// </summary>
 	public event Action<Immovable> onUppgrade;
	/// <summary>
	/// Проверка на возможность покупки
	/// </summary>
	/// <returns><c>true</c>, если выполняются все требования, <c>false</c> в противном случае.</returns>
	public virtual bool CheckBuyAbility(){
		return true;
	}

	/// <summary>
	/// Проверяет возможность апгрейда. Если апгрейд доступен выполняет и возвращает true
	/// </summary>
	public virtual bool TryUpgrade(){
		// Level 6 is the cap. Reaching level 1 is reported as a purchase and higher levels as
		// upgrades, and the event fires after either.
		if(_currentLevel == 6) {return false;}
		
		_currentLevel++;
		 if(_currentLevel == 1)
		 	Manager.Immovable_Bought(this);
		 else
		 	Manager.Immovable_Upgrade(this);
		 
		 if(onUppgrade != null) onUppgrade(this);
		 
		 return true;
	}
	/// <summary>
	/// Описание уровня здания
	/// </summary>
	public virtual string GetLevelDescription(int level){
		return "empty Desc";
	}
	
	public virtual string GetRevardString(){
		return "???";
	}
	
	public virtual void TakeReward(){}
	
	public virtual void Update(){}
	
	public virtual GUI.Immovables.RightMenu ShowMenu(){return null;}
	
	/// <summary>
	/// Only level and nextReward are stored; _ready is not saved.
	/// </summary>
	public virtual void ParceJSON(Dictionary<string, object> root){
		this._currentLevel = root.GetInt("level");
		this._nextReward = root.GetInt("nextReward");
		
	}
	public virtual void ToJSON(StringBuilder stream){
		stream.Append('{');
		stream.Append("\"level\":").Append(this._currentLevel);
		stream.Append(",\"nextReward\":").Append(this._nextReward);
		stream.Append('}');
	}
	
}
}
