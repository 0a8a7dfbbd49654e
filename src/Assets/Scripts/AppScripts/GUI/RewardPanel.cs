/*
 * Fills the fixed set of reward nodes from a list of rewards and hides any node left unused. The
 * parent is then shifted so that the used nodes stay centred.
 */
using System.Collections.Generic;

using UnityEngine;

public class RewardPanel : MonoBehaviour
{
    [SerializeField]
    private BaseRewardNode[] _nodes;

    [SerializeField]
    private Vector3 _nodeOffset;

    [SerializeField]
    private Transform _nodesParent;

    private bool _initalized;

    private Vector3 _defaultParentPosition;

    public void RefreshPanel(List<RewardNodeItem> rewards)
    {
        if (!_initalized)
        {
            // The starting parent position is captured once, so later shifts are always measured
            // from it and do not add up.
            _defaultParentPosition = _nodesParent.localPosition;

            _initalized = true;
        }

        int count = 0;

        foreach (BaseRewardNode node in _nodes)
        {
            node.Deactivate();
        }

        foreach (RewardNodeItem reward in rewards)
        {
            // Rewards beyond the number of nodes are dropped.
            if (count < _nodes.Length)
            {
                _nodes[count].RefreshNode(reward);
                ++count;
            }
        }

        // Half the count of unused nodes; with 5 nodes and 3 rewards it is 1, so the parent moves
        // by one _nodeOffset.
        float offset = (_nodes.Length - count) / 2f;
        _nodesParent.localPosition = _defaultParentPosition + _nodeOffset * offset; 
    }
}
