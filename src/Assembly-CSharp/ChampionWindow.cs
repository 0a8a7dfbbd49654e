/*
 * Fills a champion window: Init keeps a close callback, writes the player's name and score, and
 * lists the friends, sorted by their own comparison, one per line; closing with the event runs the
 * base close, then the callback.
 */
using System;
using System.Collections.Generic;
using SocialArea;
using UnityEngine;

public class ChampionWindow : WindowWithClose
{
    [SerializeField]
    private TextMeshController _playerText;

    [SerializeField]
    private TextMeshController _friendsText;

    private Action _onClosed;

    public void Init(Action onClosed, MiniTopPersonData player, MiniTopPersonData[] friends)
    {
        _onClosed = onClosed;

        _playerText.Text = player.Name + ": " + player.Score;
        _playerText.Commit();

        List<MiniTopPersonData> sorted = new List<MiniTopPersonData>(friends);
        // Sorts a copy, so the caller's friends array keeps its order.
        sorted.Sort();
        List<string> lines = new List<string>();
        foreach (MiniTopPersonData friend in sorted)
        {
            lines.Add(friend.Name + ": " + friend.Score);
        }
        _friendsText.Text = string.Join("\n", lines.ToArray());
        _friendsText.Commit();
    }

    protected override void CloseWithEvent()
    {
        base.CloseWithEvent();
        if (_onClosed != null)
        {
            _onClosed();
        }
    }
}
