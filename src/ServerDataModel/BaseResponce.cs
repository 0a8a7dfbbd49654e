/*
 * Parses only the requestId and success fields from a raw response string.
 */
using UnityEngine;
using JsonObject;

namespace ServerDataModel {
	public class BaseResponce {
		public int requestId;
		public bool success;

		public void ReadFromJson(string json) {
			JSON jsonNode = new JSON(json);
			requestId = jsonNode.ToInt("requestId");
			success = jsonNode.ToBoolean("success");
		}
	}
}
