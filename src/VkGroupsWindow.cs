/*
 * Shows buttons for VK groups, matched by array position to _groupLinks and _groupIds. When the
 * player is logged in, Init asks VK whether they belong to each group, and OnMemberAnswer marks
 * each yes in _isMember. A press tries to join a group not yet confirmed, and otherwise opens its
 * link.
 */
using System;
using IntegrationData.HttpUtils;
using JsonObject;
using UnityEngine;

public class VkGroupsWindow : WindowWithClose
{
    private const string VK_GAME_GROUP_LINK = "http://vk.com/mermaidgame";
    private const string VK_GAME_GROUP_ID = "71036477";

    [SerializeField]
    private tk2dUIItem[] _groupButtons;

    [SerializeField]
    private string[] _groupLinks = { VK_GAME_GROUP_LINK };

    [SerializeField]
    private string[] _groupIds = { VK_GAME_GROUP_ID };

    private VKMobileAdapter _vk;
    private bool[] _isMember;

    public void Init()
    {
        _vk = Integration.IsLogined() ? Integration.GetVkModileAdapter() : null;
        _isMember = new bool[_groupIds.Length];
        for (int i = 0; i < _groupButtons.Length; i++)
        {
            // Only buttons with a link at their index are shown, so three buttons and one link
            // show just the first.
            _groupButtons[i].gameObject.SetActive(i < _groupLinks.Length);
        }
        for (int i = 0; i < _groupIds.Length && _vk != null; i++)
        {
            // The copy lets each callback keep its own index instead of the loop's final value.
            int index = i;
            _vk.PerformIsMember(_groupIds[i], response => OnMemberAnswer(index, response));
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
        // Joining is also chosen while the membership answer is still pending. Once membership is
        // confirmed, or without VK, the press opens the link.
        if (_vk != null && index >= 0 && index < _isMember.Length && !_isMember[index])
        {
            _vk.PerformJoinGroup(_groupIds[index], response => OnMemberAnswer(index, response));
        }
        else if (index >= 0 && index < _groupLinks.Length)
        {
            Application.OpenURL(_groupLinks[index]);
        }
    }

    // groups.isMember and groups.join both answer {"response":1} when the player is in the group.
    private void OnMemberAnswer(int index, HttpResponse response)
    {
        // A failed or different answer leaves the flag as it was, and nothing sets it back to
        // false.
        if (response.Type == HttpResponseType.Success && new JSON(response.www.text).ToInt("response") == 1)
        {
            _isMember[index] = true;
        }
    }
}
