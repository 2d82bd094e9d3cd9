using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// The host's part of the start: the scene "GameMobile" holds the application's life cycle, whose
/// prefab fields come as blank placeholders; the frame loop then runs until the application quits.
/// </summary>
public static class Program
{
    public const string SCENE_NAME = "GameMobile";

    public static void Main()
    {
        SceneManager.RegisterScene(SCENE_NAME, BuildScene);
        SceneManager.LoadScene(SCENE_NAME);
        EngineLoop.Run();
    }

    public static void BuildScene()
    {
        new GameObject("AppLifeCycleMobile").AddComponent<AppLifeCycleMobile>();
    }
}
