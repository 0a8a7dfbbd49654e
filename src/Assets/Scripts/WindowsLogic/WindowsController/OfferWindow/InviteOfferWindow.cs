/*
 * An offer window that has two modes. In Invite mode the player can invite friends. In Shared mode
 * the offer has already been shared. Init chooses the mode from the stored shared flag for the
 * offer id. Pressing the invite button opens the social friend window. A response with code 10
 * records the share and switches to Shared mode. RefreshLayout updates the visible buttons after
 * every mode change.
 */
using System;
using UnityEngine;

public class InviteOfferWindow : PaymentOfferWindow
{
	private const int SUCCESS_CODE = 10;

	/// <summary>
	/// The numeric values double as indexes into the purchase buttons: Invite uses 0 and Shared
	/// uses 1.
	/// </summary>
	protected enum InviteOfferMode
	{
		Invite = 0,
		Shared = 1
	}

	[SerializeField]
	private tk2dUIItem _inviteButton;

	protected InviteOfferMode _mode;

	public override void Init(BaseOfferWindowInitData data, Action callback = null)
	{
		base.Init(data, callback);

		// The mode persists between openings because the shared flag is stored per offer id in
		// OfferUserDataHolder.
		_mode = OfferUserDataHolder.IsOfferShared(data.OfferId) ? InviteOfferMode.Shared : InviteOfferMode.Invite;
		RefreshLayout();
	}

	protected override void OnEnable()
	{
		base.OnEnable();
		_inviteButton.OnClickUIItem += OnInviteButtonPressed;
	}

	protected override void OnDisable()
	{
		base.OnDisable();
		_inviteButton.OnClickUIItem -= OnInviteButtonPressed;
	}

	// Invite mode shows the invite button and the first purchase, shared mode the second (shared) purchase.
	protected virtual void RefreshLayout()
	{
		_inviteButton.gameObject.SetActive(_mode == InviteOfferMode.Invite);

		// With a single purchase item the loop is skipped, and the purchase buttons stay as the
		// base window set them.
		if (_itemToPurchase.Length > 1)
		{
			for (var i = 0; i < _itemToPurchase.Length; i++)
			{
				// Shows only the button whose index equals the mode. For example, in Shared mode
				// (1) only button 1 is shown.
				_purchaseButton[i].gameObject.SetActive(i == (int)_mode);
			}
		}
	}

	/// <summary>
	/// Virtual so that subclasses can open the friend window with other mode or source settings.
	/// </summary>
	protected virtual SelectFriendData GetSelectData()
	{
		return new SelectFriendData(SelectFriend.WindowMode.Invite, SelectFriendSource.Offer);
	}

	private void OnInviteButtonPressed(tk2dUIItem obj)
	{
		FriendWindowData friendWindowData = FriendWindowData.GetDummy(GetSelectData());
		AppController.GetInstance().SocialWorker.ShowFriendWindow(friendWindowData, OnInviteFinished);
	}

	private void OnInviteFinished(BaseResponse response)
	{
		// Any code other than 10 leaves the mode and the stored flag unchanged, so the invite
		// button stays visible.
		if (response.Code != SUCCESS_CODE)
		{
			return;
		}

		OfferUserDataHolder.ReportOfferShared(_data.OfferId);
		_mode = InviteOfferMode.Shared;
		RefreshLayout();
	}
}
