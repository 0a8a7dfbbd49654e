/*
 * Adds name text to each person slot, shortened until it fits MaxTextSize.
 */
using UnityEngine;

namespace SocialArea
{
    public class ScrollableAreaNamedPersonItem : ScrollableAreaPersonItem
    {
        [SerializeField]
        protected TextMeshController[] _nameTextMesh;
	
        [SerializeField]
        private int MaxTextSize = 100;
        protected override void RefreshTexts(PersonDispalyData data, int index)
        {
            base.RefreshTexts(data, index);

            ApplyName(data, index);
        }

        protected void ApplyName(PersonDispalyData data, int index)
        {
            if (!string.IsNullOrEmpty(data.Name))
            {
                string truncatedText = data.Name;

                // Drops one character at a time until the measured width is at most MaxTextSize.
                // An empty or null name leaves the slot's previous text in place.
                while (_nameTextMesh[index].WidthText(truncatedText) > MaxTextSize)
                {
                    truncatedText = truncatedText.Substring(0, truncatedText.Length - 1);
                }

                _nameTextMesh[index].SetText(truncatedText);
            }
        }
    }
}
