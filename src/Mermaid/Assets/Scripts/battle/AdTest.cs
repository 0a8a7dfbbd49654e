using UnityEngine;
using UnityEngine.Advertisements;

public class AdTest : MonoBehaviour {

	private float _buttonSize;
    private Rect Button;


    void Start () {
		if (Advertisement.isSupported) 
		{
			Advertisement.allowPrecache = true;
			Advertisement.Initialize ("YOUR_UNITY_ADS_ANDROID_GAME_ID", false);
		} 
		else 
		{
			Debug.Log ("Platform not supported");
		}
		// Screen.width / 9 is integer division before the float conversion, e.g. a width of 905
		// gives 100, so the button is 200 by 100.
		_buttonSize = Screen.width / 9;
		Button = new Rect (0, 0, _buttonSize * 2, _buttonSize);
	}

	void OnGUI()
    {
		// Determines whether a video ad is ready to be shown.

		string result = "not ready";
		if (Advertisement.isReady (null)) 
		{
			result = "ready";
		}
		// OnGUI runs several times per frame; GUI.Button returns true only on the click event, so
		// Show is called once per click.
		if (GUI.Button (Button, result)) 
		{
			// Requests a video ad with default placementID and expected completion notification endpoint. 
			ShowOptions options = new ShowOptions ();
			options.pause = true;
			options.resultCallback = OnAdShowEnds;
			Advertisement.Show (null, options);
		}
		
	}
	
	private void OnAdShowEnds(ShowResult result)
	{
		Debug.Log (result.ToString ());
	}
}
