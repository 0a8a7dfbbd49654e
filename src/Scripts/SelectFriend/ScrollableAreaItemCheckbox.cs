namespace SelectFriend
{
    using System.Collections.Generic;
    using UnityEngine;

    /// <summary>
    /// Pool item for one or two checkboxed controls with user data.
    /// </summary>
    public class ScrollableAreaItemCheckbox : ScrollableAreaItem
    {
        /// <summary>
        /// Contains checkbox references.
        /// </summary>
        [SerializeField]
        private List<tk2dUIToggleControl> _checkboxes;

        /// <summary>
        /// Refreshes item on new data.
        /// </summary>
        /// <param name="data">
        /// Data.
        /// </param>
        public override void Refresh(ScrollableAreaPoolItemData data)
        {
            base.Refresh(data);

            // Data entries beyond the number of checkboxes are not displayed.
            for (int i = 0; i < _data.Count; i++)
            {
                if (i < _checkboxes.Count)
                {
                    _checkboxes[i].IsOn = (_data[i] as PersonDisplayData).Selected;
                }
            }
        }

        /// <summary>
        /// Subscribes to events.
        /// </summary>
        protected override void OnEnable()
        {
            base.OnEnable();

            for (int i = 0; i < _checkboxes.Count; i++)
            {
                // OnDisable removes this same handler, so repeated enable and disable never stack
                // subscriptions.
                _checkboxes[i].uiItem.OnClickUIItem += this.OnUIItemPressed;
            }
        }

        /// <summary>
        /// Unsubscribes from events.
        /// </summary>
        protected override void OnDisable()
        {
            base.OnDisable();

            for (int i = 0; i < _checkboxes.Count; i++)
            {
                _checkboxes[i].uiItem.OnClickUIItem -= this.OnUIItemPressed;
            }
        }

        /// <summary>
        /// The checkbox index doubles as the data index. Selected is updated from IsOn before the
        /// event fires, so listeners read the new state.
        /// </summary>
        private void OnUIItemPressed(tk2dUIItem obj)
        {
            var item = obj.GetComponent<tk2dUIToggleControl>();

            var index = _checkboxes.IndexOf(item);
            (_data[index] as PersonDisplayData).Selected = item.IsOn;

            this.FirePoolItemEvent(_data[index]);
        }
    }
}
