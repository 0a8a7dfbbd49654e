/*
 * Shows a reward node as a single-coin icon, with the quantity and the localized coins word in the
 * current language's font.
 */
using UnityEngine;

public class SingleCoinRewardNode : BaseRewardNode {
	public override void RefreshNode (RewardNodeItem item)
	{
		gameObject.SetActive( true );
		_icon.SetSprite( "coin_reward_single" );
		_quantityMesh.ChangeFont( LangManager.GetCurrentFont() );
		_quantityMesh.SetText( string.Format( "{0} {1}", item.Quantity, LangManager.GetText(LangElement.Coins) ) );
	}
}
