/*
 * Has no members; Player.ReadFromJsonObject creates a new instance on every read.
 */
using UnityEngine;

namespace ServerDataModel {
	public class Posts {

	}
}
