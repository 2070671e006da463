// Stand-in for Unity's UnityEngine.SceneManagement.LoadSceneMode (engine not rebuilt): a loaded scene replaces the others or is added.
namespace UnityEngine.SceneManagement
{
	public enum LoadSceneMode
	{
		Single = 0,
		Additive = 1
	}
}
