/*
 * Shows the reward's quantity only when it is above 1 and the type is not Steps. Coins show the
 * bare number at their own position, while other types show it with an "x" prefix.
 */
using UnityEngine;
using System.Text;

public class RewardNodePurchase : BaseRewardNode
{
    [SerializeField]
    private Vector3 _simpleTextPosition;

    [SerializeField]
    private Vector3 _coinsTextPosition;

    public override void RefreshNode(RewardNodeItem item)
    {
        base.RefreshNode(item);

        // A quantity of 3 of a non-coin type shows "x3"; a quantity of 1 hides the text.
        if (item.Quantity > 1 && item.Type != RewardType.Steps)
        {
            _quantityMesh.gameObject.SetActive(true);

            StringBuilder text = new StringBuilder();

            if (item.Type == RewardType.Coins)
            {
                _quantityMesh.transform.localPosition = _coinsTextPosition;
            }
            else
            {
                _quantityMesh.transform.localPosition = _simpleTextPosition;
                text.Append("x");
            }

            text.Append(item.Quantity.ToString());
            _quantityMesh.SetText(text.ToString());
        }
        else
        {
            _quantityMesh.gameObject.SetActive(false);
        }
    }
}
