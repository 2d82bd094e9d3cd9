// Stand-in for Unity's UnityEngine.Sprite: a rectangle of a texture.
namespace UnityEngine
{
    public class Sprite : Object
    {
        private Texture2D _texture;
        private Rect _rect;
        private Vector2 _pivot;

        protected Sprite() { }

        public Rect rect => _rect;

        public Texture2D texture => _texture;

        /// <summary>
        /// Returns the pivot as passed to Create, normalized, unlike Unity, which gives it in
        /// pixels.
        /// </summary>
        public Vector2 pivot => _pivot;

        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot)
            => new Sprite { _texture = texture, _rect = rect, _pivot = pivot, name = texture != null ? texture.name : "Sprite" };

        internal static Sprite Blank(string name)
        {
            var tex = new Texture2D(2, 2) { name = name };
            Sprite s = Create(tex, new Rect(0f, 0f, 2f, 2f), new Vector2(0.5f, 0.5f));
            s.name = name;
            return s;
        }
    }
}
