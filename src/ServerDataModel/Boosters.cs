/*
 * Reads the pitchfork, plow and tornado counts from the object that Player.ReadFromJsonObject
 * finds under its boosters key.
 */
using UnityEngine;
using JsonObject;

namespace ServerDataModel {
	public class Boosters {
		private const string PITCHFORK_KEY = "pitchfork";
		private const string PLOW_KEY = "plow";
		private const string TORNADO_KEY = "tornado";

		public int pitchfork;
		public int plow;
		public int tornado;

		public void ReadFromJsonObject(JSON jsonObject) {
			pitchfork = jsonObject.ToInt(PITCHFORK_KEY);
			plow = jsonObject.ToInt(PLOW_KEY);
			tornado = jsonObject.ToInt(TORNADO_KEY);
		}
	}
}
