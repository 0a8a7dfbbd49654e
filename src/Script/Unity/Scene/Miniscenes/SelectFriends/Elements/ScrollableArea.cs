/*
 * Pooled scroll list for the friend selection scene that groups people into rows of PerItemData
 * entries. InitPanel stores the list and sets the row count before InitArea builds the area. The
 * base class then asks GetDataObject for each row's people, and item events from pooled rows are
 * raised again as OnItemEvent with a PersonDisplayData.
 */
using System.Collections.Generic;

namespace SelectFriend
{
    public class ScrollableArea : ScrollableAreaWithPool
    {
        protected List<PersonDisplayData> _data;

        [UnityEngine.SerializeField]
        private int PerItemData = 1;

        public event System.Action<PersonDisplayData> OnItemEvent;

        public void InitPanel(List<PersonDisplayData> data)
        {
            _data = data;

            // Rows are rounded up so a partial last row is kept: 7 people with PerItemData 3 give
            // CeilToInt(2.33) = 3 rows.
            _maxCount = UnityEngine.Mathf.CeilToInt((float)_data.Count / PerItemData);

            InitArea();
        }

        /// <summary>
        /// Returns the slice of people for a row, or null once the row starts past the list. With
        /// PerItemData 3 and 7 people, row 2 starts at 6 and holds only person 6, and row 3 starts
        /// at 9 and yields null.
        /// </summary>
        protected override object GetDataObject(int index)
        {
            int startIndex = PerItemData * index;

            List<SocialArea.PersonDispalyData> result = null;

            if (startIndex < _data.Count)
            {
                result = new List<SocialArea.PersonDispalyData> { _data[startIndex] };

                for(int i = 1; i < PerItemData; ++i)
                {
                    int dataIndex = startIndex + i;

                    if (dataIndex < _data.Count)
                    {
                        result.Add(_data[dataIndex]);
                    }
                }
            }
            return result;
        }



        protected override void OnPoolItemEvent(object obj)
        {
            if (OnItemEvent != null)
            {
                // An object that is not a PersonDisplayData reaches the handlers as null.
                PersonDisplayData friend = obj as PersonDisplayData;
                OnItemEvent(friend);
            }
        }
    }
}
