// Stand-in for Unity's UnityEngine.TouchScreenKeyboard and TouchScreenKeyboardType: no on-screen keyboard here.
namespace UnityEngine
{
    public enum TouchScreenKeyboardType
    {
        Default = 0,
        EmailAddress = 7,
    }

    public class TouchScreenKeyboard
    {
        private readonly string _text;
        private readonly TouchScreenKeyboardType _type;

        private TouchScreenKeyboard(string text, TouchScreenKeyboardType type)
        {
            _text = text;
            _type = type;
        }

        /// <summary>Returns a keyboard object; nothing is shown.</summary>
        public static TouchScreenKeyboard Open(string text, TouchScreenKeyboardType keyboardType, bool autocorrection,
            bool multiline, bool secure)
            => new TouchScreenKeyboard(text, keyboardType);
    }
}
