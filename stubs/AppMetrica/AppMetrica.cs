// Stand-in for AppMetrica (Yandex), the crash and error analytics SDK: it prints what it is sent.
using UnityEngine;

public class AppMetrica
{
    private static AppMetrica _instance;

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

    public void ReportError(string condition, string stackTrace)
    {
        Debug.Log("AppMetrica: error \"" + condition + "\": " + stackTrace);
    }
}
