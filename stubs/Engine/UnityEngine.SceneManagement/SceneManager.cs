// Stand-in for Unity's UnityEngine.SceneManagement.SceneManager: no scene files here; a scene is a builder
// callback registered under its name.
using System;
using System.Collections.Generic;

namespace UnityEngine.SceneManagement
{
    public static class SceneManager
    {
        private static readonly Dictionary<string, Action> Builders = new Dictionary<string, Action>();

        /// <summary>Registers the code that builds the scene of that name (not a Unity member).</summary>
        public static void RegisterScene(string name, Action build) => Builders[name] = build;

        /// <summary>Destroys every object not marked DontDestroyOnLoad, then runs the scene's builder.</summary>
        public static void LoadScene(string sceneName)
        {
            if (sceneName == null || !Builders.TryGetValue(sceneName, out Action build))
            {
                Debug.LogError("Scene '" + sceneName + "' couldn't be loaded: no builder is registered for it.");
                return;
            }
            SceneLoading.UnloadCurrent();
            try
            {
                build();
            }
            catch (Exception e)
            {
                Debug.LogException(e);
            }
        }
    }
}
