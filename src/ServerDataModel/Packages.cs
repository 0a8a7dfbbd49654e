/*
 * Has no members; Player.ReadFromJsonObject assigns a new instance on every read.
 */
using UnityEngine;

namespace ServerDataModel {
	public class Packages {
	}
}
