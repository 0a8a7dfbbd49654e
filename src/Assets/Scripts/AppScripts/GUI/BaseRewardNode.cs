/*
 * Shows one reward: RefreshNode activates the node and picks the icon from the reward type,
 * subclasses add the quantity text, and Deactivate hides the node.
 */
using UnityEngine;

public class BaseRewardNode : MonoBehaviour
{
    [SerializeField]
    protected TextMeshController _quantityMesh;

    [SerializeField]
    protected tk2dBaseSprite _icon;

    public virtual void RefreshNode(RewardNodeItem item)
    {
        gameObject.SetActive(true);
        _icon.SetSprite(SpriteHelper.GetRewardSpriteName(item.Type));
    }

    public void Deactivate()
    {
        gameObject.SetActive(false);
    }
}
