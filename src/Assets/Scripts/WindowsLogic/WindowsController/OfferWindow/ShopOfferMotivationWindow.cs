/*
 * A closable window whose extra button sends the player on to the BuyBonus window.
 */
using UnityEngine;

public class ShopOfferMotivationWindow : WindowWithClose
{
	public tk2dUIItem VisitShopButton;
	
	protected override void OnEnable()
	{
		base.OnEnable();
		VisitShopButton.OnClickUIItem += VisitShopButton_OnClickUIItem;
	}
	
	protected override void OnDisable()
	{
		base.OnDisable();
		VisitShopButton.OnClickUIItem -= VisitShopButton_OnClickUIItem;
	}

	private void VisitShopButton_OnClickUIItem(tk2dUIItem obj)
	{
		// This window closes and raises its destroy event before the BuyBonus window opens, so the
		// two are not both active.
		this.OnWindowClose();
		FireOnWindowDestroyEvent();
		_windowsController.ShowWindow(WindowType.BuyBonus);
	}
}
