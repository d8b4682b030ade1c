/*
 * Holds the save's metadata records as static singletons: cloud-save revisions, rate prompt, fuel
 * advertisement, feature references and milestones. They are read from and written to the metadata
 * section of the progress JSON. Load creates fresh instances each time, so references taken before
 * a reload keep the old objects. Save writes the same keys Load reads and needs Load to have run,
 * since the fields start null.
 */
using System;
using System.Collections.Generic;
using System.Text;

using LanteTra;
using LanteTra.Common;
using UnityEngine;

namespace DB.Progress.MetaData {
	public static class GameMetaData {
		static CloudSave _cloudSave;
		static GameRate  _rateGame;
		static FuelAdvertisement _fuelAdvertisementRequest;
		static FeatureInfo       _featureReference;
		public static Milestones _milestones;

		public static CloudSave cloudSave { get { return _cloudSave; } }
		public static GameRate rateGame { get { return _rateGame; } }
		public static FuelAdvertisement fuelAdvertisementRequest { get { return _fuelAdvertisementRequest; } }
		public static FeatureInfo featureReference { get { return _featureReference; } }
		
		public static Milestones milestones { get { return _milestones;} }
		
		public static void Load(Dictionary<string, object> json) {
			_cloudSave = new CloudSave();
			_cloudSave.Load(json.GetJSON("cloudSave"));
			
			_rateGame = new GameRate();
			_rateGame.Load(json.GetJSON("rate"));
			
			_fuelAdvertisementRequest = new FuelAdvertisement();
			_fuelAdvertisementRequest.Load(json.GetJSON("fuelWindowAdv"));
			
			_featureReference = new FeatureInfo();
			_featureReference.Load(json.GetJSON("feature"));
			
			_milestones = new Milestones();
			_milestones.Load(json.GetJSON("milestones"));
		}

		
		public static void Save(StringBuilder stream) {
			stream.Append('{');
			stream.Append("\"cloudSave\":");
				_cloudSave.Save(stream);
			stream.Append(",\"rate\":");
				_rateGame.Save(stream);
			stream.Append(",\"fuelWindowAdv\":");
				_fuelAdvertisementRequest.Save(stream);
			stream.Append(",\"feature\":");
				_featureReference.Save(stream);
			stream.Append(",\"milestones\":");
				_milestones.Save(stream);
			stream.Append('}');
		}
	}
}
