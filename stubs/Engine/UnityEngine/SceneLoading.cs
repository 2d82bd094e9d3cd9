// Part of the Unity engine stand-in: unloading the current scene for SceneManager.LoadScene.
namespace UnityEngine
{
    internal static class SceneLoading
    {
        /// <summary>Destroys now every root object not marked DontDestroyOnLoad (with its children).</summary>
        internal static void UnloadCurrent() => Lifecycle.DestroyAll(false);
    }
}
