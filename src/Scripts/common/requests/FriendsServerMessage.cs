/*
 * Builds the friends/get_best_friends_mobile request by nesting FriendMessageParams under the
 * params key of the base envelope and serializing it.
 */
using UnityEngine;
using JsonObject;

public class FriendsServerMessage : BaseServerMessage {
	public FriendMessageParams @params;

	public FriendsServerMessage() : base() {
		method = "friends/get_best_friends_mobile";
		@params = new FriendMessageParams();
	}

	public string ToJsonString() {
		JSON obj = ToJsonObject();
		obj.fields.Add(PARAMS_KEY, @params.ToJsonObject());
		return obj.serialized;
	}
}
