/*
 * Keeps the Valentine's Day 2017 button visible only while the offer can be shown. A click asks
 * the offer check to open the window with the ButtonPressed reason.
 */
using System.Collections;
using UnityEngine;

[RequireComponent(typeof(tk2dUIItem))]
public class ValentinesDay2017Button : MonoBehaviour
{
	private tk2dUIItem uiItem;

	private void Awake()
	{
		uiItem = GetComponent<tk2dUIItem>();
	}

	private IEnumerator CheckVisible()
	{
		while (true)
		{
			// Setting the object inactive calls `OnDisable`, which stops this coroutine and
			// removes the click handler.
			gameObject.SetActive(ValentinesDay2017Check.IsCanShow());
			yield return new WaitForSeconds(1f);
		}
	}

	private void OnEnable()
	{
		uiItem.OnClick += TryOpenWindow;
		StartCoroutine(CheckVisible());
	}

	private void OnDisable()
	{
		uiItem.OnClick -= TryOpenWindow;
		StopAllCoroutines();
	}

	private void TryOpenWindow()
	{
		ValentinesDay2017Check.TryOpenOfferWindow(ValentinesDay2017OfferShowReason.ButtonPressed);
	}
}
