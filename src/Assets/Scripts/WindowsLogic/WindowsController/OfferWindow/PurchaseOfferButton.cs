/*
 * A buy button for one offer item. It turns the tk2d click into an `OnButtonPressed` event that
 * carries the `PurchaseType` set by `Init`. Price text is written only when `_isPriceOnButton` is
 * set; subclasses can change that.
 */
using System;
using UnityEngine;

public class PurchaseOfferButton : MonoBehaviour
{
	public event Action<PurchaseType> OnButtonPressed;
	
	private PurchaseType _type;

	[SerializeField]
	private tk2dUIItem _button;
	
	[SerializeField] 
	protected TextMeshController _textMeshController;
	
	[SerializeField] private bool _isPriceOnButton;
	
	public void Init(PurchaseType type)
	{
		_type = type;
	}

	void OnEnable()
	{
		// Subscribed in `OnEnable` and removed in `OnDisable`, so a hidden button raises no
		// events.
		_button.OnClickUIItem += Ontk2dButtonPressed;
	}
	
	void OnDisable()
	{
		_button.OnClickUIItem -= Ontk2dButtonPressed;
	}
	
	private void Ontk2dButtonPressed(tk2dUIItem obj)
	{
		// With no listener the click is dropped. Before `Init` is called, `_type` holds the enum's
		// default value.
		if (OnButtonPressed != null)
			OnButtonPressed.Invoke(_type);
	}

	public virtual void RefreshPrice(string priceString)
	{
		if (!_isPriceOnButton)
		{
			return;
		}
		
		_textMeshController.Text = priceString;
        // `Commit` is called after setting `Text` so the new string is actually rendered.
        _textMeshController.Commit();
	}
}
