/*
 * Runs a race scene. The constructor binds the race and map to this environment, builds the race
 * GUI, reuses or creates a preloader and opens a progress transaction. Activation loads the race
 * sounds and an icon bundle, then initializes the race and loads the map scene. After
 * MapAssetReady loads script resources, the start waits until at least 3.4 seconds have passed
 * since construction. Update drives the world, race and map, and Remove releases the loaded assets
 * and closes the transaction.
 */
using DB.Cars;
using DB.GUI.Controllers;
using DB.Physic;
using DB.Physic.Car;
using DB.Progress;
using DB.Race;
using LanteTra;
using LanteTra.UI;
using UnityEngine;
using DB.GUI.Race.Achivements;
using DB.GUI.Race.Notification;
using DB.GUI;
using DB.GUI.Cameras;


namespace DB.Environments{
abstract public class Race : Environment{
	public static string[] cash000;
	public static string[] cashProc;
	public static string[] cash00;
	
	/// <summary>
	/// Precomputes zero-padded number strings so callers get them without allocating: cash000[7] is
	/// "007", cash00[7] is "07", cashProc[7] is "07%", and cash00[100] is "100".
	/// </summary>
	static Race(){
		cash000 = new string[1000];
		for(int i=0; i<cash000.Length; i++)
			cash000[i] = i.ToString("000");
		
		cash00 = new string[101];
		cashProc = new string[101];
		for(int i=0; i<cash00.Length; i++){
			cash00[i] = i.ToString("00");
			cashProc[i] = i.ToString("00") + '%';
		}
	}
	
	protected DB.Race.Map map;
	protected DB.Race.Race race;
	public readonly World world;
	protected DB.GUI.Controllers.Race raceGUI;
	public Preloader preloader;
	public float timeScale = 1;
	
	public Race(DB.Race.Race race){
		this.camera3d = new RaceEffectCamera();
		this.world = new World();
		
		gui = raceGUI = new DB.GUI.Controllers.Race(this);
		if(Preloader.current != null){
			preloader = Preloader.current;
			preloader.AppendTo(gui.rootNode);
		}else{
			preloader = new Preloader(PreloaderType.race);
		}

		this.race = race;
		this.race.SetEnvironment(this);
		
		this.map = race.raceMap;
		map.SetEnvironment(this);
		
		//Initialize statick components
		Acivement.Prepare();
		_BaseNotification.Prepare();
		
		Atlas atlas = Atlas.LockTemporary("texture/gui/atlas/race/", "race");
		
		RotationController.Init();
		
		timeScale = 1;
	
		GameProgress.BeginAtomicTransaction();
		
		this.timeDeley = Time.realtimeSinceStartup;
	}
	/// <summary>
	/// This is a plain array lookup, so val outside 0–999 throws IndexOutOfRangeException;
	/// ToStringFast00 accepts only 0–100.
	/// </summary>
	public static string ToStringFast000(int val){
		return cash000[val];
	}
	public static string ToStringFast00(int val){
		return cash00[val];
	}
	
	float timeDeley;
	public void MapAssetReady(){
		MusicManager.Play("race_1", null);
		this.race.script.LoadResource(EveryResourcesLoaded);
	}
	
	public virtual void EveryResourcesLoaded(){
		// The delay is counted from when the constructor set timeDeley. For example, if resources
		// are ready after 1.2 s, the timer waits 3.4 − 1.2 = 2.2 s, so the preloader shows for at
		// least 3.4 s.
		float delay = Time.realtimeSinceStartup - this.timeDeley;
		
		float minTime = 3.4f;
		
		map.SetRace(this.race);
		
		if(delay >= minTime){
			StartRaceAction();
			return;
		}
		new LanteTra.Timer(minTime - delay, StartRaceAction, "Race.EveryResourcesLoaded");
	}
	void StartRaceAction(){
		if(preloader != null)
			preloader.Remove();
		race.RaceEntaryPoint();
		race.script.EnteryPoint();
	}
	public void RegisterCar(Car car){
		Physic.Car.CarPhysic phys = new CarPhysic(car, world);
		car.physic.CalculateOptimalRatio();
	}
	
	public override void Activation(){
		base.Activation();
		
		Shader.SetGlobalVector("db_lightDirection", new Vector4(-0.2f, -0.5f, -0.7f, 0).normalized);
		Shader.SetGlobalVector("db_lightColor", Color.white);
		
		CachManager.LoadSoundAsset("race", ()=>{
		BundleManager.LoadBundle("textures/gui/bmp_icons_big", "icon_big", delegate(BundleDescription resource){
			this.race.Init();
			this.map.LoadScene();
		});
		});
	}
	
	public override void Update(){
		RotationController.Update();
		
		if(timeScale > 0.95f){
			float dT = timeScale * Time.deltaTime + timeBallans;
			
			// Physics runs in fixed 0.003 s steps. With deltaTime 0.016 and no carry, 5.33 rounds
			// to 5 steps (0.015 s) and 0.001 s carries to the next frame; rounding up can make the
			// carry negative. More than 35 steps are cut and the carry is dropped, so a long frame
			// loses time instead of piling it up.
			int steps = (int)(dT/stepTime+0.5f);
			float stepDT = steps*stepTime;
			
			timeBallans = dT - stepDT;
			if (steps > 35){
				steps = 35;
				timeBallans = 0;
			}
			world.Update(steps);
			
			if(race != null)
				race.Update(stepDT);
			if(map != null)
				map.Update(stepDT);
		}else{
			// Below a 0.95 time scale, the scaled frame delta goes straight to the world, race and
			// map, and the step carry is left untouched.
			float dT = timeScale * Time.deltaTime;
			
			
			world.Update(dT);
			
			if(race != null)
				race.Update(dT);
			if(map != null)
				map.Update(dT);
		}
		
		
		
		base.Update();
	}
	
	const float stepTime = 0.003f;
	public override void SceneReady(){
		base.SceneReady();
	}
	public void RemoveRace(){
		if(race != null){
			race.Remove();
			race = null;
		}
		if(map != null){
			map.Remove();
			map = null;
		}
	}
	float timeBallans;
	public override void Remove(){
		base.Remove();

		Atlas.UnlockTemporary("race");
		RemoveRace();
		Acivement.Release();
		_BaseNotification.Release();
		
		CachManager.UnloadSoundAsset("race");
		BundleManager.UnloadBundle("icon_big");
		
		DB.Race.Race.currentRace = null;

		// This closes the transaction that the constructor opened.
		GameProgress.EndAtomicTransaction();
	}
	
	
	
	/// <summary>
	/// Every race is given a Drag environment.
	/// </summary>
	public static Race Create(DB.Race.Race race){
		return new DB.Environments.Races.Drag(race);
	}
}
}
