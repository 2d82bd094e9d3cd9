// Stand-in for Unity's UnityEngine.Resources: Load<TextAsset> reads <app dir>/Resources/<path>.json or .txt;
// other asset types come as blank assets.
using System;
using System.IO;

namespace UnityEngine
{
    public static class Resources
    {
        public static T Load<T>(string path) where T : Object => (T)Load(path, typeof(T));

        public static Object Load(string path, Type type)
        {
            string name = Path.GetFileName(path);
            if (type == typeof(TextAsset) || type == typeof(Object))
            {
                string basePath = Path.Combine(AppContext.BaseDirectory, "Resources", path);
                foreach (string ext in new[] { ".json", ".txt" })
                    if (File.Exists(basePath + ext))
                        return new TextAsset(File.ReadAllText(basePath + ext)) { name = name };
                return null;
            }
            // Sprites, textures, ScriptableObjects, GameObjects and components come back as new
            // blank objects for any path, unlike Unity, which returns null when no asset exists at
            // the path.
            if (type == typeof(Sprite)) return Sprite.Blank(name);
            if (type == typeof(Texture2D) || type == typeof(Texture)) return new Texture2D(2, 2) { name = name };
            if (typeof(ScriptableObject).IsAssignableFrom(type) && !type.IsAbstract)
            {
                ScriptableObject asset = ScriptableObject.CreateInstance(type);
                asset.name = name;
                return asset;
            }
            if (type == typeof(GameObject))
            {
                GameObject go = Placeholders.NewBlankObject(name, null);
                return go;
            }
            if (typeof(Component).IsAssignableFrom(type) && !type.IsAbstract)
                return Placeholders.NewBlankObject(name, null).GetComponent(type);
            return null;
        }
    }
}
