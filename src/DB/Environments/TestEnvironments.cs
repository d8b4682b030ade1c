/*
 * Debug tools for cars and rendering. TestTorquesModif is a car modifier that lets the numeric
 * keypad spin its target car using the selected car's animation torques. ActionButton is a wider
 * round button with larger text. ShaderTest is a sandbox environment with a fixed camera, a
 * physics world and three buttons: one adds a random dealer car, lining cars up along x; one
 * creates a flat mirror once; one drops a randomly placed and rotated cube.
 */
using System;
using System.Collections.Generic;

using LanteTra;
using LanteTra.UI;
using LanteTra.Common;

using DB.Physic.Car.Modificators;
using DB.Physic;


using DB.Cars;

using DB.GUI;
using UnityEngine;
using DB.Physic.Car;


using DB.GUI.Controllers;


using LanteTra.Tools.Unity;



using UnityEngine.Rendering;

namespace DB.Environments
{
	public class TestTorquesModif : Modificator
	{	
		public TestTorquesModif()
		{
			UnityEngine.Debug.Log("Start animationTorques test");
		}

		/// <summary>
		/// Public wrapper that lets outside code expire the modifier.
		/// </summary>
		public void SetExpired()
		{
			Expire();
		}
		
		/// <summary>
		/// Keys are polled on every update, so torque is applied on each frame a key is held: 4 and
		/// 6 turn the car about local z by plus or minus animtionTorques.x, and 8 and 2 turn it
		/// about local x by plus or minus animtionTorques.y.
		/// </summary>
		public override void Update(float dTime)	
		{	
			base.Update(dTime);

			if (Input.GetKey(KeyCode.Keypad4))
			{
				targetCar.ApplayTorqueLocal(new Vector3(0, 0, Car.selected.animtionTorques.x));
			}
			
			if (Input.GetKey(KeyCode.Keypad6))
			{
				targetCar.ApplayTorqueLocal(new Vector3(0, 0, -Car.selected.animtionTorques.x));
			}
			
			if (Input.GetKey(KeyCode.Keypad8))
			{
				targetCar.ApplayTorqueLocal(new Vector3(Car.selected.animtionTorques.y, 0, 0));
			}
			
			if (Input.GetKey(KeyCode.Keypad2))
			{
				targetCar.ApplayTorqueLocal(new Vector3(-Car.selected.animtionTorques.y, 0, 0));
			}
		}
		
		public override void ApplayToCar(CarPhysic targetCar, DB.Race.Race race)	
		{
			base.ApplayToCar(targetCar, race);
			
		}
	}
	
	public class ActionButton : ButtonShared
	{
		public ActionButton(string text, Action tapAction) : base (text, tapAction, ButtonShared.TextureSprite.roundBig)
		{
			label.SetFontSize(new Unit(0.045f, SUnit.screenHeight));
			width = new Unit(0.3f, SUnit.screenHeight);
		}
	}
	
	public class ShaderTest : LanteTra.Environment
	{
		private World world;
		private Car car;

		private List<CarDefenition> cars;
		
		private int buttonClick = 0;
		
		FlatMirror flatMirror;
		
		private int carIndex = 0;

		public ShaderTest()
		{
			camera3d = new MainGameCamera();
			gui = new LanteTra.UI.GUI(this);

			world = new World();

			((MainGameCamera)camera3d).position = new Vector3(7.05f, 3.83f, -5.79f);
			((MainGameCamera)camera3d).rotation = Quaternion.Euler(28f, -24.86f, 0);
			
			new ActionButton("Машина", AddCar).Style("bottom:0.1sh;right:0.1sh;").AppendTo(gui.rootNode);
			new ActionButton("Гараж", LoadScene).Style("bottom:0.2sh;right:0.1sh;").AppendTo(gui.rootNode);
			new ActionButton("Бокс", AddBox).Style("bottom:0.3sh;right:0.1sh;").AppendTo(gui.rootNode);

			InitCars();
		}

		private void InitCars()
		{	
			// Holds four definitions in a list with capacity 10; AddCar picks one at random.
			cars = new List<CarDefenition>(10);
			
			cars.Add(CarDefenition.ParceInstanceDefinitionFromResource("carsInstance/dealer/a.bmw", null, -1));
			cars.Add(CarDefenition.ParceInstanceDefinitionFromResource("carsInstance/dealer/a.cobalt", null, -1));
			cars.Add(CarDefenition.ParceInstanceDefinitionFromResource("carsInstance/dealer/a.nissan240", null, -1));
			cars.Add(CarDefenition.ParceInstanceDefinitionFromResource("carsInstance/dealer/a.toyota", null, -1));
		}
		
		void AddBox()
		{
			UnityEngine.GameObject gameObject = UnityEngine.Object.Instantiate(UnityEngine.Resources.Load<GameObject>("models/Cube"));
			Transform tran = gameObject.transform;
			// Random.Range with integer arguments excludes the maximum, so x runs from 1 to 9 and
			// z from -6 to 5.
			tran.position = new Vector3((float)UnityEngine.Random.Range(1, 10), 2f, (float)UnityEngine.Random.Range(-6, 6));
			tran.localRotation = UnityEngine.Random.rotationUniform;
		}
		
		private void AddButton()
		{
			// The first call creates the mirror through LoadScene; every later call adds a car.
			buttonClick++;
			
			if (buttonClick == 1) 
			{
				LoadScene();
				return;
			}
			
			AddCar();
		}
		
		private void LoadScene()
		{
			UnityEngine.Debug.Log("Гразим гараж");

			// The mirror is created once and bound to this environment's camera; repeated taps do
			// nothing more.
			if (flatMirror == null)
			{
				flatMirror = new FlatMirror(1, 1, 0);
				flatMirror.SetViewCamera(GetCamera());
			}

		}
		
		private void SceneLoaded(AssetBundle asset)
		{
			UnityEngine.Debug.Log("загрузили!");
		}
		
		private void CreateButton()
		{
		}
		
		private void AddCar()
		{
			UnityEngine.Debug.Log("Добавляем машину!");
			
			car = new Car(cars.GetRandom<CarDefenition>(), this);
			
			CarPhysic physic = new CarPhysic(car, world);
			
			car.InitModel(false, false, Car.LoadingType.oneMoment);
			// Each new car is placed 3 units further along x, so the third car sits at x = 6.
			physic.position = new Vector3(carIndex * 3, 0.7f, 0);
			carIndex++;
		}
		
		public override void Update()
		{
			base.Update();
			
			// World physics is stepped after the base update on every frame.
			world.Update(Time.deltaTime);
		}
	}
}
