/*
 * Keeps one bit per GameFeature, set once the feature has been referenced; NeedReference is true
 * while the bit is still clear. Bits use the same byte value/8, bit value%8 layout as the progress
 * flags and are saved as Base64 under flags. Load must run first, since it allocates the array.
 */
using System;
using System.Collections.Generic;
using System.Text;

using LanteTra.Common;

namespace DB.Progress.MetaData {
	public class FeatureInfo {
		private byte[] featureFlag;

		public FeatureInfo(){}

		public bool NeedReference(GameFeature feature) {
			int o = (int)feature;
			int arrayIndex = o / 8;
			var cell = o % 8;
			return (featureFlag[arrayIndex] & ((1 << cell))) == 0;
		}

		public void SetRefereced(GameFeature feature) {
			int o = (int)feature;
			int arrayIndex = o / 8;
			var cell = o % 8;
			featureFlag[arrayIndex] |= (byte)(1 << cell);
		}

		public void Load(Dictionary<string, object> json) {
			var flagBytes = json.GetString("flags", null);

			// Missing or invalid Base64 yields 11 zero bytes; shorter arrays are zero-padded to
			// 11.
			int minSize = 11;
			try {
				featureFlag = Convert.FromBase64String(flagBytes);
				if (featureFlag.Length < minSize) {
					var newArray = new byte[minSize];
					Buffer.BlockCopy(featureFlag, 0, newArray, 0, featureFlag.Length);
					featureFlag = newArray;
				}
			} catch{ featureFlag = new byte[minSize]; }
		}

		public void Save(StringBuilder stream) {
			stream.Append('{');

			stream.Append("\"flags\":\"").Append(Convert.ToBase64String(featureFlag)).Append("\"");

			stream.Append('}');
		}
	}
}
