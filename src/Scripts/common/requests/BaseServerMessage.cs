/*
 * Shared request envelope: subclasses set method, then add their params to the object returned by
 * ToJsonObject before serializing.
 */
using UnityEngine;
using JsonObject;

public class BaseServerMessage {
	protected const string METHOD_KEY = "method";
	protected const string PARAMS_KEY = "params";
	protected const string REQUEST_ID_KEY = "requestId";

	public string method;
	public int requestId;

	/// <summary>
	/// The counter is static, so ids increase across all message types in construction order.
	/// </summary>
	private static int nextRequestID = 0;

	public BaseServerMessage() {
		requestId = nextRequestID++;
	}

	protected JSON ToJsonObject() {
		JSON obj = new JSON();
		obj.fields.Add(METHOD_KEY, method);
		obj.fields.Add(REQUEST_ID_KEY, requestId);
		return obj;
	}
}
