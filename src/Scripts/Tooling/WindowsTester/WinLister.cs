/*
 * Runs every frame, in edit mode too, to lay the Windows list out on a grid. Each window gets a
 * label made from TextPrefab and named after it. Each Update destroys every child except the first
 * and then builds a fresh TextsParent.
 */
using UnityEngine;
using System.Collections.Generic;

[ExecuteInEditMode]
public class WinLister : MonoBehaviour {

	Transform tf;
	Transform txtParent;

	List<TextMesh> texts;

	public GameObject TextPrefab;
	public List<GameObject> Windows;

	void Update () {
		tf = transform;
		string texParentname = "TextsParent";

		// delete old txt
		for (int i = 1; i < tf.childCount;) {
			// The index stays at 1 because each immediate destroy shifts the remaining children
			// down.
			DestroyImmediate(tf.GetChild (i).gameObject);
		}

		// making new text parent
		txtParent = new GameObject().transform;
		txtParent.parent = tf;
		txtParent.name = texParentname;

		texts = new List<TextMesh>();
		int count = 0;
		int total = Windows.Count;
		// Column count: 16 windows give 6 columns, so window 7 lands at column 1, row 1.
		int div = (int)(Mathf.Sqrt (total) * 1.5f);

		Debug.Log (total);

		// for window pefabs
		foreach (GameObject window in Windows) {

			string name = window.name;

            //add to text parent
            GameObject textObj = GameObject.Instantiate(TextPrefab);
			textObj.transform.parent = txtParent.transform;
			textObj.transform.name = name;

             TextMesh textmesh = textObj.GetComponent<TextMesh>();
             textmesh.text = name;
            texts.Add (textmesh);

			int x = count%div;
			int y = count/div;

			// align these in grid
			window.transform.position = new Vector3(x, y*1.1f, 0) * 1000;
			textObj.transform.position = window.transform.position + new Vector3 (-0.4f, 0f, -1f) * 1000;
            
            count++;
		}
	}
}
