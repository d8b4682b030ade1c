/*
 * Holds one car, either owned by the player or placed in a race. It builds a scene hierarchy under
 * a kinematic mass-center object, keeps the paint, styling-slot and wheel visuals, and reads the
 * upgrade bitmask, drag history and legacy settings from a CarDefenition. The model bundle is
 * requested only by InitModel. ModelBundleReady then loads the body, and the styling and
 * suspension models load either at once or through an ActionSequence; ModelAsembled finishes by
 * optionally baking meshes and building the cockpit before raising onModelFullLoad. Static members
 * keep the garage: Load, Save and Migration move the owned list through dictionaries, and
 * ManagerUpdate turns event-driven dirty flags into upgrade-availability checks and toasts. Paint
 * and wheel previews sit in temporary fields until they are applied or rolled back.
 */
using System;
using System.IO;
using LanteTra;
using LanteTra.Common;
using LanteTra.Develop;
using DB;
using DB.Cars.Animator;
using DB.Cars.Cockpit;
using DB.Events;
using DB.Physic.Car;
using System.Text;
using UnityEngine;
using DB.Race;
using System.Collections.Generic;
using DB.Activty;
using DB.Progress;
using DB.GUI;

namespace DB.Cars
{
	using Physic.Car;
	using Events;

	public class Car
	{
		/// <summary>
		/// oneMoment loads every styling and suspension model in one call. seqeuntal asks
		/// BundleManager for sequential loading and queues each part in an ActionSequence.
		/// </summary>
		public enum LoadingType
		{
			oneMoment,
			seqeuntal
		}

		/// <summary>
		/// Root of the whole car hierarchy. Show and Hide toggle it, RenderThumb briefly activates
		/// it, and Remove destroys it, which takes every child with it.
		/// </summary>
		private GameObject massCenter;
		/// <summary>
		/// Child of massCenter that holds the visible parts. UpdateMassCenter offsets it so the
		/// root's origin sits on the body's centre of mass.
		/// </summary>
		private GameObject partsHolder;
		public readonly Transform massCenterTransform;
		public readonly Transform partsHolderTransform;
		/// <summary>
		/// Sits 0.7 units above the parts holder and serves as the light-probe anchor for renderers
		/// made by BakePartsMesh.
		/// </summary>
		public readonly Transform lightProbeAnchor;

		public CarPhysic physic;
		public readonly CarPrefab prefab;

		private string _name;

		public EffectsSystem effectSystem;

		private bool _removed;
		/// <summary>
		/// Clone sets this to the first car of a clone chain, so a clone of a clone points to the
		/// same car as its source.
		/// </summary>
		public Car cloneParent;

		/// <summary>
		/// Replaced by Load and extended by AddToOwning; RestartPreparing removes every car in it.
		/// </summary>
		public static List<Car> playerCars;
		/// <summary>
		/// Keyed by prefab model id. IsOwned checks only that a key is present, so the bool value
		/// is not read.
		/// </summary>
		private static Dictionary<int, bool> ownedList;

		public static Car selected = null;

		public Texture2D thumbsTexture;
		private static Material thumbAlphaPrepareMaterial;
		private static Material carShadowMaterial;

		//history
		public float[] historySpeed;

		/// <summary>
		/// Handed back to prefab.GetEngineCurve on each call, so the prefab receives the previous
		/// curve together with the car.
		/// </summary>
		private AnimationCurve engineTorqueCurve;

		// 
		// #################  USEFULL
		// 

		//прерменные прогресса
		protected ulong upgradeState;
		/// <summary>
		/// Holds the six latest drag times, oldest at index 0. InitBlankHistory fills it and
		/// OnActovityEnded shifts it.
		/// </summary>
		public float[] historyDragTime;

		private CarSettings _tmpConfig;
		private List<CarSettings> configSlot;
		/// <summary>
		/// Index into _LAGACY_settingsVariatns that _LAGACY_currentSettings reads when no edit is
		/// open.
		/// </summary>
		private int _LAGACY_currentSettingsIndex;
		/// <summary>
		/// True between _LAGACY_SettingsEditStart and cancel or apply; while set,
		/// _LAGACY_tempSettings is the active settings object.
		/// </summary>
		private bool _LAGACY__settingsEditPeocess;
		private CarSettings[] _LAGACY_settingsVariatns;
		private CarSettings _LAGACY_tempSettings;


		/// <summary>
		/// RestartPreparing sets this to null, which drops all subscribers.
		/// </summary>
		public static event Action<Car> onCarSelected = null;





		// 
		// #################  MISCUALS
		// 

		public BodyObject modelBody;
		public BodyObject modelCockpit;
		CockpitHands cockpitHands;
		CockpitController cockpitController;

		// Стайлинг
		private Paint _paint_Body;
		/// <summary>
		/// Preview body paint; null while no preview is open.
		/// </summary>
		private Paint _paint_Body_Temp;

		private Paint _paint_Wheels;
		private Paint _paint_Wheels_2;
		private Paint _paint_Wheels_Temp;
		private Paint _paint_Wheels2_Temp;
		private Paint _paint_Glass;
		/// <summary>
		/// Aerography id; -1 means none, and InitStyling then loads no texture.
		/// </summary>
		private int _paint_aerography;

		/// <summary>
		/// Set as soon as InitModel starts, before the bundle arrives; modelFullLoaded marks the
		/// end of loading.
		/// </summary>
		public bool modelInited;

		private int _wheel_model;
		private int _wheel_model2;
		/// <summary>
		/// -1 means no wheel preview is open for that axle.
		/// </summary>
		private int _wheel_model_tmp;
		private int _wheel_model2_tmp;

		/// <summary>
		/// Eight slots, indexed by the StylingSlots value.
		/// </summary>
		private StylingSlot[] stylingSlots;
		/// <summary>
		/// Entries 0 and 1 use _wheel_model with the back wheel params; entries 2 and 3 use
		/// _wheel_model2 with the front params. SincSuspensionModel pairs them by index with the
		/// physics suspensions.
		/// </summary>
		public SuspensionVisual[] suspension;

		/// <summary>
		/// Mirrors the active state of massCenter as set by Show and Hide; RenderThumb reads it to
		/// decide whether to activate the car for the shot.
		/// </summary>
		public bool vidible;

		// Модели
		int subpartLoadingState;
		/// <summary>
		/// Set by ModelAsembled. After that, SubpartLoaded ignores masks and GetThumbTexture can
		/// render at once.
		/// </summary>
		bool modelFullLoaded;
		bool needLoadCockpit;
		bool needCombineMesh;
		LoadingType modelLoadingType;

		/// <summary>
		/// Records the last view that was asked for, so ModelAsembled can apply it once the cockpit
		/// exists.
		/// </summary>
		bool switchedToCoocpit;

		/// <summary>
		/// Stays null until ModelBundleReady runs, so Remove unloads the bundle only if it arrived.
		/// </summary>
		BundleDescription _bundle;

		// Common
		private GameObject pilotGO;
		private GameObject backedBody;
		CarBackeMeshCollection backedCollection;

		/// <summary>
		/// When true, disk objects returned by ReloadDisk are kept in changedDisk instead of being
		/// destroyed.
		/// </summary>
		private bool keepChangedDisk;
		public GameObject[] changedDisk;

		/// <summary>
		/// prefab is assigned first, because bodyMassCenter asks it for the centre of mass.
		/// UpdateMassCenter runs last, so that call sees the upgrade state and settings already
		/// set.
		/// </summary>
		public Car(CarDefenition definition, LanteTra.Environment environment)
		{
			prefab = CarPrefab.GetPrefab(definition.model);
			// A definition with no name gets "???".
			_name = definition.name ?? "???";


			// Создаем центр масс
			massCenter = new GameObject("car "+this);
			massCenterTransform = massCenter.transform;
			// The kinematic Rigidbody keeps Unity physics from moving the root; its pose comes
			// only from SetPosition and SetRotation.
			Rigidbody _fakeRig = massCenter.AddComponent<Rigidbody>();
			_fakeRig.isKinematic = true;


			// Создаем холдер для тела машины
			partsHolder = new GameObject("parts");
			partsHolderTransform = partsHolder.transform;
			partsHolderTransform.parent = massCenterTransform;
			partsHolderTransform.localPosition = Vector3.zero;

			// Стайлинг
			InitStyling(definition.styling);

			//anchor
			GameObject lpa = new GameObject ("lp Anchor");
			lightProbeAnchor = lpa.transform;
			lightProbeAnchor.parent = partsHolderTransform;
			lightProbeAnchor.localPosition = Vector3.up * 0.7f;

			upgradeState = definition.upgradesState;
			vidible = true;
			_LAGACY_settingsVariatns = definition.settings;

			// May be null here; InitBlankHistory replaces a missing array or one of the wrong
			// length.
			historyDragTime = definition.historyDrag402;

			UpdateMassCenter();
		}

		public string name
		{
			get { return _name; }
			set { _name = value;}
		}

		public void ConnectPhysic(CarPhysic physic)
		{
			this.physic = physic;
		}

		// Обновляем позицию центра масс
		void UpdateMassCenter()
		{
			// bodyMassCenter turns the prefab's Vector2 (x,y) into (0,y,x). A value of (0.1,0.4)
			// puts the holder at (0,-0.4,-0.1), which moves the body so its centre of mass lands
			// on the root.
			partsHolderTransform.localPosition = -bodyMassCenter;
		}

		public void SetPosition(Vector3 position)
		{
			massCenterTransform.position = position;
		}

		public void SetRotation(Quaternion rotation)
		{
			massCenterTransform.rotation = rotation;
		}

		//Init's

		public void InitEffectSystem(float valume)
		{
			// A second call throws, so each car gets one effect system.
			if(effectSystem != null)
			{
				throw new Exception("EffectSystem Already Inited");
			}
			
			effectSystem = new EffectsSystem(this);
			effectSystem.SetVolume(valume);
		}

		public void RegisterDummy(GameObject dummy)
		{
			// Only dummies named "exhaust" are used. They become bang emitters, and nitro emitters
			// if nitro exists; without an effect system they are ignored.
			switch(dummy.name)
			{
			case "exhaust":
				if(effectSystem != null)
				{
					effectSystem.bangs.RegisterEmitter(dummy);
					if(effectSystem.nitro!=null)
					{
						effectSystem.nitro.RegisterEmitter(dummy);
					}
				}
				break;
            }
		}

		//Update
		public void Update()
		{
			// Does nothing until ConnectPhysic has given the car a physics object.
			if(physic != null)
			{
				SincSuspensionModel(physic.suspensionPhysic);

				if(effectSystem != null)
				{
					effectSystem.Update ();
				}

				if(cockpitController != null) {
					cockpitController.Update ();
				}
			}
		}

		

		//Removed

		public bool removed { get { return _removed; } }

		public void Remove()
		{
			// A second Remove returns here, so teardown runs once.
			if(_removed) return;

			_removed = true;

			if(cockpitController != null) {
				cockpitController.Remove ();
			}

			if(backedCollection != null) {
				backedCollection.Clear ();
			}

			// Финализируем подсистемы
			if(effectSystem != null) {
				effectSystem.Remove ();
			}
			if(physic != null) {
				physic.Remove ();
			}

			modelBody.Remove ();
			// Eight is the size of stylingSlots made in InitStyling.
			for (int i = 0; i < 8; i++) {
				StylingSlot slot = stylingSlots [i];
				if (slot != null) {
					slot.Remove ();
				}
			}

			_paint_Body.Remove ();
			_paint_Wheels.Remove ();
			_paint_Glass.Remove ();

			for (int i = 0; i < suspension.Length; i++) {
				suspension [i].Remove ();
			}

			string assetPath = prefab.assetPath;

			UnityEngine.Object.Destroy (massCenter);

			// Вызываем выгрузки модели
			if(_bundle != null)
			{
				// Unloads by asset path only when ModelBundleReady stored a bundle. A bundle that
				// arrives after removal is unloaded inside ModelBundleReady.
				BundleManager.UnloadBundle(assetPath);
			}
		}
		
		// Methods

		public Car Clone()
		{
			// The copy is made by a round trip through ToJSON and CarDefenition.Parce. It gets
			// model, name, drag history, upgrades, styling and settings, but no loaded model,
			// physics, effects or thumbnail.
			StringBuilder stream = new StringBuilder (500);

			ToJSON (stream);

			CarDefenition def = CarDefenition.Parce (stream.ToString ());

			Car car = new Car (def, null);
			car.cloneParent = cloneParent ?? this;
			car.name = this.name;
			return car;
		}

		public void ToJSON(StringBuilder stream)
		{
			// Writes
			// {"model":..,"name":"..","stats":{..},"upgrades":"..","styling":{..},"settings":[..]}.
			// The "drag" array is written only when a history exists and always has exactly
			// indices 0 to 5. Invariant culture keeps a dot as the decimal separator in any
			// locale.
			stream.Append ('{');

			stream.Append ("\"model\":").Append(prefab.model);
			stream.Append (",\"name\":\"").Append (GameProgress.EscapeString (_name)).Append('\"');

			stream.Append (",\"stats\":{");
			bool first = false;
			if (historyDragTime != null) {
				if (first)
					stream.Append (',');
				first = true;
				stream.Append ("\"drag\":[");
				for (int i = 0; i < 6; i++) {
					if(i != 0) stream.Append(',');
					stream.Append (historyDragTime[i].ToString (System.Globalization.CultureInfo.InvariantCulture));
				}
				stream.Append (']');
			}

			stream.Append ('}');

			// The 64-bit upgrade mask is written as a quoted decimal string.
			stream.Append (",\"upgrades\":\"" + upgradeState + "\"");

			stream.Append (",\"styling\":{");
			stream.Append ("\"currentVariants\":[");
			for (int i = 0; i < stylingSlots.Length; i++) {
				if(i != 0) stream.Append (',');
				stream.Append (stylingSlots[i].variant);
			}
			stream.Append ("]");
			stream.Append (",\"paintBody\":");
			// Paints are saved as their sample ids and wheels as model ids; -1 in aerography means
			// none.
			stream.Append (_paint_Body.sample);
			stream.Append (",\"paintWheel\":");
			stream.Append (_paint_Wheels.sample);
			stream.Append (",\"paintWheel2\":");
			stream.Append (_paint_Wheels_2.sample);
			stream.Append (",\"wheel\":");
			stream.Append (_wheel_model);
			stream.Append (",\"wheel2\":");
			stream.Append (_wheel_model2);
			stream.Append (",\"aerography\":" + _paint_aerography);

			stream.Append ('}');

			stream.Append (",\"settings\":[");
			for (int i = 0; i < _LAGACY_settingsVariatns.Length; i++) {
				if(i != 0) stream.Append (',');
				_LAGACY_settingsVariatns[i].ToJSON(stream);
			}
			stream.Append ("]");

			stream.Append ('}');
		}

		//Static methods

		public static void AddToOwning(Car newCar)
		{
			// Stores a clone rather than newCar, so the instance the caller holds stays separate
			// from the garage copy. The clone is hidden first; SelectCar then loads its model and
			// shows it. The model is marked owned and the progress is saved.
			Car car = newCar.Clone ();
			car.Hide ();

			playerCars.Add (car);

			car.InitBlankHistory ();

			SelectCar (car);

			ownedList [newCar.prefab.model] = true;

			Manager.Cars_AddToOwning(car);
			GameProgress.Save ();
		}

		public static void SelectCar(Car car)
		{
			// Selecting the current car again does nothing and raises no event.
			if (car == selected)
				return;
			if (selected != null) {
				selected.Hide ();
			}

			// A first selection starts the model load in oneMoment mode without cockpit or mesh
			// baking.
			if(!car.modelInited) {
				car.InitModel(false, false, LoadingType.oneMoment);
			}

			car.Show ();


			selected = car;
			if (onCarSelected != null) {
				onCarSelected (car);
			}

			// Resets the availability baseline for the new car, so later checks report only
			// upgrades that become available after this point.
			UpdateAvailableUpgrades ();
		}

		public static bool IsOwned(int modelID)
		{
			return ownedList.ContainsKey(modelID);
		}

		/// <summary>
		/// Reads the cached PNG for this model from the profile folder. If the file is missing,
		/// thumbsTexture stays null and GetThumbTexture renders one when asked. LoadImage resizes
		/// the texture to the image's size.
		/// </summary>
		public void LoadThumbPicture()
		{
			string path = Path.Combine(ProfileMeneger.profileDirectory, "img/thumbs/"+prefab.model+".png");
			if (!File.Exists (path))
				return;
			
			byte[] buff = File.ReadAllBytes (path);
			thumbsTexture = new Texture2D (207, 111, TextureFormat.ARGB32, false);
			thumbsTexture.LoadImage (buff);
		}

		/// <summary>
		/// Builds a fully transparent texture of thumbnail size, shown while the model is still
		/// loading.
		/// </summary>
		void InitThumbPlaceholder () {
			thumbsTexture = new Texture2D(207, 111, TextureFormat.ARGB32, false);

			Color32[] covers = thumbsTexture.GetPixels32 ();
			for (int i = 0; i < covers.Length; i++) {
				covers[i].a = 0;
			}
			thumbsTexture.SetPixels32 (covers);
			thumbsTexture.Apply ();
		}

		/// <summary>
		/// With a thumbnail present, it is returned as is. With the model fully loaded, it is
		/// rendered now. Otherwise a transparent placeholder is returned and a render is hooked to
		/// onModelFullLoad, with the load started if needed. ModelAsembled clears that event after
		/// firing, so the hook runs once.
		/// </summary>
		public Texture2D GetThumbTexture()
		{
			if (thumbsTexture == null) {
				if (modelInited) {
					if(modelFullLoaded) {
						UpdateThumbPicture();
					} else {
						InitThumbPlaceholder();
						onModelFullLoad += (Car c)=> {
							c.UpdateThumbPicture();
						};
					}
				} else {
					InitThumbPlaceholder ();
					onModelFullLoad += (Car c)=> {
						c.UpdateThumbPicture();
					};
					InitModel(false, false, LoadingType.oneMoment);
				}
			}

			return thumbsTexture;
		}

		/// <summary>
		/// Renders into the existing texture, or a new point-filtered one, and writes it to
		/// img/thumbs/&lt;model&gt;.png under the profile folder, creating the folders and
		/// replacing any old file.
		/// </summary>
		public void UpdateThumbPicture()
		{
			if (thumbsTexture == null) {
				thumbsTexture = new Texture2D(207, 111, TextureFormat.ARGB32, false);
				thumbsTexture.filterMode = FilterMode.Point;
			}

			RenderThumb(thumbsTexture, this);

			byte[] buff = thumbsTexture.EncodeToPNG();

			string root = Path.Combine(ProfileMeneger.profileDirectory, "img/");
			string thumbs = Path.Combine(root, "thumbs/");
			string path = Path.Combine (thumbs, prefab.model+".png");

			if(!Directory.Exists(root)) Directory.CreateDirectory(root);
			if(!Directory.Exists(thumbs)) Directory.CreateDirectory(thumbs);
			if(File.Exists(path)) File.Delete(path);

			File.WriteAllBytes (path, buff);
		}

		/// <summary>
		/// Renders at four times the buffer size with a 16-bit depth buffer, so 207x111 becomes
		/// 828x444. Two shader passes reduce this to 414x222 and then to the buffer size, and
		/// ReadPixels copies the result into buffer. The camera stays disabled so it draws only on
		/// the explicit Render call.
		/// </summary>
		static public void RenderThumb(Texture2D buffer, Car car)
		{
			RenderTexture source = RenderTexture.GetTemporary (buffer.width << 2, buffer.height << 2, 16);
			RenderTexture temp = RenderTexture.GetTemporary (buffer.width << 1, buffer.height << 1, 0);
			RenderTexture temp2 = RenderTexture.GetTemporary (buffer.width, buffer.height, 0);

			source.filterMode = FilterMode.Point;
			temp.filterMode = FilterMode.Point;
			temp2.filterMode = FilterMode.Point;

			GameObject gameObject = new GameObject ("tempCamera");
			Camera renderCamera = gameObject.AddComponent<Camera>();

			Quaternion r = Quaternion.Euler(0, 152, 0);
			// The camera is yawed 152 degrees, pulled 4.4 units back along its view and raised and
			// shifted by a fixed offset, with a narrow 20-degree field of view.
			gameObject.transform.position = r * Vector3.forward * -4.4f + new Vector3(0, 0.55f, 0.85f);
			gameObject.transform.rotation = r;

			renderCamera.enabled = false;
			// Only layers 23 and 24 are drawn. The loop below moves this car's layer-14 renderers
			// onto them, tagged "tire" to 24 and the rest to 23, so layer-14 objects of other cars
			// stay out of the picture.
			renderCamera.cullingMask = (1 << 23) + (1 << 24);
			renderCamera.targetTexture = source;
			renderCamera.clearFlags = CameraClearFlags.SolidColor;
			renderCamera.backgroundColor = new Color (0, 0, 0, 0);
			renderCamera.fieldOfView = 20;

			// A hidden car is activated just for the render and deactivated again afterwards, so
			// its visible state is unchanged.
			bool showCar = !car.vidible;
			if(showCar) {
				car.massCenter.SetActive (true);
			}

			Renderer[] rs = car.massCenter.GetComponentsInChildren<Renderer>();

			for (int i = 0; i < rs.Length; i++) {
				GameObject go = rs [i].gameObject;
				if (go.layer == 14) {
					if (go.CompareTag ("tire")) {
						go.layer = 24;
					} else {
						go.layer = 23;
					}
				}
			}

			renderCamera.Render ();

			// Puts every renderer on layer 23 or 24 back on 14 after the shot.
			for (int i = 0; i < rs.Length; i++) {
				GameObject go = rs [i].gameObject;
				int layer = go.layer;
				if (layer == 23 || layer == 24) {
					go.layer = 14;
				}
			}

			if(showCar) {
				car.massCenter.SetActive (false);
			}

			if (thumbAlphaPrepareMaterial == null) {
				thumbAlphaPrepareMaterial = new Material (Shader.Find("dbm/effect/ThumbAlphaPrepare"));
			}

			// The step values are 0.51 of a destination texel, recomputed for each pass because
			// the target size halves from pass 0 to pass 1.
			thumbAlphaPrepareMaterial.SetFloat("stepU", 0.51f/temp.width);
			thumbAlphaPrepareMaterial.SetFloat("stepV", 0.51f/temp.height);
			thumbAlphaPrepareMaterial.SetTexture("_source", source);
			Graphics.Blit (null, temp, thumbAlphaPrepareMaterial, 0);

			thumbAlphaPrepareMaterial.SetFloat("stepU", 0.51f/buffer.width);
			thumbAlphaPrepareMaterial.SetFloat("stepV", 0.51f/buffer.height);
			thumbAlphaPrepareMaterial.SetTexture("_source", temp);
			Graphics.Blit (null, temp2, thumbAlphaPrepareMaterial, 1);


			// ReadPixels reads from RenderTexture.active, so the previous active target is saved
			// and restored around it.
			RenderTexture lastRenderTexture = RenderTexture.active;
			RenderTexture.active = temp2;
			buffer.ReadPixels (new Rect (0, 0, buffer.width, buffer.height), 0, 0);
			buffer.Apply ();
			RenderTexture.active = lastRenderTexture;

			RenderTexture.ReleaseTemporary (source);
			RenderTexture.ReleaseTemporary (temp);
			RenderTexture.ReleaseTemporary (temp2);

			GameObject.Destroy (gameObject);
		}

		/// <summary>
		/// Dirty flag set by resource and player-state events and consumed once per ManagerUpdate,
		/// so several events in one frame lead to one check.
		/// </summary>
		static bool needCheckUpgrades = false;

		/// <summary>
		/// Rewrites saved garage data when it is upgraded to a given version; both cases clear the
		/// selection. Version 1010 keeps only class A cars and 1013 drops them. After RemoveAt, i
		/// is decremented so the shifted element is not skipped: [A,B,A] at 1010 removes B at i=1,
		/// steps back to 0, then keeps the A now at 1.
		/// </summary>
		static public void Migration (Dictionary<string, object> data, int toVersion)
		{
			switch (toVersion) {
				case 1010:
					data["sel"] = -1;
					List<object> own = data.GetArray("own_list", 10);
					for (int i = 0; i < own.Count; i++) {
						Dictionary<string, object> car = own.GetJSON(i);

						int id = car.GetInt("model");
						CarPrefab prefab = CarPrefab.GetPrefab(id);

						if(prefab.carClass != CarClass.A) {
							own.RemoveAt(i);
							i--;
						}
					}
					break;
				case 1013:
					data["sel"] = -1;
					List<object> own13 = data.GetArray("own_list", 10);
					for (int i = 0; i < own13.Count; i++) {
						Dictionary<string, object> car = own13.GetJSON(i);
						
						int id = car.GetInt("model");
						CarPrefab prefab = CarPrefab.GetPrefab(id);
						
						if(prefab.carClass == CarClass.A) {
							own13.RemoveAt(i);
							i--;
						}
					}
					break;
			}
		}

		/// <summary>
		/// Builds every owned car hidden, with history and cached thumbnail, and marks its model
		/// owned. The selection is the car whose model equals "sel"; if two share a model the later
		/// one wins, and if none match the first car is used. selected is set directly, so no model
		/// load, Show or onCarSelected happens here.
		/// </summary>
		static public void Load (Dictionary<string, object> data)
		{
			int sel = data.GetInt ("sel", -1);
			ownedList = new Dictionary<int, bool>(30);

			List<object> own = data.GetArray("own_list", 10);

			playerCars = new List<Car>(50);
			for (int i = 0; i < own.Count; i++) {
				Dictionary<string, object> car = own.GetJSON (i);

				Car value = new Car (CarDefenition.Parce (car), null);
				value.InitBlankHistory ();

				playerCars.Add (value);
				value.Hide ();
				
				value.LoadThumbPicture ();

				ownedList [value.prefab.model] = true;

				if (value.prefab.model == sel)
					selected = value;
			}

			if (selected == null && playerCars.Count > 0) {
				selected = playerCars [0];
			}
		}

		/// <summary>
		/// "sel" is left out when nothing is selected; Load then reads the default -1.
		/// </summary>
		static public void Save (StringBuilder stream)
		{
			stream.Append ('{');

			stream.Append ("\"own_list\":[");
			for (int i = 0; i < playerCars.Count; i++) {
				if(i != 0) stream.Append(',');
				playerCars [i].ToJSON (stream);
			}
			stream.Append (']');
			
			if (selected != null) {
				stream.Append (",\"sel\":");
				stream.Append (selected.prefab.model);
			}
			
			stream.Append ('}');

		}
		
		static public void Init()
		{
			Manager.onResource_CountChanged += ResourcesCheck;

			PlayerState.onStateChange += PlayerStateChanged;

			LanteTra.Application.onApplicationRestartPreparing += RestartPreparing;
		}

		/// <summary>
		/// Clears the selection and its listeners and the owned set, and removes every car.
		/// playerCars itself stays until the next Load replaces it.
		/// </summary>
		static private void RestartPreparing() {
			selected = null;
			onCarSelected = null;
			
			ownedList.Clear ();
			foreach (Car car in playerCars) {
				if(car != null) car.Remove ();
			}
		}

		static public void ManagerUpdate()
		{
			if(needCheckUpgrades) {
				needCheckUpgrades = false;
				CheckSelectedCarUpgradeAvailable();
			}
		}

		/// <summary>
		/// Only level or gold changes set the dirty flag.
		/// </summary>
		private static void PlayerStateChanged(PlayerState.State state)
		{
			if (state == PlayerState.State.level || state == PlayerState.State.gold)
				needCheckUpgrades = true;
		}

		static void ResourcesCheck(Resource_CountChanging evnt)
		{
			// Only gains of a resource set the flag; spending does not.
			if(evnt.delta > 0)
				needCheckUpgrades = true;
		}

		/// <summary>
		/// Availability mask of the selected car at the last check; SelectCar, ResetUpgrade and
		/// InstallUpgrade reset it.
		/// </summary>
		static private ulong lastAvailableUpdate;

		/// <summary>
		/// Any change in the mask is reported to Manager. Newly available bits are (last XOR
		/// current) AND current: last 0110 and current 0011 give 0101 AND 0011, so only bit 0 is
		/// new. The baseline moves only when such a bit exists, and the toast names only the lowest
		/// new upgrade because the loop breaks at the first one.
		/// </summary>
		static void CheckSelectedCarUpgradeAvailable()
		{
			if (selected != null) {
				ulong curent = selected.GetAvailableUpgrades ();

				if (lastAvailableUpdate != curent) {

					Manager.Cars_AvailableTuningChanged (selected, curent);

					ulong diff = (lastAvailableUpdate ^ curent) & curent;

					if (diff != 0) {
						lastAvailableUpdate = curent;

						string name = "???";
						int count = 0;
						for (int i = 0; i < 64; i++) {
							if ((diff & (1ul << i)) != 0) {
								UpgradeDesc uDesc = selected.prefab.GetUpgrade(i);
								name = Localization.GetString("upgrade.name." + uDesc.name);
								count++;

								break;
							}
						}

						if(count > 0) {
							ToastMessage.Create(Localization.GetFormatetString("toast.car.upgradeAvailable", new object[]{name}), ToastIcon.upgrades);
						}
					}
				}
			}
		}



		static void UpdateAvailableUpgrades()
		{
			if (selected != null) {
				lastAvailableUpdate = selected.GetAvailableUpgrades ();
			}
		}

		//*********************************************************
		//******* ANIMATION AND THOUSAND MUSCULS APERATIONS *******
		//*********************************************************
		
		private Animator.Animator _animator;
		
		/// <summary>
		/// Setting a new animator detaches the old one first; assigning null only detaches.
		/// </summary>
		public Animator.Animator animator
		{
			set
			{
				if(_animator != null) 
					_animator.RemoveFromCar();
				
				_animator = value;
				
				if(value != null) 
					value.SetCar(this);		
			}
			
			get { return _animator;}
		}
		
		//***********************************
		//****  Инициализация истории  ****
		//***********************************
		
		
		public void InitBlankHistory()
		{
			// A missing array or one whose length is not six is replaced by six -1 markers. Each
			// -1 entry becomes Lerp(max, min, i/6) of the prefab base time: with max 12 and min 9,
			// i=0 gives 12, i=1 gives 11.5 and i=5 gives 9.5, so min itself is not reached.
			// historySpeed is reset to six zeros.
			if(historyDragTime == null || historyDragTime.Length != 6) {
				historyDragTime = new float[]{
					-1f,
					-1f,
					-1f,
					-1f,
					-1f,
					-1f
				};
			}

			Range t = prefab.baseDrag402Time;
			for (int i = 0; i < historyDragTime.Length; i++) {
				if(historyDragTime [i] == -1f) {
					historyDragTime [i] = Mathf.Lerp (t.max, t.min, (float)i / historyDragTime.Length);
				}
			}
			historySpeed = new float[6];
		}
		
		
		/// <summary>
		/// Drag, expert drag and breakout results shift the history left, dropping index 0, and
		/// store the new race time at index 5. Other race types leave it unchanged.
		/// </summary>
		public void OnActovityEnded(Activity activity, ProgressState progress)
		{
			if(historyDragTime == null)
				return;
			
			switch (activity.raceDefinition.type) 
			{

				case RaceType.drag:
				case RaceType.expert_drag:
				case RaceType.breakout:
					for (int i = 0; i < 5; i++)
					{
						historyDragTime[i] = historyDragTime[i+1];
					}
					historyDragTime[5] = progress.raceTime;
					break;
			}
		}


		/// <summary>
		/// upgradeState is a ulong bitmask in which bit index is set once upgrade index is
		/// installed.
		/// </summary>
		public bool GetUpgradeState (int index)
		{
			return (upgradeState & (1ul << index)) != 0;
		}

		/// <summary>
		/// Available when any linked upgrade is installed or any link is 0, which counts as always
		/// met; an upgrade with no links is unavailable.
		/// </summary>
		public bool CheckUpgradeAvailable (int index)
		{
			UpgradeDesc  up = prefab.GetUpgrade (index);
			for (int i = 0; i < up.links.Length; i++) {
				if (GetUpgradeState (up.links [i]) || up.links [i] == 0) {
					return true;
				}
			}

			return false;
		}

		/// <summary>
		/// Sets bit i, the position in the prefab's upgrade list, for each initialised upgrade
		/// whose id is not installed, that has a met link under the same rule as
		/// CheckUpgradeAvailable, and whose four resources can be paid, crafting included.
		/// </summary>
		public ulong GetAvailableUpgrades ()
		{
			ulong result = 0;

			UpgradeDesc[] upgrades = prefab.GetUpgradesList ();

			for (int i = 0, max = upgrades.Length; i < max; i++) {
				UpgradeDesc upglade = upgrades [i];
				
				if (!upglade.initialiazed)
					continue;
				if (GetUpgradeState (upglade.id))
					continue;

				bool isLinkUnlocked = false;
				foreach (int link in upglade.links) {
					if (GetUpgradeState (link) || link == 0) {
						isLinkUnlocked = true;
						break;
					}
				}

				if (!isLinkUnlocked)
					continue;
				
				bool haveResources = Resource.CheckResourcesWithCraft (upglade.resource_0, upglade.resource_1, upglade.resource_2, upglade.resource_3);

				
				if (!haveResources)
					continue;
				
				result |= (1ul << i);
			}

			return result;
		}

		public void ResetUpgrade (int index)
		{
			// Clearing a bit on the selected car also resets the baseline, so the removal is not
			// taken as a change later.
			upgradeState &= ~(1ul << index);
			if (this == selected) {
				UpdateAvailableUpgrades ();
			}


		}

		public void InstallUpgrade (int index)
		{
			// Raises onParamsChanged with the upgrade's affect mask so listeners can refresh,
			// rebases availability for the selected car, then notifies Manager.
			upgradeState |= (1ul << index);

			UpgradeDesc upgrade = prefab.GetUpgradesList () [index];
			if (upgrade.affectMask != 0) {
				ParamsChanged (upgrade.affectMask);
			}
			if (this == selected) {
				UpdateAvailableUpgrades ();
			}

			Manager.Cars_UpgradeInstalled(selected, upgrade);
		}

		//*********************************
		//****  значения из апгрейдов  ****
		//*********************************

		public CarScores GetCarScores (int withUpgrade = 0)
		{
			// With a nonzero withUpgrade that is not installed, its bit is set while grip, engine
			// curve, mass, nitrous and timing are read from the prefab, and the saved mask is
			// restored before scoring. Index 0 cannot be previewed, because 0 means no preview.
			CarScores results;
			results = new CarScores ();



			bool restore = false;
			if (withUpgrade != 0) {
				restore = !GetUpgradeState (withUpgrade);
			}

			ulong state = upgradeState;

			if (restore) {
				upgradeState |= (1ul << withUpgrade);
			}

			float grip = wheelsGrip;
			// Grip is scaled by 1.2 for full drive and 0.8 for front drive. Grip 1.0 with full
			// drive gives 1.2, and the control score g = round(1.2*1000-500) = 700.
			switch (driveType) {

			case DriveType.full:
				grip *= 1.2f;
				break;

			case DriveType.front:
				grip *= 0.8f;
				break;
			}


			AnimationCurve engineCurve = GetEngineCurve ();
			float maxGearRatio = prefab.engineMaxRatios;
			
			int g = (int)(grip * 1000 - 500 + 0.5f);
			float mass = bodyMass;
			
			DriveNitrous nitrous = driveNitrous;
			TransmissionTiming ttime = transmissionTiming;


			if (restore) {
				upgradeState = state;
			}

			float totalR = 1.0f; 
			float maxTorque = 0; 
			float maxEngineTourque = 0;
			
			double sumTorque = 0;
			
			// Nitrous torque is halved before use. The 200 samples cover the curve from 0 to 1
			// while the gear factor rises linearly to maxGearRatio. maxTorque keeps the peak of
			// (engine+nitrous)*gear, and sumTorque adds only the raw engine torque.
			nitrous.torque *= 0.5f;
			for (int i = 0; i < 200; i++) {
				float gr = i / 200f * totalR * maxGearRatio;
				float gtr =  engineCurve.Evaluate (i / 200f);
				
				float tr = (gtr + nitrous.torque) * gr;
				sumTorque += gtr;
				
				if (tr > maxTorque)
					maxTorque = tr;
				if (gtr > maxEngineTourque)
					maxEngineTourque = gtr;
				
			}
			if (nitrous.enabled) {
				// Enabled nitrous adds its halved torque times its duration times the 200 samples
				// to the sum.
				sumTorque += nitrous.torque * nitrous.time * 200;
			}
			
			//сила
			results.power = (int)(0.0019f*maxTorque + 0.5f);
			
			//макс скорость
			float velocity = Mathf.Pow(1.7f*maxTorque/0.384f,0.33f);
			// Top speed grows with the cube root of peak torque and is scaled by 3.6 into the
			// integer score.
			results.speed = (int)(velocity*3.6f);
			
			//ускорение
			results.acceleration = (int)(sumTorque / 200 * (1000 / mass));
			
			
			//контроль
			results.grip = g;

			//время переключения
			results.transmissionTime = (int)((ttime.min + ttime.max) * 500);
			
			
			//целое число рейтинга
			float rating = 0.0019f*maxTorque + 0.5f;
			rating *= 1200f / mass;


			rating *= Mathf.Pow(grip, 0.5f);
			rating *= Mathf.Pow (0.45f / ((ttime.min + ttime.max) * 0.5f), 0.3f);

			// The rating is power times 1200/mass times sqrt(grip) times (0.45/average shift
			// time)^0.3. Peak torque 50000 gives 95.5; with mass 1200, grip 1 and average shift
			// time 0.45, every factor is 1 and the rating is 95.
			results.rating = (int)(rating);

			return results;
		}

		//Получение компонентов апгрейда
		public AnimationCurve GetEngineCurve ()
		{
			engineTorqueCurve = prefab.GetEngineCurve (engineTorqueCurve, this);
			return engineTorqueCurve;
		}

		/// <summary>
		/// These getters ask the prefab again on every read and pass this car, which is why
		/// GetCarScores can flip upgradeState around the reads. A getter called in a loop repeats
		/// the work each time.
		/// </summary>
		public Vector2 animtionTorques {
			get {
				return prefab.GerAnimationTorque (this);
			}
		}

		public TransmissionParams transmissionParams {
			get {
				return prefab.GetTransmissionParams (this);
			}
		}

		public TransmissionTiming transmissionTiming {
			get {
				return prefab.GetTransmissionTiming (this);
			}
		}

		public DriveRatios driveRatios {
			get { return prefab.GetDriveRatios (this);}
		}

		public DriveNitrous driveNitrous {
			get { return prefab.GetDriveNitrous (this);}
		}

		public DriveType driveType {
			get { return prefab.GetDriveType (this);}
		}

		public float bodyMass {
			get { return prefab.GetBodyMass (this);}
		}

		/// <summary>
		/// The prefab's Vector2 holds z in x and height in y; this maps it into car space with zero
		/// x.
		/// </summary>
		public Vector3 bodyMassCenter {
			get { Vector2 buff = prefab.GetBodyMassCenter (this); return new Vector3(0, buff.y, buff.x); }
		}

		/// <summary>
		/// Cockpit camera and hands params come straight from the prefab and do not depend on this
		/// car.
		/// </summary>
		public CockpitCameraParams cockpitCameraPosition
		{
			get {
				return prefab.cockpitCameraPosition;
			}
		}

		public CockpitHandsParams cockpitHandsParams
		{
			get {
				return prefab.cockpitHandsParams;
			}
		}

		public BlowoffParams blowoffParams
		{
			get {  return prefab.GetBlowoffParams(this); }
		}

		public float wheelsGrip {
			get {  return prefab.GetWheelsGrip(this); }
		}

		public HeatingParams wheelHeatingParams
		{
			get { return prefab.GetWheelsHeating (this); }
		}

		public event Action<ParamsChangedMask> onParamsChanged;

		public void ParamsChanged(ParamsChangedMask mask) {
			if(onParamsChanged != null) onParamsChanged(mask);
		}

		/// <summary>
		/// For configurable suspension the stored back length is clamped into [fixedHeightMin,
		/// fixedHeightMax] and written back into the current settings, so the clamp persists: a
		/// stored 0.35 with a range of 0.1 to 0.3 becomes 0.3. Stiffness, stroke and damping take
		/// the midpoint of their ranges.
		/// </summary>
		public SuspensionParams backSuspension {
			get {
				SuspensionParams value = prefab.GetBackSuspension(this);

				if (value.configurable) {
					SettingsSuspension a = _LAGACY_currentSettings.suspension;

					if (a.lengthBack < value.fixedHeightMin) {
						a.lengthBack = value.fixedHeightMin;
						_LAGACY_currentSettings.suspension = a;
					}
					
					if (a.lengthBack > value.fixedHeightMax) {
						a.lengthBack = value.fixedHeightMax;
						_LAGACY_currentSettings.suspension = a;
					}

					value.fixedHeight = a.lengthBack;
					value.stiffness = (value.stiffnessMin + value.stiffnessMax) * 0.5f;
					value.stroke = (value.strokeMin + value.strokeMax) * 0.5f;
					value.damping = (value.dampingMin + value.dampingMax) * 0.5f;
				}

				return value;
			}
		}

		/// <summary>
		/// Same clamping and midpoint rule as backSuspension, applied to the front length.
		/// </summary>
		public SuspensionParams forwardSuspension {
			get {
				SuspensionParams value = prefab.GetForwardSuspension(this);
				
				if (value.configurable) {
					SettingsSuspension a = _LAGACY_currentSettings.suspension;
					
					if (a.lengthFrwd < value.fixedHeightMin) {
						a.lengthFrwd = value.fixedHeightMin;
						_LAGACY_currentSettings.suspension = a;
					}
					
					if (a.lengthFrwd > value.fixedHeightMax) {
						a.lengthFrwd = value.fixedHeightMax;
						_LAGACY_currentSettings.suspension = a;
					}
					
					value.fixedHeight = a.lengthFrwd;
					value.stiffness = (value.stiffnessMin + value.stiffnessMax) * 0.5f;
					value.stroke = (value.strokeMin + value.strokeMax) * 0.5f;
					value.damping = (value.dampingMin + value.dampingMax) * 0.5f;
				}
				
				return value;
			}
		}

		public event Action<CarSettings, SettingsChangedMask>
			onSettingsSwitched;

		public void StartConfiguration() {

		}

		public void RestoreConfiguration() {

		}

		public bool _LAGACY_settigsEditing {
			get {
				return _LAGACY__settingsEditPeocess;
			}
		}

		/// <summary>
		/// During an edit, returns the working copy; otherwise returns the stored variant at the
		/// current index.
		/// </summary>
		public CarSettings _LAGACY_currentSettings {
			get {
				return _LAGACY__settingsEditPeocess
					? _LAGACY_tempSettings
					: _LAGACY_settingsVariatns[_LAGACY_currentSettingsIndex];
			}
		}

		/// <summary>
		/// Picking the current index does nothing. During an edit, the working copy is re-cloned
		/// from the new variant, so pending changes are dropped. Listeners get the new settings
		/// with the full mask.
		/// </summary>
		public void _LAGACY_SwichSettings (int variant)
		{
			if (_LAGACY_currentSettingsIndex == variant)
				return;

			_LAGACY_currentSettingsIndex = variant;

			if (_LAGACY__settingsEditPeocess) {
				_LAGACY_tempSettings = _LAGACY_settingsVariatns [_LAGACY_currentSettingsIndex].Clone ();
			}

			if (_LAGACY_onSettingsSwitched != null) {
				_LAGACY_onSettingsSwitched (_LAGACY_currentSettings, SettingsChangedMask.everythings);
			}
		}

		public event Action<CarSettings, SettingsChangedMask> _LAGACY_onSettingsSwitched;

		/// <summary>
		/// Works on a clone, so the stored variant changes only on apply; a second start during an
		/// edit is ignored.
		/// </summary>
		public void _LAGACY_SettingsEditStart ()
		{
			if (_LAGACY__settingsEditPeocess)
				return;

			_LAGACY__settingsEditPeocess = true;
			_LAGACY_tempSettings = _LAGACY_settingsVariatns [_LAGACY_currentSettingsIndex].Clone ();
		}

		/// <summary>
		/// Drops the working copy and sends the stored variant back to listeners so previews
		/// revert.
		/// </summary>
		public void _LAGACY_SettingsEditCansel ()
		{
			_LAGACY__settingsEditPeocess = false;
			_LAGACY_tempSettings = null;

			if (_LAGACY_onSettingsSwitched != null) {
				_LAGACY_onSettingsSwitched (_LAGACY_currentSettings, SettingsChangedMask.everythings);
			}
		}

		/// <summary>
		/// Outside an edit nothing is sent; during one, listeners get the working copy and the mask
		/// of changed parts.
		/// </summary>
		public void _LAGACY_SettingsEditPrewiew (SettingsChangedMask mask)
		{
			if (!_LAGACY__settingsEditPeocess)
				return;

			if (_LAGACY_onSettingsSwitched != null) {
				_LAGACY_onSettingsSwitched (_LAGACY_tempSettings, mask);
			}
		}

		/// <summary>
		/// Puts the working copy in place of the stored variant, closes the edit and saves
		/// progress.
		/// </summary>
		public void _LAGACY_SettingsEditApplay ()
		{
			_LAGACY_settingsVariatns [_LAGACY_currentSettingsIndex] = _LAGACY_tempSettings;
			_LAGACY_tempSettings = null;
			_LAGACY__settingsEditPeocess = false;

			GameProgress.Save ();
		}

		//** Загрузка и инициализация модели, методы контроля состояния

		public void Show()
		{
			massCenter.SetActive(true);
			vidible = true;
		}

		public void Hide()
		{
			massCenter.SetActive(false);
			vidible = false;
		}

		//Загрузка модели
		public event Action<Car> onModelFullLoad;

		/// <summary>
		/// Sets up styling data before any model exists. Each styling slot gets a mask bit
		/// 1&lt;&lt;i (bits 0 to 7) and each wheel visual gets bits 10 to 13. Paints come from
		/// samples through Clone, and the wheel paints also go through PrepareToWheels; glass uses
		/// sample 1000.
		/// </summary>
		void InitStyling(CarStyling styling)
		{
			stylingSlots = new StylingSlot[8];
			suspension = new SuspensionVisual[4];

			Texture aero = null;
			_paint_aerography = styling.aerographyID;
			// -1 means no aerography, so the body paint gets a null texture.
			if (styling.aerographyID != -1) {
				aero = Resources.Load<Texture> ("aero/" + styling.aerographyID);
			}

			_paint_Body = Paint.GetSample (styling.paintBody).Clone();
			
			_paint_Wheels = Paint.GetSample (styling.paintWheels).Clone().PrepareToWheels();
			_paint_Wheels_2 = Paint.GetSample (styling.paintWheels2).Clone().PrepareToWheels();
			_paint_Glass = Paint.GetSample (1000).Clone ();
			
			_wheel_model = styling.wheelModel;
			_wheel_model2 = styling.wheelModel2;
			_wheel_model_tmp = -1;
			_wheel_model2_tmp = -1;

			_paint_Body.SetAerography(aero);

			modelBody = new BodyObject(this, _paint_Body);
			modelBody.glass = _paint_Glass;

			for (int i = 0; i < 8; i++) {
				StylingSlot slot = new StylingSlot(this, (StylingSlots)i, _paint_Body, 1 << i);
				slot.part.glass = _paint_Glass;
				slot.variant = styling.currentStyling [i];

				stylingSlots[i] = slot;
			}

			WheelParams backWheel = prefab.backWheel;
			WheelParams frontWheel = prefab.forwardWheel;
			
			suspension[0] = new SuspensionVisual(this, _wheel_model, false, backWheel, _paint_Wheels, 1 << 10);
			suspension[1] = new SuspensionVisual(this, _wheel_model, true, backWheel, _paint_Wheels, 1 << 11);
			
			suspension[2] = new SuspensionVisual(this, _wheel_model2, false, frontWheel, _paint_Wheels_2, 1 << 12);
			suspension[3] = new SuspensionVisual(this, _wheel_model2, true, frontWheel, _paint_Wheels_2, 1 << 13);
		}



		/// <summary>
		/// ORs a subpart's bit into the loading state; once the model is fully loaded, further
		/// masks are ignored.
		/// </summary>
		public void SubpartLoaded(int mask)
		{
			if (modelFullLoaded)
				return;
			subpartLoadingState |= mask;
		}

		public void InitModel(bool needCombineMesh = false, bool needLoadCockpit = false, LoadingType modelLoadingType = LoadingType.oneMoment)
		{
			// InitModel runs at most once per car and not after Remove, so later calls with other
			// options have no effect.
			if(modelInited == true) return;
			if(_removed) return;
			
			modelInited = true;
			
			this.needLoadCockpit = needLoadCockpit;
			this.needCombineMesh = needCombineMesh;

			// Paints are prepared before the bundle request, so the parts loaded later find them
			// ready.
			this._paint_Body.Prepare();
			this._paint_Wheels.Prepare();
			this._paint_Wheels_2.Prepare();
			this._paint_Glass.Prepare();
			
			this.modelLoadingType = modelLoadingType;

			LoadSharedAsset();
		}

		public BundleDescription modelBundle { get { return _bundle; } }

		private void LoadSharedAsset()
		{
			if(removed) return;

			string assetPath = prefab.assetPath;

			// The bundle comes from "cars/" plus the prefab asset path and is keyed by that path,
			// which Remove uses to unload it. The last argument asks for sequential loading.
			BundleManager.LoadBundle("cars/"+assetPath, assetPath, ModelBundleReady, modelLoadingType == LoadingType.seqeuntal);
		}

		private void ModelBundleReady(BundleDescription bundle)
		{
			// If the car was removed while loading, the bundle is released and nothing is built.
			if(_removed) {
				BundleManager.UnloadBundle(bundle);
				return;
			}

			this._bundle = bundle;
			
			modelBody.LoadAsset("body");

			//LEGACY SHADOW DESTROY
			Transform candetct = modelBody.gameObject.transform.Find("shadow");
			if(candetct != null) {
				Projector pro = candetct.GetComponent<Projector>();
				if(pro != null) {
					UnityEngine.GameObject.Destroy(candetct.gameObject);
					DevTools.Report("legacy shadow detected on car #"+prefab.model, "", ReportLevel.warning);
				} else {
					MeshRenderer mr = candetct.GetComponent<MeshRenderer>();
					if(mr != null) {
						if(carShadowMaterial == null) {
							carShadowMaterial = Resources.Load<Material>("materials/car_shadow");
						}
						mr.sharedMaterial = carShadowMaterial;
					}
				}
			}
			
			switch (modelLoadingType) {
			case LoadingType.oneMoment:
				InitStylingModels();
				break;
			case LoadingType.seqeuntal:
				// In sequential mode, building is deferred until just before the next update.
				LanteTra.Application.ExecuteBeforeUpdate(InitStylingModels);
				break;
			}
		}



		private void InitStylingModels()
		{
			if(_removed) return;

			switch (modelLoadingType) {
			case LoadingType.oneMoment:

				for (int i = 0; i < stylingSlots.Length; i++) {
					StylingSlot slot = stylingSlots [i];
					slot.LoadModel();
				}

				for (int i = 0; i < suspension.Length; i++) {
					suspension[i].LoadModel();
				}
				
				ModelAsembled();
				break;
			case LoadingType.seqeuntal:

				// Each part load is its own step, and ModelAsembled is added last so it runs after
				// every part.
				ActionSequence sequence = new ActionSequence (30, true);
				for (int i = 0; i < stylingSlots.Length; i++) {
					StylingSlot slot = stylingSlots [i];
					sequence.Add (0.01f, slot.LoadModel);
				}
					
				for (int i = 0; i < suspension.Length; i++) {
					SuspensionVisual susp = suspension [i];
					sequence.Add (0.01f, susp.LoadModel);
				}
					
				sequence.Add (0.01f, ModelAsembled);
				break;

			}
		}

		private void ModelAsembled()
		{
			//----- Сборка модели -------
			if(needCombineMesh)
			{
				// Baking happens before the cockpit is built; BakePartsMesh reads needLoadCockpit
				// to leave slot 2 out.
				BakePartsMesh();
			}


			if(needLoadCockpit)
			{
				modelCockpit = new BodyObject(this, _paint_Body);
				modelCockpit.LoadAsset("cockpit");

				cockpitHands = new CockpitHands();
				cockpitHands.InitModels().SetCar(this);

				cockpitController = CockpitController.CreateCockpit(this);
				cockpitController.SetCar(modelCockpit, physic);

				// Reapplies whichever view was last requested, since a switch made during loading
				// had no cockpit to show.
				if (switchedToCoocpit) {
					SwitchToCockpit();
				} else {
					SwitchToBody ();
				}
			}

			// The flag is set before the event fires, then the event is cleared, so each handler
			// added while loading runs once.
			modelFullLoaded = true;

			if(onModelFullLoad != null) 
				onModelFullLoad(this);

			onModelFullLoad = null;
		}

		public void ShowPilot()
		{
			// The first call creates the pilot from Resources under the parts holder at the
			// prefab's pilot position; later calls only reactivate it.
			if(pilotGO == null)
			{
				Transform pilotTransform;
				pilotGO = UnityEngine.Object.Instantiate(Resources.Load("models/pilot")) as GameObject;
				pilotTransform = pilotGO.transform;
				pilotTransform.parent = partsHolderTransform;
				
				PilotParams pilotParams = prefab.pilotParams;
				pilotTransform.localPosition = pilotParams.position;
			}
			else
			{
				pilotGO.SetActive(true);
			}
		}

		public void HidePilot()
		{
			if(pilotGO != null)
				pilotGO.SetActive(false);
		}

		//Переключение режимов отображения
		public void SwitchToCockpit()
		{
			Debug.Log ("Switch to cocpit");
			// Slot 2 stays visible in both views; it is the same slot BakePartsMesh leaves out
			// when a cockpit is loaded.
			switchedToCoocpit = true;
			
			// The baked body repeats the body and slot meshes, so it is hidden along with them.
			if(backedBody != null) backedBody.SetActive(false);
			
			modelBody.Hide();

			for (int i = 0; i < stylingSlots.Length; i++) {
				if(i == 2)
					continue;
				stylingSlots[i].part.Hide();
			}

			for (int i = 0; i < suspension.Length; i++) {
				suspension[i].Hide();
			}

			if(modelCockpit != null) modelCockpit.Show();
			if(cockpitHands != null) cockpitHands.Show();
			if(effectSystem!=null) effectSystem.SwitchToCockpit();
			HidePilot();
		}

		public void SwitchToBody()
		{
			switchedToCoocpit = false;

			if(backedBody != null) backedBody.SetActive(true);
			
			modelBody.Show();

			for (int i = 0; i < stylingSlots.Length; i++) {
				if(i == 2)
					continue;
				stylingSlots[i].part.Show();
			}

			for (int i = 0; i < suspension.Length; i++) {
				suspension[i].Show();
			}
			
			if(modelCockpit != null) modelCockpit.Hide();
			if(cockpitHands != null) cockpitHands.Hide();
			if(effectSystem!=null) effectSystem.SwitchToCarBody();

			ShowPilot();
		}

		//Методы для встроения детали в Общий холдер

		//Оптимизируем
		public void BakePartsMesh()
		{
			// Gathers the body and styling parts, minus slot 2 when a cockpit is loaded, into one
			// collection baked under "backedBody" on layer 14. That layer is also the one
			// RenderThumb moves for its shot. Each renderer made by Bake blends light probes at
			// lightProbeAnchor.
			backedCollection = new CarBackeMeshCollection();

			modelBody.AddToBackeCollection(backedCollection);
			for (int i = 0; i < stylingSlots.Length; i++) {
				if(needLoadCockpit && i == 2)
					continue;
				stylingSlots[i].part.AddToBackeCollection(backedCollection);
			}

			backedBody = new GameObject ("backedBody");
			backedBody.layer = 14;
			
			Transform backedBodyTransform = backedBody.transform;
			backedBodyTransform.parent = partsHolderTransform;
			backedBodyTransform.localPosition = Vector3.zero;
			backedBodyTransform.localRotation = Quaternion.identity;
			
			backedCollection.Bake(backedBodyTransform, (GameObject go) => {
				MeshRenderer renderer = go.GetComponent<MeshRenderer>();
				renderer.lightProbeUsage = UnityEngine.Rendering.LightProbeUsage.BlendProbes;
				renderer.probeAnchor = lightProbeAnchor;
			});
		}

		/// <summary>
		/// Parents a part to the parts holder at zero local position and rotation, so it shares the
		/// mass-center offset.
		/// </summary>
		public void AppendPart(GameObject part)
		{
			Transform partTransform = part.transform;

			partTransform.parent = partsHolderTransform;
			partTransform.localPosition = Vector3.zero;
			partTransform.localRotation = Quaternion.identity;
		}
		
		/// <summary>
		/// Pairs each visual with the physics suspension of the same index. The wheel holder sits
		/// below the base point by minimal height plus current stroke: a base y of 0.3, minimal 0.2
		/// and stroke 0.05 put it at y 0.05. Steering rotation, spin and penetration are copied as
		/// well.
		/// </summary>
		public void SincSuspensionModel(Suspension[] suspenson)
		{
			if(suspension == null)
				return;
			
			for (int i = 0; i < suspension.Length; i++) {
				SuspensionVisual sVisual = suspension[i];
				Suspension sPhysic =  suspenson[i];
				
				sVisual.holderTransform.localPosition = sPhysic.basePoint + Vector3.down * (sPhysic.suspMiminalHeihgt + sPhysic.suspCurrentStroke);
				sVisual.holderTransform.localRotation = sPhysic.steerRotation;
				
				sVisual.SetPhysData(sPhysic.angle, sPhysic.angularVelocity, sPhysic.whlPenetration);

			}
		}

		//--------Стайлинг-------------

		//Цвет
		public Paint paint_Body
		{
			// The new paint takes over from the old one through Replace, the old one is released
			// and removed, and every styling slot's part is given the new paint.
			get { return _paint_Body;}
			set {
				value.Replace (_paint_Body);

				_paint_Body.ReleaseResource ();
				_paint_Body.Remove();
				_paint_Body = value;
				value.Prepare ();

				for (int i = 0; i < stylingSlots.Length; i++) {
					stylingSlots[i].part.paint = value;
				}
			}
		}

		/// <summary>
		/// The new preview replaces the previous preview if one exists, otherwise the committed
		/// paint. The committed paint is left alone so RolebackPaintBody can prepare it again.
		/// </summary>
		public Paint paint_Body_Temporary
		{
			get { return _paint_Body_Temp;}
			set {
				value.Replace (_paint_Body_Temp ?? _paint_Body);
				value.Prepare ();

				if (_paint_Body_Temp != null) {
					_paint_Body_Temp.ReleaseResource ();
					_paint_Body_Temp.Remove();
				}
				_paint_Body_Temp = value;
				
			}
		}

		public void RolebackPaintBody()
		{
			// Without a preview this does nothing; otherwise the preview is disposed and the
			// committed paint is prepared again.
			if (_paint_Body_Temp == null)
				return;
			
			_paint_Body_Temp.ReleaseResource ();
			_paint_Body_Temp.Remove();
			_paint_Body_Temp = null;
			_paint_Body.Prepare ();
		}

		/// <summary>
		/// Without a preview this does nothing. Otherwise the preview becomes the committed paint,
		/// the old paint is disposed, all slots get the new one and Manager is notified.
		/// </summary>
		public void ApplayPaintBody()
		{
			if (_paint_Body_Temp != null) {
				Paint tempPaint = this._paint_Body;
				this._paint_Body = this._paint_Body_Temp;
				this._paint_Body_Temp = null;
				tempPaint.ReleaseResource ();
				tempPaint.Remove();
				
				for (int i = 0; i < stylingSlots.Length; i++) {
					stylingSlots[i].part.paint = _paint_Body;
				}

				Manager.Cars_PaintChanged(this, _paint_Body);
			}

		}

		public Paint paint_Wheel
		{
			get { return _paint_Wheels;}
			set {	
				value.Replace (_paint_Wheels);

				_paint_Wheels.ReleaseResource ();
				_paint_Wheels.Remove();
				_paint_Wheels = value;
				value.Prepare ();
			}
		}
		
		/// <summary>
		/// Also writes the back wheel's wheelData into db_wheelData of the preview material.
		/// </summary>
		public Paint paint_Wheel_Temporary
		{
			get { return _paint_Wheels_Temp;}
			set {
				value.Replace (_paint_Wheels_Temp ?? _paint_Wheels);
				value.Prepare ();
				
				Debug.Log("Меняем цвета колёс");
				value.material.SetVector ("db_wheelData", suspension[0].wheelData);
				
				if (_paint_Wheels_Temp != null) {
					_paint_Wheels_Temp.ReleaseResource ();
					_paint_Wheels_Temp.Remove();
				}
				_paint_Wheels_Temp = value;
			}
		}

		public void RolebackPaintWheel()
		{
			if (_paint_Wheels_Temp == null)
				return;
			
			_paint_Wheels_Temp.ReleaseResource ();
			_paint_Wheels_Temp.Remove();
			_paint_Wheels_Temp = null;

			_paint_Wheels.Prepare ();
			// The committed wheel paint gets db_wheelData again after Prepare.
			_paint_Wheels.material.SetVector ("db_wheelData", suspension[0].wheelData);
		}
		
		public void ApplayPaintWheel()
		{
			if (_paint_Wheels_Temp != null) {
				Paint tempPaint = this._paint_Wheels;
				this._paint_Wheels = this._paint_Wheels_Temp;
				this._paint_Wheels_Temp = null;
				tempPaint.ReleaseResource ();
				tempPaint.Remove();
				
				// Only the back wheels, entries 0 and 1, take the first wheel paint.
				suspension[0].ChangePaint(_paint_Wheels);
				suspension[1].ChangePaint(_paint_Wheels);
			}
			
		}

		public Paint paint_Wheel2
		{
			get { return _paint_Wheels_2;}
			set {
				value.Replace (_paint_Wheels_2);

				_paint_Wheels_2.ReleaseResource ();
				_paint_Wheels_2.Remove();
				_paint_Wheels_2 = value;
				value.Prepare ();
			}
		}
		
		public Paint paint_Wheel2_Temporary
		{
			get { return _paint_Wheels2_Temp;}
			set {
				value.Replace (_paint_Wheels2_Temp ?? _paint_Wheels_2);
				value.Prepare ();
				
				Debug.Log("Меняем цвета колёс");
				// Front wheel previews take their wheel data from entry 2.
				value.material.SetVector ("db_wheelData", suspension[2].wheelData);
				
				if (_paint_Wheels2_Temp != null) {
					_paint_Wheels2_Temp.ReleaseResource ();
					_paint_Wheels2_Temp.Remove();
				}
				_paint_Wheels2_Temp = value;
			}
		}
		
		public void RolebackPaintWheel2()
		{
			if (_paint_Wheels2_Temp == null)
				return;
			
			_paint_Wheels2_Temp.ReleaseResource ();
			_paint_Wheels2_Temp.Remove();
			_paint_Wheels2_Temp = null;
			
			_paint_Wheels_2.Prepare ();
			_paint_Wheels_2.material.SetVector ("db_wheelData", suspension[2].wheelData);
		}
		
		public void ApplayPaintWheel2()
		{
			if (_paint_Wheels2_Temp != null) {
				Paint tempPaint = this._paint_Wheels_2;
				this._paint_Wheels_2 = this._paint_Wheels2_Temp;
				this._paint_Wheels2_Temp = null;
				tempPaint.ReleaseResource ();
				tempPaint.Remove();
				
				// Only the front wheels, entries 2 and 3, take the second wheel paint.
				suspension[2].ChangePaint(_paint_Wheels_2);
				suspension[3].ChangePaint(_paint_Wheels_2);
			}
		}

		/// <summary>
		/// Turning this on creates a two-slot array for the objects ReloadDisk returns; turning it
		/// off drops the references without destroying them.
		/// </summary>
		public void KeepChangedDisk(bool value)
		{
			if (value && !keepChangedDisk) {
				keepChangedDisk = true;
				changedDisk = new UnityEngine.GameObject[2];
			} else if (!value && keepChangedDisk) {
				changedDisk = null;
				keepChangedDisk = false;
			}
		}

		// Диски

		public int wheel_model
		{
			// Returns the previewed model while a preview is open, otherwise the committed one.
			get { return _wheel_model_tmp != -1 ?_wheel_model_tmp : _wheel_model; }
		}
		
		public int wheel_model_tmp
		{
			get { return _wheel_model_tmp;}
			// Choosing the committed model again goes through RolebackWheel, which restores it and
			// clears the preview. Otherwise both back disks are reloaded, and each returned object
			// is either kept in changedDisk or destroyed.
			set {
				_wheel_model_tmp = value;
				if (_wheel_model_tmp == _wheel_model) {
					RolebackWheel();
					return;
				}

				if (keepChangedDisk) {
					changedDisk[0] = suspension[0].ReloadDisk (value);
					changedDisk[1] =suspension[1].ReloadDisk (value);
				} else {
					UnityEngine.Object.Destroy (suspension[0].ReloadDisk (value));
					UnityEngine.Object.Destroy (suspension[1].ReloadDisk (value));
				}
			}
		}

		public void RolebackWheel()
		{
			if (_wheel_model_tmp == -1)
				return;
			
			_wheel_model_tmp = -1;
			
			if (keepChangedDisk) {
				changedDisk[0] = suspension[0].ReloadDisk (_wheel_model);
				changedDisk[1] =suspension[1].ReloadDisk (_wheel_model);
			} else {
				// Destroy takes effect only later in the frame, so the returned disk is
				// deactivated first to hide it right away.
				GameObject go = suspension[0].ReloadDisk (_wheel_model);
				go.SetActive (false);
				UnityEngine.Object.Destroy (go);
				

				go = suspension[1].ReloadDisk (_wheel_model);
				go.SetActive (false);
				UnityEngine.Object.Destroy (go);
			}
		}

		/// <summary>
		/// Commits the previewed back wheel and tells Manager with axle index 0; ApplayWheel2 uses
		/// index 1.
		/// </summary>
		public void ApplayWheel()
		{
			if (_wheel_model_tmp == -1)
				return;
			
			_wheel_model = _wheel_model_tmp;
			_wheel_model_tmp = -1;

			Manager.Cars_WheelChanged(this, _wheel_model, 0);
		}

		public int wheel2_model
		{
			get { return _wheel_model2_tmp != -1 ?_wheel_model2_tmp : _wheel_model2; }
		}
		
		/// <summary>
		/// Same preview rule as wheel_model_tmp, for the front disks in entries 2 and 3.
		/// </summary>
		public int wheel2_model_tmp
		{
			get { return _wheel_model2_tmp;}
			set {
				_wheel_model2_tmp = value;
				if (_wheel_model2_tmp == _wheel_model2) {
					RolebackWheel2();
					return;
				}

				if (keepChangedDisk) {
					changedDisk[0] = suspension[2].ReloadDisk (value);
					changedDisk[1] = suspension[3].ReloadDisk (value);
				} else {
					UnityEngine.Object.Destroy (suspension[2].ReloadDisk (value));
					UnityEngine.Object.Destroy (suspension[3].ReloadDisk (value));
				}
			}
		}

		public void ApplayWheel2()
		{
			if (_wheel_model2_tmp == -1)
				return;
			
			_wheel_model2 = _wheel_model2_tmp;
			_wheel_model2_tmp = -1;

			Manager.Cars_WheelChanged(this, _wheel_model2, 1);
		}
		
		public void RolebackWheel2()
		{
			if (_wheel_model2_tmp == -1)
				return;
			
			_wheel_model2_tmp = -1;
			
			if (keepChangedDisk) {
				changedDisk[0] = suspension[2].ReloadDisk (_wheel_model2);
				changedDisk[1] = suspension[3].ReloadDisk (_wheel_model2);
			} else {
				GameObject go = suspension[2].ReloadDisk (_wheel_model2);
				go.SetActive (false);
				UnityEngine.Object.Destroy (go);

				go = suspension[3].ReloadDisk (_wheel_model2);
				go.SetActive (false);
				UnityEngine.Object.Destroy (go);
			}
		}


		/// <summary>
		/// Sends the cubemap to the four paints and to the cockpit. Only with setToAllObjects does
		/// it also search the hierarchy for renderers tagged "cube".
		/// </summary>
		public void SetReflection (Texture cubemap, bool setToAllObjects = false)
		{
			_paint_Body.SetCubemap (cubemap);
			_paint_Glass.SetCubemap(cubemap);
			_paint_Wheels.SetCubemap(cubemap);
			_paint_Wheels_2.SetCubemap(cubemap);

			if(cockpitController != null) {
				cockpitController.SetReflection (cubemap);
			}


			if (!setToAllObjects)
				return;
			
			SetRefltectToChild(this.massCenterTransform);
		}

		/// <summary>
		/// Walks the hierarchy depth first and gives each "cube"-tagged renderer the body paint's
		/// cubemap through its shared material.
		/// </summary>
		private void SetRefltectToChild(Transform parent)
		{
			foreach (Transform child in parent) {

				GameObject go = child.gameObject;
				if (go.CompareTag ("cube")) {
					Renderer ren = go.GetComponent<Renderer>();
					if (ren != null) {
						Material mat = ren.sharedMaterial;
						if(mat == null) {
							Debug.LogWarning("Shared material is null on " + ren.gameObject.name);
							break;
						}

						ren.sharedMaterial.SetTexture ("_Cube", _paint_Body._cubemap);
					}
				}
				
				if (child.childCount != 0) {
					SetRefltectToChild (child);
				}
			}
		}

		public StylingSlot GetStylingSlot (StylingSlots slot)
		{
			// The enum value is used directly as the index into the eight slots.
			return stylingSlots [(int)slot];
		}

		public StylingSlots CheckUnsavedSlot ()
		{
			// Returns the first slot with unsaved changes, or _undefined when none have any.
			for (int i = 0; i < stylingSlots.Length; i++) {
				StylingSlot slot = stylingSlots [i];
				if (slot.changed) {
					return (StylingSlots)i;
				}
			}

			return StylingSlots._undefined;
		}

		public void RollbackStyling ()
		{
			for (int i = 0; i < stylingSlots.Length; i++) {
				StylingSlot slot = stylingSlots[i];
				if (slot.changed) {
					slot.Rollback();
				}
			}
		}

		/// <summary>
		/// Adds the tier of each slot's current variant; tiers of 1, 0 and 2 on three slots, with
		/// zero on the rest, give 3.
		/// </summary>
		public int GetStyleRatio()
		{
			int r = 0;
			for (int i = 0; i < stylingSlots.Length; i++) {
				StylingSlot slot = stylingSlots [i];
				StylingVariantDescription variant = prefab.GetStylingVariant(i, slot.currentVariant);
				r += variant.tier;
			}
			return r;
		}
	}
}
