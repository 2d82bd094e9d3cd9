// Stand-in for Unity's UnityEngine.TextAsset: a text file asset.
namespace UnityEngine
{
    public class TextAsset : Object
    {
        private readonly string _text;

        public TextAsset() : this(string.Empty) { }

        public TextAsset(string text) { _text = text ?? string.Empty; }

        public string text => _text;

        public override string ToString() => _text;
    }
}
