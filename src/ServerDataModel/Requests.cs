/*
 * Three string lists with no initializers, so they stay null after Player.ReadFromJsonObject
 * creates an instance.
 */
using UnityEngine;
using System.Collections.Generic;

namespace ServerDataModel {
	public class Requests {
		public List<string> get_life;
		public List<string> you_stuck;
		public List<string> you_lost;
	}
}
