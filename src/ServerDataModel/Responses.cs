/*
 * Two object lists with no initializers; Player.ReadFromJsonObject creates an instance and leaves
 * both null.
 */
using UnityEngine;
using System.Collections.Generic;

namespace ServerDataModel {
	public class Responses {
		public List<object> get_coins;
		public List<object> get_life;
	}
}
