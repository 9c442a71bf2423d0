// Stand-in for the Unity engine, not Unity itself: scene loading through builders that the host
// registers under the scenes' names.
using System;
using System.Collections.Generic;

namespace UnityEngine.SceneManagement
{
	public struct Scene
	{
		public string name;
	}

	public static class SceneManager
	{
		/// <summary>
		/// The host's builders of the scenes in the build, by name.
		/// </summary>
		public static readonly Dictionary<string, Action> scenes = new Dictionary<string, Action>();
		private static Scene activeScene;

		public static Scene GetActiveScene()
		{
			return SceneManager.activeScene;
		}

		/// <summary>
		/// Ends the current scene, destroying its objects, and builds the named one.
		/// </summary>
		public static void LoadScene(string sceneName)
		{
			bool inBuild = SceneManager.scenes.ContainsKey(sceneName);
			if (!inBuild)
			{
				Debug.LogError("Scene '" + sceneName + "' couldn't be loaded: it is not in the build");
				return;
			}
			foreach (GameObject obj in Player.objects.ToArray())
			{
				Object.DestroyNow(obj);
			}
			SceneManager.activeScene.name = sceneName;
			SceneManager.scenes[sceneName]();
		}
	}
}
