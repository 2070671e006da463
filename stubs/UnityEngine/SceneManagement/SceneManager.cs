// Stand-in for Unity's UnityEngine.SceneManagement.SceneManager (engine not rebuilt): which scene is active; loading comes with a later issue.
namespace UnityEngine.SceneManagement
{
	public static class SceneManager
	{
		internal static Scene s_ActiveScene = new Scene(string.Empty);

		public static Scene GetActiveScene()
		{
			return s_ActiveScene;
		}
	}
}
