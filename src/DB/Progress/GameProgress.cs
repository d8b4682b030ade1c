/*
 * Saves and restores a player's game progress as a JSON document, XORed byte by byte with the
 * profile key and stored as progress.sav in the profile's folder. SetTargetProfile must run first.
 * LoadFromDisk must run next, because it also sets up the key and encoder that ParseBinaryToJSON,
 * GetProgressSaveData and EncodeAndSave use. Parse migrates older save versions, hands each JSON
 * section to its module's Load and then initialises those modules; GetProgressSaveData writes the
 * same sections back. Save only marks progress dirty: Update, which Parse registers, does the
 * write once more than 15 localTime units have passed since the last one and no atomic transaction
 * is open.
 */
using System;
using System.IO;
using System.Text;
using System.Collections.Generic;

using LanteTra;
using LanteTra.DataProcess;
using LanteTra.Common;
using LanteTra.Develop;

using DB.Race;
using DB.Cars;
using DB.Chest;
using DB.Activty;
using DB.Boosters;
using DB.PremiumShop;
using DB.PremiumShop.Actions;
using DB.PremiumShop.Actions.Misk;
using DB.PremiumShop.Resource;
using DB.Events;
using DB.Progress.Perks;
using DB.Progress.Quests;
using DB.Progress.MetaData;
using DB.Progress.Achivements;
using DB.Progress.Collections;

namespace DB.Progress {
	/// <summary>
	/// Pairs a load outcome with the parsed save dictionary; progress is null on every path except
	/// success.
	/// </summary>
	public struct GameLoadingResult {
		public readonly LoadingResult result;
		public readonly Dictionary<string, object> progress;

		public GameLoadingResult( LoadingResult  result, Dictionary<string, object> progress) {
			this.result   = result  ;
			this.progress = progress;
		}
	}

	public static class GameProgress {
		private static UTF8Encoding UTFnoBOM;
		private static byte[] progressFlags = null;

		/// <summary>
		/// Written into common.version on every save; Parse migrates any save whose stored version
		/// is lower, and each Migration step is keyed to a version below or equal to this.
		/// </summary>
		const int saveProtocolVersion = 1015;

		/// <summary>
		/// UTF-8 bytes of the profile key, set by LoadFromDisk; reading and writing both XOR the
		/// data with this key, repeated cyclically.
		/// </summary>
		private static byte[] encodeKey;
		private static StringBuilder escapeBuilder;
		/// <summary>
		/// Created in LoadFromDisk, so ExecuteAfterSave needs LoadFromDisk to have run first.
		/// </summary>
		private static Queue<Action> executeAfterSave;
		private static AuthResult currentProfile;

		public static string profileDirectory { get; private set; }
		/// <summary>
		/// Throws for an unauthorised result; otherwise stores the profile and creates its folder
		/// under persistentDataPath if needed, so later writes there do not fail for a missing
		/// directory.
		/// </summary>
		public static void SetTargetProfile(AuthResult authResult) {
			if(authResult.method == AuthType.none) {
				throw new System.Exception("target profile not authorized!");
			} else {
				currentProfile   = authResult;
				profileDirectory = Path.Combine(UnityEngine.Application.persistentDataPath ,currentProfile.profilePath);
				if (!Directory.Exists(profileDirectory)) {
					Directory.CreateDirectory(profileDirectory);
				}
			}
		}
		
		/// <summary>
		/// Resets the per-profile queue, builder, encoder and key before reading, so it must follow
		/// SetTargetProfile. Returns notFound with no progress.sav, error when parsing throws or
		/// yields null (including a dictionary of fewer than two keys), success otherwise.
		/// </summary>
		public static GameLoadingResult LoadFromDisk() {
			loadedFromCloud = false; // a restart loads another profile
			executeAfterSave = new Queue<Action>(10);
			escapeBuilder = new System.Text.StringBuilder(100);
			UTFnoBOM = new System.Text.UTF8Encoding(false);
			encodeKey = UTFnoBOM.GetBytes(currentProfile.key);

			string progressPath = Path.Combine(profileDirectory, "progress.sav");
			byte[] saveData = null;
			if (File.Exists(progressPath)) {
				saveData = File.ReadAllBytes(progressPath);
			}

			if (saveData == null) {
				return new GameLoadingResult(LoadingResult.notFound ,null);
			}

			Dictionary<string, object> jsonData = null;
			try {
				jsonData  = ParseBinaryToJSON(saveData);
			} catch (Exception ex) {
				// Parsing exceptions are reported and logged but not rethrown; jsonData stays null
				// and the caller gets error.
				var stackTrace = ex.StackTrace;

				DevTools.Report("Local profile parsing error", "Message: "+ ex.Message+"\nStack: "+ stackTrace, ReportLevel.error);
				Metrics.LogError("Local profile parsing error: "+ ex.Message, stackTrace);
			}
			if (jsonData == null) {
				return new GameLoadingResult(LoadingResult.error, null);
			}

			try {
				// The file is copied to last_success.sav only after it parsed, so RestoreLastSave
				// can put back a readable save.
				var safetyPath = Path.Combine(profileDirectory, "last_success.sav");
				File.Copy(progressPath, safetyPath, true);
			} finally {
			}
			return new GameLoadingResult(LoadingResult.success, jsonData);
		}

		/// <summary>
		/// True only after LoadFromCloud parses successfully; LoadFromDisk resets it.
		/// </summary>
		public static bool loadedFromCloud { get; private set; }

		/// <summary>
		/// Asynchronous: onLoaded runs from the cloud request's callback. It relies on the key set
		/// by LoadFromDisk; without it ParseBinaryToJSON throws and the result is error.
		/// </summary>
		public static void LoadFromCloud(Action<GameLoadingResult> onLoaded) {
			Social_Controller.active.CloudLoadRequest(delegate(CloudSaveRequestResult result, CloudSaveMetaData meta) {
				 if(result != CloudSaveRequestResult.success) {
					onLoaded.Invoke(new GameLoadingResult(LoadingResult.error, null));
					return;
				}
				// Cloud data shorter than 10 bytes counts as no save rather than a broken one.
				if (meta.gameData.Length < 10) {
					onLoaded.Invoke(new GameLoadingResult(LoadingResult.notFound, null));
					return;
				}

				Dictionary<string, object> jsonData = null;
				try {
					jsonData  = ParseBinaryToJSON(meta.gameData);
				} catch (Exception ex) {
					var stackTrace = ex.StackTrace;

					DevTools.Report("Cloud profile parsing error", "Message: "+ ex.Message+"\nStack: "+ stackTrace, ReportLevel.error);
					Metrics.LogError("Cloud profile parsing error: "+ ex.Message, stackTrace);
				}
				if (jsonData == null) {
					onLoaded.Invoke(new GameLoadingResult(LoadingResult.error, null));
					return;
				}
				loadedFromCloud = true;
				onLoaded.Invoke(new GameLoadingResult(LoadingResult.success, jsonData));
			});
		}
		/// <summary>
		/// Decodes in place, so the caller's array holds plain UTF-8 afterwards. Each failed
		/// precondition logs a CRITICAL metric and throws. A top-level object with fewer than two
		/// keys returns null instead of throwing.
		/// </summary>
		public static Dictionary<string, object> ParseBinaryToJSON(byte[] saveData) {
			if(encodeKey == null) {
				Metrics.LogEvent("CRITICAL", new MetricEventParam("progress", "key_is_null"));
				throw new System.Exception("encode key is null");
			}
			if(encodeKey.Length == 0) {
				Metrics.LogEvent("CRITICAL", new MetricEventParam("progress", "key_is_empty"));
				throw new System.Exception("encode key is empty");
			}
			if (saveData == null) {
				Metrics.LogEvent("CRITICAL", new MetricEventParam("progress", "data_is_null"));
				throw new System.Exception("progress data is null");
			}
			if (UTFnoBOM == null) {
				Metrics.LogEvent("CRITICAL", new MetricEventParam("progress", "encoding_is_null"));
				throw new System.Exception("encoding data is null");
			}

			//Decode
			int codeKeyLength = encodeKey.Length;
			// Byte i is XORed with key byte i mod key length; e.g. with a 4-byte key, byte 9 uses
			// key byte 1. Running the same loop twice restores the input, which is how
			// GetProgressSaveData encodes.
			for (int charIt = 0; charIt < saveData.Length; charIt++) {
				Byte keyChar   = encodeKey[charIt % codeKeyLength];
				saveData[charIt] ^= keyChar;
			}

			var str_json = UTFnoBOM.GetString(saveData);
			if (str_json.Length == 0) {
				Metrics.LogEvent("CRITICAL", new MetricEventParam("progress", "noBOM_Empty"));
				throw new System.Exception("noBOM string is empty");
			}
			
			// Older saves carry a prefix before the JSON. The first '{' must be at index 10 or
			// earlier, and everything before it is dropped; e.g. a '{' at index 3 keeps the text
			// from index 3 onwards.
			var firstChar = str_json[0];
			if (firstChar!='{') {
				DevTools.Report("Converting save file from old format", string.Empty, ReportLevel.warning);
				var firstBracket = str_json.IndexOf('{');
				if (firstBracket < 0 || firstBracket > 10) {
					throw new System.Exception("invalid save format. Expected bracket");
				}
				str_json = str_json.Substring(firstBracket);
			}


			object data = null;
			// A syntax error is only logged here; data stays null and the check below throws.
			try {
				data = Json.Parse(str_json);
			}catch (Exception) {
				UnityEngine.Debug.LogError("JSON Parce error. String value:" + str_json + " DataLength " + saveData.Length);
			}

			// A value that parses but is not an object, such as an array, is logged with its text
			// and rejected.
			Dictionary<string, object> dict = data as Dictionary<string, object>;
			if (dict == null) {
				if(data == null) {
					Metrics.LogEvent("CRITICAL", new MetricEventParam("progress", "result_is_null"));
					throw new System.Exception("parse result is null");
				}

				var param = new MetricEventParam("not_JSON", data.ToString());
				Metrics.LogEvent("CRITICAL", new MetricEventParam("progress", param));
				throw new System.Exception("prase result not JSON it:"+ data.ToString());
			}

			// Zero or one key counts as no progress; callers treat the null as a failed load.
			if (dict.Count < 2) {
				dict = null;
			}
			return dict;
		}

		/// <summary>
		/// Base64 of the UTF-8 bytes, so any text can sit inside a JSON string without quote or
		/// backslash escaping; UnescapeString reverses it.
		/// </summary>
		public static string EscapeString(string source){
			var srcBytes = UTFnoBOM.GetBytes(source);
			return Convert.ToBase64String(srcBytes);
		}
		/// <summary>
		/// Null, non-Base64 or otherwise undecodable input yields "???" instead of throwing.
		/// </summary>
		public static string UnescapeString(string encoded) {
			try {
				return UTFnoBOM.GetString(Convert.FromBase64String(encoded));
			}catch {
				return "???";
			}
		}
		/// <summary>
		/// Order matters: migration rewrites the raw JSON before any Load reads it, and every
		/// section is loaded before any Init call runs.
		/// </summary>
		public static void Parse(Dictionary<string, object> json) {
			CarPrefab.Init();

			// Cleared so that a failed decode below cannot leave flags from an earlier parse in
			// place.
			progressFlags = null;

			var common = json.GetJSON("common", "{}");
			// A missing common.version gives -1, which skips migration as if the save were
			// current; e.g. version 1012 runs the 1013, 1014 and 1015 steps.
			var ver = common.GetInt("version", -1);
			if(ver < saveProtocolVersion && ver != -1) {
				Migration(json, ver);
			}

			
			//Checking progress flags
			var progrFlagBytes = json.GetString("progress", null);
			// Flags are zero-padded to at least 11 bytes (88 bits). A missing or invalid Base64
			// value throws inside the try and leaves progressFlags null, so a fresh zeroed array
			// is used.
			const int minSize = 11;
			try{
				progressFlags = Convert.FromBase64String(progrFlagBytes);
				if(progressFlags.Length < minSize) {
					var newArray = new byte[minSize];
					Buffer.BlockCopy(progressFlags, 0, newArray, 0, progressFlags.Length);
					progressFlags = newArray;
				}
			}catch { }
			if (progressFlags == null) {
				progressFlags = new byte[minSize];
			}


			// Each section goes through PrepareToParseJSON, which records its name so the catch
			// can report which section failed before rethrowing.
			try { 
				Config.Load(PrepareToParseJSON(json, "cfg"));
				PlayerState.Load(PrepareToParseJSON(json, "player"));
				Perk.Load(PrepareToParseJSON(json, "perks")); 
				Quest.Load(PrepareToParseJSON(json, "quest"));
				Car.Load(PrepareToParseJSON(json, "cars"));
				// purchases and premium are nested objects whose subsections load separately.
				var purchasedParts = json.GetJSON("purchases", 10);
				Paint.Load(PrepareToParseJSON(purchasedParts, "paints")); 
				Styling.Load(PrepareToParseJSON(purchasedParts, "styling"));
				Wheels.Load(PrepareToParseJSON(purchasedParts, "wheels"));

				var premiumShop = json.GetJSON("premium", 10);
				ShopAction.Load(PrepareToParseJSON(premiumShop, "actions")); 
				ResourceMarket.Load(PrepareToParseJSON(premiumShop, "resources")); 
				
				DB.Chest.Chest.Load(PrepareToParseJSON(json, "chests")); 
				Resource.Load(PrepareToParseJSON(json, "resources")); 
				Booster.Load(PrepareToParseJSON(json, "boosters"));
				Storage.Load(PrepareToParseJSON(json, "collections"));
				Region.Load(PrepareToParseJSON(json, "regions"));
				Achivement.Load(PrepareToParseJSON(json, "achivements"));
				Statistics.Load(PrepareToParseJSON(json, "stats"));
				GameMetaData.Load(PrepareToParseJSON(json, "metadata"));
			} catch (Exception ex) {
				DevTools.Report("Save parsing error. Segment " + lastParsedParam, string.Empty, ReportLevel.error);
				Metrics.LogError("Save Parsing Error. Segment "+ lastParsedParam + " Param: "+ Json.Encode(lastParcedJSON, false), ex.StackTrace);
				Metrics.LogEvent("CRITICAL", new MetricEventParam("progress", new MetricEventParam("parsing_error", new MetricEventParam(lastParsedParam))));
				throw ex;
			}

			// segment is set before each call, so a failure reports the step that threw.
			var segment = string.Empty;
			try {
				//Init & cleaning
				segment = "PS.UpdateMaxFuel"; PlayerState.UpdateMaxFuel();
				segment = "PS.UpdateFuelRestoreTimeout"; PlayerState.UpdateFuelRestoreTimeout();
				// From here on Update runs with the application loop, driving autosave and module
				// updates.
				segment = "RegisterUpdatableObject"; LanteTra.Application.RegisterUpdatableObject(new UpdatableObject(Update, -1f));
				segment = "Events.Manager.Unlock"; DB.Events.Manager.Unlock();
				segment = "Quests.Quest.InitQuests"; DB.Progress.Quests.Quest.InitQuests();
				segment = "Statistics.Init"; Statistics.Init();
				segment = "Achivement.Init"; DB.Progress.Achivements.Achivement.Init();
				
				segment = "Car.Init"; Car.Init();
				segment = "Region.InitRegions"; DB.Activty.Region.InitRegions();
				segment = "Storage.Init"; DB.Progress.Collections.Storage.Init();
				segment = "Paint.Init"; DB.Cars.Paint.Init();
				segment = "Styling.Init"; DB.Cars.Styling.Init();
				segment = "Wheels.Init"; DB.Cars.Wheels.Init();
			}catch (Exception ex) {
				DevTools.Report("Save Init exception "+ segment, string.Empty , ReportLevel.error);
				Metrics.LogError("Save Init error. Segment:" + segment, ex.StackTrace);
				Metrics.LogEvent("CRITICAL", new MetricEventParam("progress", new MetricEventParam("init_error", new MetricEventParam(segment))));
				throw ex;
			}
		}

		private static string lastParsedParam;
		private static Dictionary<string, object> lastParcedJSON;
		/// <summary>
		/// Remembers the section name and value for error reports in Parse, then returns the child
		/// object.
		/// </summary>
		private static Dictionary<string, object> PrepareToParseJSON(Dictionary<string, object> parent, string name) {
			lastParsedParam = name;
			lastParcedJSON  = parent.GetJSON(name);
			return lastParcedJSON;
		}


		/// <summary>
		/// Exists only while Migration runs: created at its start, cleared and set to null at its
		/// end.
		/// </summary>
		public static Dictionary<string, object> migrationParams;
		/// <summary>
		/// Steps are cumulative: each block whose threshold exceeds fromVersion runs, in ascending
		/// order, on the raw JSON before any module loads it.
		/// </summary>
		private static void Migration(Dictionary<string, object> json, int fromVersion) {
			migrationParams = new Dictionary<string, object>(10);
			if (fromVersion < 1009) {
				// Saves older than 1009 are emptied; the later steps then run on the empty
				// dictionary.
				json.Clear();
			}
			if (fromVersion < 1010) {
				Car.Migration(json.GetJSON("cars"), 1010);
				Region.Migration(json.GetJSON("regions"), 1010);
			}
			if(fromVersion < 1011) {
				var regionJSON   = json.GetJSON("regions");
				var ladderGroup  = regionJSON.GetArray("state").GetJSON(0);
				var ladderSetup  = ladderGroup.GetJSON("ladder");
				// Only when the ladder step in the first entry of regions.state exceeds 8 is the
				// legacy flag set directly in the JSON's progress string and wheels parts set to
				// 1.
				if(ladderSetup.GetInt("step") > 8) {
					var flagBytes = json.GetString("progress");
					progressFlags = Convert.FromBase64String(flagBytes);
					SetFlag(progressFlags, ProgressFlag.__Legacy__partition_available_upgrade_styling_wheels);
					json["progress"] = Convert.ToBase64String(progressFlags);
					
					var wheelsJSON = json.GetJSON("purchases").GetJSON("wheels");	
					wheelsJSON["parts"] = 1;
				}
			}
			if (fromVersion < 1013) {
				var resourceJSON  = json.GetJSON("resources");
				var boosterJSON   = json.GetJSON("boosters");
				var playerJSON    = json.GetJSON("player");

				// The action gets the raw resources, boosters and player sections. It is queued
				// with Application.ExecuteAfterUpdate instead of being added while the JSON is
				// still being migrated.
				var miskVagonAction  = ShopAction.Create(ShopActionID.misk_nigration_12) as Migration_12; 
				miskVagonAction.SetStorage(resourceJSON, boosterJSON, playerJSON);

				Region.Migration(json.GetJSON("regions"),   1013);
				Quest.Migration (json.GetJSON("quest"),	    1013);
				Car.Migration   (json.GetJSON("cars"),	    1013);
				PlayerState.Migration(playerJSON, 1013);
				Perk.Migration(json.GetJSON("perks"),	    1013);
				
				// Flags are replaced, not merged: a fresh 11-byte array with only
				// partition_available_race set.
				var flags = 11;
				progressFlags = new byte[flags];
				SetFlag(progressFlags, ProgressFlag.partition_available_race);
				json["progress"] = Convert.ToBase64String(progressFlags);

				Application.ExecuteAfterUpdate(delegate() {
					ShopAction.AddAction(miskVagonAction);
				});
			}
			if (fromVersion < 1014) {
				Region.Migration(json.GetJSON("regions"), 1014);
			}

			// Runs for every older save.
			if (fromVersion < saveProtocolVersion) {
				Region.Migration(json.GetJSON("regions"), saveProtocolVersion);
				Quest.Migration (json.GetJSON("quest"),   saveProtocolVersion);
			}

			migrationParams.Clear();
			migrationParams = null;
		}

		static int lastCheckTime = 0;
		static bool needSaving = false;
		/// <summary>
		/// Car.ManagerUpdate runs on every tick; the rest runs once per change of the integer
		/// Application.localTime. Autosave needs a pending save, no open transaction and
		/// lastSavingTime below localTime - 15: after a save at 100 it first fires at 116.
		/// </summary>
		static void Update(float dt) {
			Car.ManagerUpdate();
			if (lastCheckTime == Application.localTime) { return; }
			lastCheckTime = Application.localTime;

			if (needSaving && lastSavingTime < Application.localTime - 15 && !atomicTransaction) {
				SaveToDisk();
			}

			PlayerState.Update();
			Statistics.Update();
			DB.Chest.Chest.Update();

			ShopAction.UpdateManager();
			ResourceMarket.Update();
		}

		/// <summary>
		/// Only marks progress dirty; Update performs the write.
		/// </summary>
		public static void Save() {
			needSaving = true;
		}
		

		/// <summary>
		/// Zeroing lastSavingTime lets the next Update check write once localTime exceeds 15, still
		/// deferring during an atomic transaction.
		/// </summary>
		public static void ForseSave() {
			needSaving = true;
			lastSavingTime = 0;
		}

		/// <summary>
		/// Writes synchronously even inside an atomic transaction, where it only reports a warning,
		/// and returns the encoded bytes it wrote.
		/// </summary>
		public static byte[] ImmediatelySave() {
			needSaving = true;
			lastSavingTime = 0;
			if(atomicTransaction) {
				LanteTra.Develop.DevTools.Report("Try immidiate save while atomic transaction", string.Empty, ReportLevel.warning);
			}
			return SaveToDisk();
		}

		public static void ExecuteAfterSave(Action routine) {
			executeAfterSave.Enqueue(routine);
		}

		/// <summary>
		/// While set, Update defers autosave. It is a single flag, so one EndAtomicTransaction
		/// closes any number of Begins, and End always writes once.
		/// </summary>
		static bool atomicTransaction = false;
		public static void BeginAtomicTransaction() {
			atomicTransaction = true;
		}
		public static void EndAtomicTransaction() {
			atomicTransaction = false;
			SaveToDisk();
		}



		/// <summary>
		/// Builds the JSON by hand, each module's Save appending its own value; the keys must match
		/// those Parse reads. Progress flags go last as a Base64 string. The text is then
		/// XOR-encoded with encodeKey, so LoadFromDisk must have run.
		/// </summary>
		public static byte[] GetProgressSaveData() {
			var stat = new StringBuilder(15000);
			//scope
			stat.Append('{');

			stat.Append("\"common\":" + '{');
			stat.Append("\"version\":").Append(saveProtocolVersion);
			stat.Append('}');

			//Common information
			stat.Append("\n" + ',' + "\"player\":"); PlayerState.Save(stat);

			stat.Append("\n" + ',' + "\"cars\":"); Car.Save(stat);
			stat.Append("\n" + ',' + "\"quest\":"); DB.Progress.Quests.Quest.Save(stat);
			stat.Append("\n" + ',' + "\"achivements\":"); DB.Progress.Achivements.Achivement.Save(stat);
			stat.Append("\n" + ',' + "\"regions\":"); Region.Save(stat);
			stat.Append("\n" + ',' + "\"collections\":"); DB.Progress.Collections.Storage.Save(stat);

			//Purchases
			stat.Append("\n" + ',' + "\"purchases\":{");
			stat.Append("\n" + '"' + "paints" + '"' + ':'); Paint.Save(stat);
			stat.Append("\n" + ',' + '"' + "styling" + '"' + ':'); Styling.Save(stat);
			stat.Append("\n" + ',' + '"' + "wheels" + '"' + ':'); Wheels.Save(stat);
			stat.Append("}");

			//Premium shop
			stat.Append("\n" + ',' + "\"premium\":{");
			stat.Append("\n" + '"' + "actions" + '"' + ':'); ShopAction.Save(stat);
			stat.Append("\n" + ',' + '"' + "resources" + '"' + ':'); ResourceMarket.Save(stat);
			stat.Append("}");

			stat.Append("\n" + ',' + "\"chests\":"); DB.Chest.Chest.Save(stat);
			stat.Append("\n" + ',' + "\"resources\":"); Resource.Save(stat);
			stat.Append("\n" + ',' + "\"boosters\":"); Booster.Save(stat);
			stat.Append("\n" + ',' + "\"cfg\":"); Config.Save(stat);
			stat.Append("\n" + ',' + "\"perks\":"); Perk.Save(stat);
			stat.Append("\n" + ',' + "\"stats\":"); Statistics.Save(stat);
			stat.Append("\n" + ',' + "\"metadata\":"); DB.Progress.MetaData.GameMetaData.Save(stat);
			stat.Append("\n" + ',' + "\"progress\":" + '"'); 
			
			stat.Append(Convert.ToBase64String(progressFlags)); 
			stat.Append('"'); 
			stat.Append('}');

			var byteData = UTFnoBOM.GetBytes(stat.ToString());
			//Encode
			int codeKeyLength = encodeKey.Length;
			for (int charIt = 0; charIt < byteData.Length; charIt++) {
				Byte keyChar = encodeKey[charIt % codeKeyLength];
				byteData[charIt] ^= keyChar;
			}
			return byteData;
		}

		/// <summary>
		/// Deletes only progress.sav, keeping last_success.sav and slots, and turns the cloud-save
		/// preference off.
		/// </summary>
		public static void ResetProgress() {
			var progressPath = Path.Combine(profileDirectory, "progress.sav");
			File.Delete(progressPath);
			UnityEngine.PlayerPrefs.SetString("system.CloudSave", "off"); UnityEngine.PlayerPrefs.Save();
		}

		/// <summary>
		/// Copies a test slot over progress.sav when it exists. Clearing needSaving keeps a pending
		/// autosave from overwriting the copy with in-memory progress unless Save is called again.
		/// </summary>
		public static void RestoreFromSlot(int slotIndex) {
			needSaving = false;
			string testPath   = Path.Combine(profileDirectory, "test_slot_" + slotIndex + ".sav");
			var progressPath = Path.Combine(profileDirectory, "progress.sav");
			if (File.Exists(testPath)) {
				File.Copy(testPath, progressPath, true);
			}
		}
		/// <summary>
		/// Writes to test_slot_N.sav without touching needSaving or lastSavingTime.
		/// </summary>
		public static void SaveToslot(int slotIndex) {
			var byteData = GetProgressSaveData();
			WriteAction(byteData, "test_slot_" + slotIndex + ".sav");
		}

		public static void RestoreLastSave() {
			// Same as RestoreFromSlot, but the source is the last file that parsed.
			needSaving = false;
			var testPath = Path.Combine(profileDirectory, "last_success.sav");
			var gameSave = Path.Combine(profileDirectory, "progress.sav");
			if (File.Exists(testPath)) {
				File.Copy(testPath, gameSave, true);
			}
		}

		static int lastSavingTime = 0;
		/// <summary>
		/// The revision rises before the JSON is built, so the file carries the new value. Only
		/// routines queued before the loop starts run now; ones they enqueue wait for the next
		/// save. If one throws, it is reported and the rest stay queued.
		/// </summary>
		private static byte[] SaveToDisk() {
			lastSavingTime = Application.localTime;

			GameMetaData.cloudSave.IncrementRevision();
			byte[] byteData = GetProgressSaveData();
			WriteAction(byteData);

			try {
				for (int i = executeAfterSave.Count; i > 0; i--) {
					executeAfterSave.Dequeue().Invoke();
				}
			} catch (Exception ex) {
				DevTools.Report("After Save routine exception",
								"Exception :"+ ex.Message+"\nStack:"+ ex.StackTrace,
								ReportLevel.error);
			}
			return byteData;
		}
		/// <summary>
		/// Expects plain UTF-8 save bytes, XORs the caller's array in place and writes it as
		/// progress.sav.
		/// </summary>
		public static void EncodeAndSave(byte[] data) {
			//Encode
			int codeKeyLength = encodeKey.Length;
			for (int charIt = 0; charIt < data.Length; charIt++) {
				Byte keyChar = encodeKey[charIt % codeKeyLength];
				data[charIt] ^= keyChar;
			}
			WriteAction(data);
		}
		private static void WriteAction(byte[] data, string fileName) {
			var progressPath = Path.Combine(profileDirectory ,fileName);
			File.WriteAllBytes(progressPath, data);
		}
		/// <summary>
		/// Unlike the named-file overload, this one clears needSaving.
		/// </summary>
		private static void WriteAction(byte[] data) {
			var progressPath = Path.Combine(profileDirectory, "progress.sav");
			File.WriteAllBytes(progressPath, data);
			needSaving = false;
		}
		/// <summary>
		/// A flag is stored at byte flag/8, bit flag%8: flag 19 reads byte 2 with mask 1&lt;&lt;3 =
		/// 8. A flag past the array (88 bits at the padded size) throws.
		/// </summary>
		public static bool GetFlag(ProgressFlag flag) {
			int o = (int)flag;
			int arrayIndex = o / 8;
			var cell = o % 8;
			return (progressFlags[arrayIndex] & ((1 << cell))) != 0;
		}
		/// <summary>
		/// Sets the bit, notifies Manager.Progress_Changed and schedules a save.
		/// </summary>
		public static void SetFlag(ProgressFlag flag) {
			int o = (int)flag;
			int arrayIndex = o / 8;
			var cell       = o % 8;
			progressFlags[arrayIndex] |= (byte)(1 << cell);

			Manager.Progress_Changed(flag);

			Save();
		}

		//For Migration
		public static void SetFlag(byte[] flagContainer, ProgressFlag flag) {
			int o = (int)flag;
			int arrayIndex = o / 8;
			var cell = o % 8;
			flagContainer[arrayIndex] |= (byte)(1 << cell);
		}
		/// <summary>
		/// Works on the given array with no notification or save; e.g. bit 3 uses mask ~8 = 0xF7
		/// and keeps the other bits.
		/// </summary>
		public static void ClearFlag(byte[] flagContainer, ProgressFlag flag) {
			int o = (int)flag;
			int arrayIndex = o / 8;
			var cell = o % 8;
			byte fieldFlag = (byte)(1 << cell);
			flagContainer[arrayIndex] &= (byte)~fieldFlag;
		}
	}
}
