/*
 * Builds the ranked data behind a scrolling mini leaderboard. Friends' progress is wrapped and
 * sorted highest score first, the top three of friends plus player get cup places, and the player
 * is put first. InitArea then rebuilds the area, which reads entries through GetDataObject.
 */
using SocialArea;
using System.Collections.Generic;
using UnityEngine;

public class MiniTopController : ScrollableAreaWithPool
{
    private List<MiniTopPersonData> _data;

    public virtual void RefreshMiniTop(List<FriendProgress> items, SocialProfile player, int score)
    {
        if (_data != null)
        {
            _data.Clear();
        }
        else
        {
            _data = new List<MiniTopPersonData>(_maxCount);
        }

        var count = items.Count;

        for (int i = 0; i < count; i++)
        {
            _data.Add(new MiniTopPersonData(items[i]));
        }

        _data.Sort();

        MiniTopPersonData playerPerson = null;

        if (player != null)
        {
            playerPerson = new MiniTopPersonData(player, score);
        }

        // Places are assigned before the insert at index 0, so the player is listed first whatever
        // its rank.
        ApplyPlaces(playerPerson);

        if (playerPerson != null)
        {
            _data.Insert(0, playerPerson);
        }

        _maxCount = _data.Count;

        InitArea();
    }

    private void ApplyPlaces(MiniTopPersonData player)
    {
        var count = Mathf.Min(_data.Count, 3);
        // GetRange copies references, so the Place values set below land on the entries in _data.
        // For example, friends 500, 400, 300 and player 450 give places 1 to 3 to 500, 450 and
        // 400.
        var miniTopData = _data.GetRange(0, count);

        if (player != null)
        {
            miniTopData.Add(player);
            miniTopData.Sort();
        }

        var amount = Mathf.Min(miniTopData.Count, 3);

        for (int i = 0; i < amount; i++)
        {
            miniTopData[i].Place = i + 1;
        }
    }

    protected override object GetDataObject(int index)
    {
        if (index < _maxCount)
        {
            return new List<PersonDispalyData>{_data[index]};
        }

        return null;
    }
}
