/*
 * Models game screens: each Environment owns a GUI, a camera, a chain of routines, an optional
 * scene bundle and a stack of escape handlers, while static members track one current environment
 * and a stack of suspended ones. Replace, push and pop do not switch at once; they queue routines
 * that UpdateCicle runs before or after updating the current environment. A switch deactivates the
 * outgoing environment and notifies Manager, then activates the incoming one, notifies again and
 * updates it once. SetScene instantiates a bundle's scene and reads lighting, fog and ambient
 * values from its JSON config; these are written to Unity's global render settings whenever the
 * environment activates.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using LanteTra;
using LanteTra.UI;
using DB.Events;
using LanteTra.Develop;

namespace LanteTra {
	public class Environment {
		/// <summary>
		/// Unity's lightmap and render settings are global, so each environment keeps its own copy
		/// here and reapplies it on activation.
		/// </summary>
		protected struct SceneSettining {
			public UnityEngine.Color fogColor;
			public UnityEngine.LightmapsMode lmMode;
			public UnityEngine.LightmapData[] lmData;
			public UnityEngine.Color ambientColor;
			public UnityEngine.Material skyBox;
			public UnityEngine.LightProbes lightProbes;
		}
		private struct EnvironmentRoutine {
			public Action routine;
			public string name;
			public EnvironmentRoutine(Action routine, string name) {
				this.routine = routine; this.name = name;
			}
		}

		static Environment() {
			envStack = new Stack<Environment>(10);
			executeAfterUpdate = new Queue<EnvironmentRoutine>(20);
			executeBeforeUpdate = new Queue<EnvironmentRoutine>(20);
		}
		private static Environment _current = null;
		private static Stack<Environment> envStack = null;
		private static Queue<EnvironmentRoutine> executeAfterUpdate = null;
		private static Queue<EnvironmentRoutine> executeBeforeUpdate = null;
		
		public static Environment current { get { return _current; } }
		/// <summary>
		/// The switch runs in the before-update queue. The outgoing environment is removed, not
		/// stacked, and env must not be null because Activation is called on it.
		/// </summary>
		public static void ReplaceEnvironment(Environment env) {
			ExecuteBeforeUpdate(() => {
				if(_current != null) {
					_current.Deactivation();
					Manager.Environment_StateChanged(_current,Environment_State.deactivation);
					_current.Remove();
				}
				// Unused assets are released after the old environment is removed and before the
				// new one activates, so assets used only by the old one can be freed.
				UnityEngine.Resources.UnloadUnusedAssets();
				_current = env;
				_current.Activation();
				Manager.Environment_StateChanged(_current, Environment_State.activation);
				_current.Update();
			},"Replace Env ");
		}
		/// <summary>
		/// The switch runs in the after-update queue. The current environment is stacked and
		/// deactivated but kept alive so PopEnvironment can resume it. env.ToString() is evaluated
		/// when queuing, so a null env fails here rather than inside the routine.
		/// </summary>
		public static void PushEnvironment(Environment env) {
			ExecuteAfterUpdate(()=>{
				// trace holds the last step reached, so the report says which stage threw. A
				// failure leaves whatever state was set before that step.
				string trace = string.Empty;
				try {
					if(_current != null) {
						envStack.Push(_current);
						trace = "Deactivation past";
						_current.Deactivation();
						trace = "Past state changed";
						Manager.Environment_StateChanged(_current, Environment_State.deactivation);
					}
					UnityEngine.Resources.UnloadUnusedAssets();
					_current = env;				
						trace = "Activation Current";
					_current.Activation();
							trace = "Current state changed";
					Manager.Environment_StateChanged(_current, Environment_State.activation);
							trace = "Current update";
					_current.Update();
				}catch (Exception e) {
					DevTools.Report("Unhandled Push environment exception", "Trace: " + trace + "\n" + e.Message + "\nStack:" + e.StackTrace,ReportLevel.error);
				}
				
			},"Push Env " + env.ToString());
		}
		/// <summary>
		/// Needs a current environment, which is deactivated and removed for good. If stack entries
		/// remain, Manager.Environment_Transition decides the next one: if it does not cancel, the
		/// top is resumed. If it cancels, the top is removed when removeTarget is set, then
		/// transition.replaced is used, or else the next stacked entry. With nothing left, a
		/// critical report is made and current stays null.
		/// </summary>
		public static void PopEnvironment() {
			ExecuteAfterUpdate(() => {
				_current.Deactivation();
				Manager.Environment_StateChanged(_current, Environment_State.deactivation);
				_current.Remove();
                Environment removed = _current;
				_current = null;
				UnityEngine.Resources.UnloadUnusedAssets();
				// With an empty stack nothing is activated and current stays null.
				if(envStack.Count > 0) {
					var prev = envStack.Peek();
					var transition = Manager.Environment_Transition(removed, prev);
					if (!transition.canceled) {
							_current = envStack.Pop();
							_current.Activation();
						Manager.Environment_StateChanged(_current,  Environment_State.activation);
							_current.Update();
					}else {
					if(transition.removeTarget) {
							// Removing the stacked environment here discards the one that would
							// otherwise have resumed. It is removed without being reactivated.
							var exRemoved = envStack.Pop();
							exRemoved.Remove();
					}
					_current = transition.replaced;
					if(_current == null) {
						if(envStack.Count > 0) {
							_current = envStack.Pop();
						} else {
							DevTools.Report("Replace environment error", "Stack is empty",ReportLevel.critical);
							return;
						}
					}
						_current.Activation();
					Manager.Environment_StateChanged(_current, Environment_State.activation);
						_current.Update();
				  }
				} 

			}, "popEnv");
		}

        public static void ExecuteAfterUpdate(Action routine, string name) {
			EnvironmentRoutine m = new EnvironmentRoutine(routine, name);
			executeAfterUpdate.Enqueue(m);
		}
		public static void ExecuteBeforeUpdate(Action routine, string name) {
			EnvironmentRoutine m = new EnvironmentRoutine(routine, name);
			executeBeforeUpdate.Enqueue(m);
		}

		/// <summary>
		/// Call once per frame. The count is read before each loop, so routines queued while a
		/// queue is processed wait for the next call; for example, an Escape raised during the
		/// current environment's Update runs at the start of the next cycle. Each routine's
		/// exception is caught and logged with its name, and the rest still run.
		/// </summary>
		public static void UpdateCicle() {
			var count = executeBeforeUpdate.Count;
			while(count > 0) {
				// A placeholder gives the catch block a name to log even if Dequeue itself throws.
				EnvironmentRoutine r = new EnvironmentRoutine(null, "?? Undef Routine ??");
				try {
					count--;
					r = executeBeforeUpdate.Dequeue();
					r.routine();
				} catch (Exception e) {
					UnityEngine.Debug.Log("Before update routine e:" + _current + "->" + r.name + " exception: " + e.Message);
				}
			}
			if (_current != null) {
				_current.Update();
			}

			count = executeAfterUpdate.Count;
			while (count > 0) {
				EnvironmentRoutine r = new EnvironmentRoutine(null, "?? Undef Routine ??");
				try {
					count--;
					r = executeAfterUpdate.Dequeue();
					r.routine();
				} catch (Exception e) {
					UnityEngine.Debug.Log("Afterupdate routine e:" + _current + "->" + r.name + " exception: " + e.Message);
				}
			}
		}

		/// <summary>
		/// Needs a current environment, since it is deactivated without a null check. Stacked
		/// environments are removed without deactivation, and only the after-update queue is
		/// cleared.
		/// </summary>
		public static void RemoveManager() {
			UnityEngine.Debug.Log("RemoveAllEnvirinments");
			_current.Deactivation();
			_current.Remove();
			_current = null;
			while(envStack.Count != 0) {
				Environment e = envStack.Pop();
				e.Remove();
			}
			executeAfterUpdate.Clear();
		}

		public UI.GUI gui;
		protected MainGameCamera camera3d;
		/// <summary>
		/// This node heads the routine chain and is never updated itself; Update walks the routines
		/// linked after it.
		/// </summary>
		private Routine routineRoot = new Routine(null, 0f);

		protected CameraController _cameraController = null;
		protected SceneSettining sceneSettining;
		/// <summary>
		/// Escape handlers stack up. Only the top one runs per Escape, and it is popped when it
		/// returns true.
		/// </summary>
		protected Stack<Func<bool>> escapeActions = new Stack<Func<bool>>();
		public MainGameCamera GetCamera() {
			return camera3d;
		}

		/// <summary>
		/// The setter creates the shared camera on first use, disables the previous controller, and
		/// attaches and enables the new one. Assigning null throws at value.camera.
		/// </summary>
		public CameraController cameraController {
			get { return _cameraController; }
			set {
				if (camera3d == null) { camera3d = new MainGameCamera(); }
				if (_cameraController != null) { _cameraController.SetActive(false); }
				_cameraController = value;
				value.camera = camera3d;
				value.SetActive(true);
			}
		}

		public event Action<Environment, Environment_State> eventProcessing;
		protected bool activated = false;
		protected bool _removed = false;
		private BundleDescription sceneBundle = null;
		private UnityEngine.GameObject _sceneGO = null;
		private bool escapeLocked = false;

		public virtual void Activation () {
			activated = true;
			if (gui != null) { gui.Activation(); }
			if (camera3d != null) { camera3d.Activate(); }
			// Settings are reapplied every time the environment activates, because another
			// environment may have changed the global render state in the meantime.
			ApplaySceneSettining();
			if(_sceneGO != null) {
				_sceneGO.SetActive(true);
			}
		}
		public virtual void Deactivation() {
			activated = false;
			if (gui != null) { gui.Deactivation(); }
			if (camera3d != null) { camera3d.Deactivate(); }
			if (_sceneGO != null) {
				_sceneGO.SetActive(false);
			}
		}
		public virtual void SceneReady() {
			Manager.Environment_StateChanged(this,Environment_State.sceneReady);
		}
		public bool removed { get { return _removed; } }
		/// <summary>
		/// Raises sceneRemove before destroying the scene object. Passing false keeps the bundle
		/// loaded and still referenced.
		/// </summary>
		public virtual void RemoveScene(bool unloadAsset = true) {
			if (eventProcessing != null) { eventProcessing(this,Environment_State.sceneRemove); }
			if(_sceneGO != null) {
				UnityEngine.MonoBehaviour.Destroy(_sceneGO);
				_sceneGO = null;
			}
			if (unloadAsset && sceneBundle != null) { BundleManager.UnloadBundle(sceneBundle); sceneBundle = null; }
		}
		/// <summary>
		/// The removed flag is set first, so SetScene ignores a scene arriving later and Update
		/// throws if it is still called.
		/// </summary>
		public virtual void Remove() {
			_removed = true;
			if (eventProcessing != null) { eventProcessing(this, Environment_State.remove); }
			if (gui != null) { gui.Remove(); }
			if (camera3d != null) { camera3d.Remove(); }
			RemoveScene(true);
		}
		public void PushEscapeAction(Func<bool> escape) {
			escapeActions.Push(escape);
		}
		public void PopEscapeAction() {
			escapeActions.Pop();
		}

		public void AddRoutine(Routine routine) {
			routineRoot.Append(routine);
		}
		public UnityEngine.GameObject sceneGO { get { return _sceneGO; } }
		/// <summary>
		/// Ignored once the environment is removed. The bundle must contain "mainAsset" and
		/// "config", or it is reported and nothing changes.
		/// </summary>
		public void SetScene(BundleDescription bundle) {
			if (_removed) { return;  }
			var assetBundle = bundle.GetBundle();
			if (!assetBundle.Contains("mainAsset")) {
				DevTools.Report("Scene asset is null. Environment: " + this, string.Empty, Develop.ReportLevel.error);
				return;
			}
			if(!assetBundle.Contains("config")) {
				DevTools.Report("Scene asset have not config. Environment: " + this, string.Empty, Develop.ReportLevel.error);
				return;
			}
			var scene = UnityEngine.MonoBehaviour.Instantiate(assetBundle.LoadAsset("mainAsset"), UnityEngine.Vector3.zero, UnityEngine.Quaternion.identity) as UnityEngine.GameObject;
			var lmd = scene.GetComponent<BackedLightmapData>();
			// When the scene carries baked lightmap data, it is applied and its light probes are
			// kept for later activations.
			if (lmd != null) { lmd.Applay(); sceneSettining.lightProbes = lmd.probes; } 
			_sceneGO = scene;
			sceneBundle = bundle;
			var config = assetBundle.LoadAsset<UnityEngine.TextAsset>("config");
			string data = config.text;
			// Expected config shape: a "render" object with integer "lmapMode" and "lmapCount",
			// and "fogColor" and "abmLight" as four space-separated numbers. A missing key or a
			// bad number throws out of SetScene after the scene object has already been created.
			var dict = DataProcess.Json.Parse(data) as Dictionary<string,object>;
			var renderConfig = dict["render"] as Dictionary<string, object>;
			sceneSettining.lmMode = (UnityEngine.LightmapsMode)int.Parse(renderConfig["lmapMode"].ToString());
			var lmapCount = int.Parse(renderConfig["lmapCount"].ToString());
			sceneSettining.lmData = new UnityEngine.LightmapData[lmapCount];
			for(int i = 0; i < lmapCount; i++) {
				var lmap = new UnityEngine.LightmapData();
				// With lmapCount 2, the entries lmap_0_far and lmap_1_far are loaded, plus
				// lmap_0_near and lmap_1_near when the mode is not Single. A missing entry is only
				// warned about, and the load result is stored anyway.
				var lname = "lmap_" + i + "_far";
				if (!assetBundle.Contains(lname)) { DevTools.Report("AssetBoundle not contain lightmap:" + lname, string.Empty, Develop.ReportLevel.warning); }
				lmap.lightmapLight = assetBundle.LoadAsset<UnityEngine.Texture2D>(lname);
				if(sceneSettining.lmMode != UnityEngine.LightmapsMode.Single) {
					lname = "lmap_" + i + "_near";
					if (!assetBundle.Contains(lname)) { DevTools.Report("AssetBoundle not contain lightmap:" + lname, string.Empty, Develop.ReportLevel.warning); }
					lmap.lightmapDir = assetBundle.LoadAsset<UnityEngine.Texture2D>(lname);
				}
				sceneSettining.lmData[i] = lmap;
			}

			// Split() with no arguments splits on whitespace, so "0.5 0.6 0.7 1" gives RGBA 0.5,
			// 0.6, 0.7, 1. The invariant culture makes "." the decimal separator whatever the
			// device locale.
			var array = renderConfig["fogColor"].ToString().Split();
			sceneSettining.fogColor = new UnityEngine.Color(
				float.Parse(array[0], CultureInfo.InvariantCulture),
				float.Parse(array[1], CultureInfo.InvariantCulture),
				float.Parse(array[2], CultureInfo.InvariantCulture),
				float.Parse(array[3], CultureInfo.InvariantCulture)
				);
			array = renderConfig["abmLight"].ToString().Split();
			sceneSettining.ambientColor = new UnityEngine.Color(
				float.Parse(array[0], CultureInfo.InvariantCulture),
				float.Parse(array[1], CultureInfo.InvariantCulture),
				float.Parse(array[2], CultureInfo.InvariantCulture),
				float.Parse(array[3], CultureInfo.InvariantCulture)
				);
			if (assetBundle.Contains("skybox")) { sceneSettining.skyBox = assetBundle.LoadAsset<UnityEngine.Material>("skybox"); }			
			// A scene set while the environment is inactive stays hidden; Activation later shows
			// it and applies the settings.
			if (activated) {
				ApplaySceneSettining();
			}else {
				scene.SetActive(false);
			}
		}
		
		//Время жизни больше сцены
		private void ApplaySceneSettining() {
			// The values stay in Unity's globals after this environment deactivates, until another
			// environment's activation overwrites them.
			UnityEngine.LightmapSettings.lightmaps = sceneSettining.lmData;
			UnityEngine.LightmapSettings.lightmapsMode = sceneSettining.lmMode;
			UnityEngine.LightmapSettings.lightProbes = sceneSettining.lightProbes;
			UnityEngine.RenderSettings.ambientLight = sceneSettining.ambientColor;
			UnityEngine.RenderSettings.fogColor = sceneSettining.fogColor;
			UnityEngine.RenderSettings.skybox = sceneSettining.skyBox;
		}

		/// <summary>
		/// Updating a removed environment logs a metric and throws, which UpdateCicle catches when
		/// the call comes from a queued routine.
		/// </summary>
		public virtual void Update() {
			if (_removed) {
				Metrics.LogEvent("issue", new MetricEventParam("environment", new MetricEventParam(ToString(), "update_removed")));
				throw new Exception("Update removed environment " + ToString());
			}
			if (gui != null) {
				gui.Update();
			}
			if(_cameraController != null) {
				if (_cameraController.enabled) { _cameraController.Update(); }
			}
			var r = routineRoot.GetNext();
			Routine n;
			// The next link is taken before updating the current one, so a routine that unlinks
			// itself during Update does not break the walk.
			while(r != null) {
				n = r.GetNext();
				r.Update();
				r = n;
			}
			if (UnityEngine.Input.GetKeyDown(UnityEngine.KeyCode.Escape)) { Escape(); }
		}
		/// <summary>
		/// escapeLocked allows only one pending escape in the queue, so repeated presses before the
		/// next cycle are dropped. The top handler runs in the before-update queue and is popped
		/// only if it returns true.
		/// </summary>
		public void Escape() {
			if (escapeLocked) { return; }
			if (escapeActions.Count == 0) { return; }
			escapeLocked = true;
			ExecuteBeforeUpdate(()=>{
				escapeLocked = false;
				if (escapeActions.Peek()()) { escapeActions.Pop(); }
			},"EnvEscape");
		}
	}
}
