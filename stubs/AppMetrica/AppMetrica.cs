// Stand-in for AppMetrica (Yandex), the crash and error analytics SDK: it records what it is sent and prints it.
using System.Collections.Generic;
using UnityEngine;

public class AppMetrica
{
    private static AppMetrica _instance;

    private readonly List<KeyValuePair<string, string>> _errors = new List<KeyValuePair<string, string>>();

    public static AppMetrica Instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = new AppMetrica();
            }
            return _instance;
        }
    }

    /// <summary>The errors reported so far: condition and message.</summary>
    public IList<KeyValuePair<string, string>> Errors
    {
        get { return _errors.AsReadOnly(); }
    }

    public void ReportError(string condition, string stackTrace)
    {
        _errors.Add(new KeyValuePair<string, string>(condition, stackTrace));
        Debug.Log("AppMetrica: error \"" + condition + "\": " + stackTrace);
    }
}
