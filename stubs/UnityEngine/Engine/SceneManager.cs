// Stand-in for the Unity engine: SceneManager. Scenes are not files here: loading one clears the scene
// (every game object not kept by DontDestroyOnLoad goes) and asks the host to build the scene's objects.
using System;

namespace UnityEngine.SceneManagement
{
	public static class SceneManager
	{
		// the index of the scene last loaded (0, the first scene, at start)
		public static int loadedSceneIndex;

		// set by the host: makes the game objects of the scene with this index (e.g. the one holding MainLoop)
		public static Action<int> buildScene;

		public static void LoadScene(int sceneBuildIndex)
		{
			foreach (GameObject go in GameObject.scene.ToArray())
			{
				if (!go.destroyed && (object)go.transform.parent == null && !go.keepOnLoad) Object.Destroy(go);
			}
			loadedSceneIndex = sceneBuildIndex;
			if (buildScene != null) buildScene(sceneBuildIndex);
		}
	}
}
