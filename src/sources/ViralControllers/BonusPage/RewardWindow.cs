/*
 * Shows a list of rewards on one of two panels and hides the other. Exactly one reward uses the
 * single panel, and any other count, zero included, uses the multiple panel.
 */
using UnityEngine;
using System.Collections.Generic;

public class RewardWindow : WindowWithClose
{
    [SerializeField]
    protected RewardPanel _singlePanel;

    [SerializeField]
    protected RewardPanel _multiplePanel;

    public virtual void Initialze(List<RewardNodeItem> rewards)
    {
        if (rewards.Count == 1)
        {
            _singlePanel.gameObject.SetActive(true);
            _multiplePanel.gameObject.SetActive(false);

            _singlePanel.RefreshPanel(rewards);
        }
        else
        {
            _singlePanel.gameObject.SetActive(false);
            _multiplePanel.gameObject.SetActive(true);

            _multiplePanel.RefreshPanel(rewards);
        }
    }
}
