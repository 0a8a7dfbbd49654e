/*
 * Extends a named person item of a scroll area with a score text and a cup sprite for entries
 * carrying MiniTopPersonData. Each slot's text and sprite are chosen by index from parallel
 * arrays.
 */
using UnityEngine;

namespace SocialArea
{
    public class ScrollableMiniTopItem : ScrollableAreaNamedPersonItem
    {
        [SerializeField]
        private TextMeshController[] _scoreTextMesh;

        [SerializeField]
        private tk2dSprite[] _placeSprite;

        protected override void RefreshTexts(PersonDispalyData data, int index)
        {
            base.RefreshTexts(data, index);

            var miniTopData = data as MiniTopPersonData;

            // Other data types leave the score text and cup of this slot untouched.
            if (miniTopData != null)
            {
                // The index must be within both arrays.
                _scoreTextMesh[index].Text = miniTopData.Score.ToString();
                _scoreTextMesh[index].Commit();

                ApplyPlace(miniTopData, index);
            }
        }

        private void ApplyPlace(MiniTopPersonData miniTopData, int index)
        {
            // Place stays 0 for entries outside the top three, which hides the cup; places 1 to 3
            // pick cup_01 to cup_03.
            if (miniTopData.Place > 0)
            {
                _placeSprite[index].gameObject.SetActive(true);
                switch (miniTopData.Place)
                {
                    case 1:
                        {
                            _placeSprite[index].SetSprite("cup_01");
                            break;
                        }
                    case 2:
                        {
                            _placeSprite[index].SetSprite("cup_02");
                            break;
                        }
                    case 3:
                        {
                            _placeSprite[index].SetSprite("cup_03");
                            break;
                        }
                }
            }
            else
            {
                _placeSprite[index].gameObject.SetActive(false);
            }
        }
    }
}
