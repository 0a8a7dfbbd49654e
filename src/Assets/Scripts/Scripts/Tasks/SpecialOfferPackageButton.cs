/*
 * Shows a limited-time purchase offer: the coins it grants, a discount badge and sprite chosen by
 * purchase type, and a countdown. The countdown refreshes whenever the user-data timers change,
 * with the handler attached only while the button is enabled.
 */
using System;
using UnityEngine;

public class SpecialOfferPackageButton : BasePackageButton {
	[SerializeField]
	private TextMeshController timeLeft;
	[SerializeField]
	private TextMeshController coinsNumber;
	[SerializeField]
	private TextMeshController discountText;
	[SerializeField]
	private tk2dSprite coinsSprite;
	[SerializeField]
	private tk2dSprite shiningSprite;

	public override void Init ()
	{
		base.Init ();
		RefreshTimer();
		coinsNumber.Text = UserDataHolder.GetCoinsFromPurchaseType(Type).ToString() + " " + LangManager.GetText (LangElement.Coins);
		coinsNumber.Commit ();
		// Only these three purchase types set a sprite and badge text; any other type keeps what
		// the prefab holds, though the badge is still committed.
		switch(Type)
		{
		case PurchaseType.Action3:
			coinsSprite.SetSprite("lot_01");
			discountText.Text = "-50%";
			break;
		case PurchaseType.Action4:
			coinsSprite.SetSprite("lot_02");
			discountText.Text = "-50%";
			break;
		case PurchaseType.ActionVip2:
			coinsSprite.SetSprite("lot_04");
			discountText.Text = "-44%";
			break;
		}
		discountText.Commit ();
	}

	void RefreshTimer()
	{
		// Counts down from one hour: with 754 seconds passed, 2846 remain and the label gets 47
		// and 26, each padded to two digits.
		var time = 3600f - UserDataHolder.GetOfferTimer();
		var minutes = (int)time/ 60;
		var seconds = (int)time % 60;
		var timerFormat = LangManager.GetText(LangElement.BankWindowOfferTimer);
		var label = string.Format(timerFormat, minutes.ToString("D2"), seconds.ToString("D2"));
		timeLeft.Text = label;
		timeLeft.ChangeFont (LangManager.GetCurrentFont ());
		timeLeft.Commit ();
	}

	protected override void OnEnable ()
	{
		base.OnEnable ();
		UserDataHolder.OnTimersChanged += UserDataHolder_OnTimersChanged;
	}

	protected override void OnDisable ()
	{
		base.OnDisable ();
		UserDataHolder.OnTimersChanged -= UserDataHolder_OnTimersChanged;
	}

	void UserDataHolder_OnTimersChanged ()
	{
		RefreshTimer ();
	}
}
