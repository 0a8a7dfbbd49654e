/*
 * Row view for the friend list. After the base refresh, it shows one slot object per person in the
 * row and hides the rest.
 */
using UnityEngine;

namespace SelectFriend
{
    public class ScrollableAreaItem : SocialArea.ScrollableAreaNamedPersonItem
    {
        [SerializeField]
        private GameObject[] objects;    

        public override void Refresh(ScrollableAreaPoolItemData data)
        {
            base.Refresh(data);

            // Slot i stays active only if the row has more than i entries, so a row of 2 hides the
            // third slot.
            for (int i = 0; i < objects.Length; ++i)
            {
                objects[i].SetActive(i < _data.Count);
            }
        }
    }
}
