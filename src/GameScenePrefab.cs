/*
 * Declares a singleton component type with no members of its own.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class GameScenePrefab : Singleton<GameScenePrefab>
{

}
