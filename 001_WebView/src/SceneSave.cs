/*
 * Shared slot for a scene name; SceneTransitions.ExitSceneTo writes the active scene's name into
 * it.
 */
using UnityEngine;

public static class SceneSave
{
	public static string lastLoadedScene;
}
