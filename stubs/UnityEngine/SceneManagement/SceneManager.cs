// Stand-in for Unity's UnityEngine.SceneManagement.SceneManager (engine not rebuilt): loads a scene at the end of the frame: the objects
// not kept by DontDestroyOnLoad go, the scene's description Resources/Scenes/<name>.json (if any) comes, then sceneLoaded.
using System.Collections.Generic;
using System.IO;
using UnityEngine.Events;

namespace UnityEngine.SceneManagement
{
	public static class SceneManager
	{
		internal static Scene s_ActiveScene = new Scene(string.Empty);
		private static string s_PendingScene;
		private static readonly List<AsyncOperation> s_PendingOperations = new List<AsyncOperation>();

		public static event UnityAction<Scene, LoadSceneMode> sceneLoaded;

		public static Scene GetActiveScene()
		{
			return s_ActiveScene;
		}

		public static void LoadScene(string aSceneName)
		{
			s_PendingScene = Path.GetFileNameWithoutExtension(aSceneName);
		}

		public static AsyncOperation LoadSceneAsync(string aSceneName)
		{
			LoadScene(aSceneName);
			AsyncOperation operation = new AsyncOperation();
			s_PendingOperations.Add(operation);
			return operation;
		}

		// Called by EngineLoop at the end of a frame; true if a scene was loaded.
		internal static bool LoadPending()
		{
			if (s_PendingScene == null)
			{
				return false;
			}
			string name = s_PendingScene;
			s_PendingScene = null;
			foreach (GameObject root in new List<GameObject>(EngineLoop.RootObjects))
			{
				if (!root.m_DontDestroyOnLoad)
				{
					root.DestroyNow();
				}
			}
			s_ActiveScene = new Scene(name);
			string file = Path.Combine(Resources.RootPath, "Scenes", name + ".json");
			if (File.Exists(file))
			{
				ResourceLoader.LoadScene(file);
			}
			foreach (AsyncOperation operation in s_PendingOperations)
			{
				operation.isDone = true;
			}
			s_PendingOperations.Clear();
			UnityAction<Scene, LoadSceneMode> handler = sceneLoaded;
			if (handler != null)
			{
				handler(s_ActiveScene, LoadSceneMode.Single);
			}
			return true;
		}

		internal static void ResetState()
		{
			s_ActiveScene = new Scene(string.Empty);
			s_PendingScene = null;
			s_PendingOperations.Clear();
			sceneLoaded = null;
		}
	}
}
