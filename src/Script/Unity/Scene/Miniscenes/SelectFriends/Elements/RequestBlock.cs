/*
 * Fills a request panel for the friend selection scene. Refresh maps the window mode to an amount,
 * an icon sprite and a localized message, then pushes all three to the serialized UI parts.
 */
using UnityEngine;

namespace SelectFriend
{
    public class RequestBlock : MonoBehaviour
    {
        [SerializeField]
        private TextWithSpriteFormatter _quantityFormatter;

        [SerializeField]
        private tk2dSprite _icon;

        [SerializeField]
        private TextMeshController _message;

        /// <summary>
        /// Example: WindowMode.Moves sets the icon to "icon_moves", the amount text to "+5" and the
        /// steps message. Any mode other than Lives, Moves and Time logs an error and still applies
        /// the starting values: count 0 gives "+0", the sprite name stays empty and the message
        /// uses ActionWindowHeader.
        /// </summary>
        public void Refresh(WindowMode mode)
        {
            int count = 0;
            string spriteName = string.Empty;
            LangElement lang = LangElement.ActionWindowHeader;

            switch (mode)
            {
                case WindowMode.Lives:
                    {
                        count = 1;
                        spriteName = "icon_pearl";
                        lang = LangElement.SelectFriendWindowPearl;
                    }break;
                case WindowMode.Moves:
                    {
                        count = 5;
                        spriteName = "icon_moves";
                        lang = LangElement.SelectFriendWindowSteps;
                    }break;

                case WindowMode.Time:
                    {
                        count = 15;
                        spriteName = "icon_time";
                        lang = LangElement.SelectFriendWindowTime;
                    } break;

                default:
                    {
                        UnityEngine.Debug.LogError("error!");
                    }break;
            }

            _icon.SetSprite(spriteName);
            _quantityFormatter.SetText("+" + count.ToString());
            _message.Text = LangManager.GetText(lang);
            _message.Commit();
        }
    }
}
