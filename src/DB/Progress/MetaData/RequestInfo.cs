/*
 * Small metadata records, each reading its fields from a JSON dictionary with defaults for missing
 * keys and writing them back as one JSON object.
 */
using System;
using System.Collections.Generic;
using System.Text;
using LanteTra;
using LanteTra.Common;

namespace DB.Progress.MetaData {
	/// <summary>
	/// currentRevision rises on each disk write through GameProgress.SaveToDisk; all three counters
	/// default to 1 when missing.
	/// </summary>
	public class CloudSave {
		public CloudSave() {}

		private int _rootRevision;
		public int  rootRevision { get { return _rootRevision; } set { _rootRevision = value; } }

		private int _currentRevision;
		public int  currentRevision { get { return _currentRevision; } }
		public void IncrementRevision() {
			_currentRevision++;
		}

		private int _lastCloudSave;
		public int lastCloudSave { get { return _lastCloudSave; } set { _lastCloudSave = value; } }

		public void Load(Dictionary<string, object> json) {
			_rootRevision    = json.GetInt("rootRevision", 1);
			_currentRevision = json.GetInt("currentRevision", 1);
			_lastCloudSave   = json.GetInt("lastCloudSave", 1);
		}

		public void Save(StringBuilder stream) {
			stream.Append('{');
			stream.Append("\"rootRevision\":").Append(_rootRevision);
			stream.Append(",\"currentRevision\":").Append(_currentRevision);
			stream.Append(",\"lastCloudSave\":").Append(_lastCloudSave);

			// The device model is written Base64-encoded, but Load does not read it back.
			stream.Append(",\"device\":\"").Append(GameProgress.EscapeString(UnityEngine.SystemInfo.deviceModel)).Append('"');
			stream.Append('}');
		}
	}

	public class GameRate {
		public GameRate(){}

		private int _lastRateRequest;
		public  int lastRateRequest { get { return _lastRateRequest; } set { _lastRateRequest = value; } }

		private RateState _state;
		public RateState state { get { return _state; } set { _state = value; } }


		public void Load(Dictionary<string, object> json) {
			// A missing lastRequest defaults to -7200, the same default FuelAdvertisement uses.
			_lastRateRequest = json.GetInt("lastRequest", -7200);
			_state = (RateState)json.GetInt("state", (int)RateState.none);
		}

		public void Save(StringBuilder stream) {
			stream.Append('{');
			stream.Append("\"lastRequest\":").Append(_lastRateRequest);
			stream.Append(",\"state\":").Append((int)_state);
			stream.Append('}');
		}
	}
	
	public class FuelAdvertisement {
		public FuelAdvertisement(){}

		private int _lastRateRequest;
		public  int lastRateRequest { get { return _lastRateRequest; } }

		/// <summary>
		/// Starts the cooldown from the current Statistics.ingameTime.
		/// </summary>
		public void ResetCooldown() {
			_lastRateRequest = Statistics.ingameTime;
		}


		public void Load(Dictionary<string, object> json) {
			_lastRateRequest = json.GetInt("lastRequest", -7200);
		}

		public void Save(StringBuilder stream) {
			stream.Append('{');
			stream.Append("\"lastRequest\":").Append(_lastRateRequest);
			stream.Append('}');
		}
	}

	public class Milestones {
		public Milestones() { }
		public string lastAchived { get; private set; }

		/// <summary>
		/// Logs a milestone metric only when the name differs from the last one, so repeated calls
		/// with the same name log once.
		/// </summary>
		public void Reach(string name) {
			if(name != lastAchived) {
				lastAchived = name;
				Metrics.LogEvent("milestone", new MetricEventParam(name));
			}
		}

		public void Load(Dictionary<string, object> json) {
			// "???" stands for no milestone in both Load and Save.
			lastAchived = json.GetString("lastAchived", "???");
		}

		public void Save(StringBuilder stream) {
			stream.Append('{');
			stream.Append("\"lastAchived\":\"").Append(lastAchived ?? "???").Append('"');
			stream.Append('}');
		}
	}
}
