/*
 * Builds the authentication/start request: the params object is nested under the params key of the
 * BaseServerMessage envelope, and the whole tree is serialized to one string.
 */
using UnityEngine;
using JsonObject;
using ServerDataModel;

public class AuthenticationMessage : BaseServerMessage {

	public AuthenticationMessageParams @params;
	public AuthenticationMessage() : base() {
		method = "authentication/start";
		@params = new AuthenticationMessageParams();
	}

	public string ToJsonString() {
		JSON obj = ToJsonObject();
		obj.fields.Add(PARAMS_KEY, @params.ToJsonObject());
		return obj.serialized;
	}
}
