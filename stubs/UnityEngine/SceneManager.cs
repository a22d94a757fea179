// Stand-in for Unity's SceneManager: scenes are engine assets and are not written here, so every scene is
// empty; loading one destroys the objects of the scene before, all but those kept by DontDestroyOnLoad.
using System.Collections.Generic;

namespace UnityEngine.SceneManagement
{
	public static class SceneManager
	{
		public static void LoadScene(string sceneName)
		{
			foreach (GameObject root in new List<GameObject>(Engine.RootObjects))
			{
				if (!root.keptOnLoad_)
					Object.Destroy(root);
			}
		}
	}
}
