/*
 * A win screen that shows the stars and points of an EndBattleResult and reports the player's
 * choice, Next or Close, through the callback passed to Init. Init has to run before a button
 * press for the choice to reach anyone.
 */
using System;
using UnityEngine;

public class WinWindowSpecial : WindowWithClose
{
    [SerializeField]
    private tk2dUIItem _nextButton;

    [SerializeField]
    private tk2dSprite[] _stars;

    [SerializeField]
    private TextMeshController _scoreText;

    private Action<LevelWinWindowResult> _callback;

    public void Init(Action<LevelWinWindowResult> callback, EndBattleResult result)
    {
        _callback = callback;
        for (int i = 0; i < _stars.Length; i++)
        {
            // Stars fill from the left: with three sprites and Stars = 2, sprites 0 and 1 are full
            // and sprite 2 is empty.
            _stars[i].SetSprite(i < result.levelWinData.Stars ? "star_full" : "star_empty");
        }
        _scoreText.Text = result.levelWinData.Points.ToString();
        _scoreText.Commit();
    }

    protected override void OnEnable()
    {
        base.OnEnable();
        _nextButton.OnClickUIItem += OnNextButtonPressed;
    }

    protected override void OnDisable()
    {
        base.OnDisable();
        _nextButton.OnClickUIItem -= OnNextButtonPressed;
    }

    private void OnNextButtonPressed(tk2dUIItem obj)
    {
        Close(LevelWinWindowResult.Next);
    }

    protected override void tk2dOnCloseButtonPressed(tk2dUIItem item)
    {
        Close(LevelWinWindowResult.Close);
    }

    private void Close(LevelWinWindowResult result)
    {
        OnWindowClose();
        // With no callback set, the press only closes the window.
        if (_callback != null)
        {
            _callback(result);
        }
    }
}
