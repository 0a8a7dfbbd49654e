/*
 * Keeps this object's name and TextMesh text equal to windowPrefab's name on every OnGUI call.
 */
using UnityEngine;

[ExecuteInEditMode]
public class winList_selfRenamer : MonoBehaviour {

    public GameObject windowPrefab;

	void OnGUI()
	{
		name = windowPrefab.name;
		GetComponent<TextMesh> ().text = windowPrefab.name;
	}
}
