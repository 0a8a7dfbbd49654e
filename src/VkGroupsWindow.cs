using System;
using UnityEngine;

/// <summary>
/// Settings' VK window: a button for each of the game's VK groups opens that group.
/// </summary>
public class VkGroupsWindow : WindowWithClose
{
    private const string VK_GAME_GROUP_LINK = "http://vk.com/mermaidgame";

    [SerializeField]
    private tk2dUIItem[] _groupButtons;

    [SerializeField]
    private string[] _groupLinks = { VK_GAME_GROUP_LINK };

    public void Init()
    {
        for (int i = 0; i < _groupButtons.Length; i++)
        {
            _groupButtons[i].gameObject.SetActive(i < _groupLinks.Length);
        }
    }

    protected override void OnEnable()
    {
        base.OnEnable();
        foreach (tk2dUIItem button in _groupButtons)
        {
            button.OnClickUIItem += OnGroupButtonPressed;
        }
    }

    protected override void OnDisable()
    {
        base.OnDisable();
        foreach (tk2dUIItem button in _groupButtons)
        {
            button.OnClickUIItem -= OnGroupButtonPressed;
        }
    }

    private void OnGroupButtonPressed(tk2dUIItem button)
    {
        int index = Array.IndexOf(_groupButtons, button);
        if (index >= 0 && index < _groupLinks.Length)
        {
            Application.OpenURL(_groupLinks[index]);
        }
    }
}
