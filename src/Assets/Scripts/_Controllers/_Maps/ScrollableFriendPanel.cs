/*
 * A scrolling friends panel for the map. Initailze builds the row data: the current player first,
 * flagged as the player, then the app friends from SocialWorker. It sets the row count from that
 * list, and hides the panel when the list is empty. The pooled scroll base then asks GetDataObject
 * for each index as it fills its rows.
 */
using System.Collections.Generic;
using SocialArea;

public class ScrollableFriendPanel : ScrollableAreaWithPool
{
    private List<PersonDispalyData> _data;

    public void Initailze()
    {
        _data = new List<PersonDispalyData>();

        SocialWorker socialWorker = AppController.GetInstance().SocialWorker;
        // When not logged in, the list stays empty and the panel is hidden.
        if (socialWorker != null && socialWorker.IsLogined())
        {
            SocialProfile player = socialWorker.GetCurrentSocialProfile();
            if (player != null)
            {
                _data.Add(new PersonDispalyData(player) { IsPlayer = true });
            }

            foreach (SocialProfile friend in socialWorker.Get50AppFriends())
            {
                _data.Add(new PersonDispalyData(friend));
            }
        }

        _maxCount = _data.Count;
        gameObject.SetActive(_maxCount > 0);

        if (_maxCount > 0)
        {
            // The area is set up only when there is at least one row.
            InitArea();
        }
    }

    protected override object GetDataObject(int index)
    {
        if (index < _maxCount)
        {
            // Each index yields a one-element list holding that person. Indexes at or past the
            // count yield null.
            return new List<PersonDispalyData> { _data[index] };
        }

        return null;
    }
}
