/*
 * Posts a JSON string as UTF-8 to TrackerUrl through one lazily created shared instance. The
 * request is started and nothing keeps it, so its result is not read.
 */
using System.Collections.Generic;
using System.Text;
using UnityEngine;

public class EventTracker
{
	public const string TrackerUrl = "http://crosspromo.example/v1/events";

	private static EventTracker _instance;

	public static EventTracker Instance
	{
		get
		{
			if (_instance == null)
			{
				_instance = new EventTracker();
			}
			return _instance;
		}
	}

	public void Send(string jsonString)
	{
		Dictionary<string, string> headers = new Dictionary<string, string>();
		headers.Add("Content-Type", "application/json");
		new WWW(TrackerUrl, Encoding.UTF8.GetBytes(jsonString), headers);
	}
}
