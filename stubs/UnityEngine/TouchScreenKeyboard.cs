// Stand-in for the Unity engine's TouchScreenKeyboard: there is no device keyboard here. Open gives a keyboard
// that holds the text; a test types by setting text and finishes by setting done (or dismisses with active = false).
namespace UnityEngine
{
    public class TouchScreenKeyboard
    {
        public static bool hideInput { get; set; }

        /// <summary>The keyboard opened last, for a test to type on.</summary>
        public static TouchScreenKeyboard LastOpened { get; private set; }

        public string text { get; set; }

        public bool active { get; set; }

        public bool done { get; set; }

        private TouchScreenKeyboard(string text)
        {
            this.text = text ?? "";
            active = true;
        }

        public static TouchScreenKeyboard Open(string text)
        {
            LastOpened = new TouchScreenKeyboard(text);
            return LastOpened;
        }
    }
}
