// Stand-in for Unity's UnityEngine.SceneManagement.Scene (engine not rebuilt): a loaded scene, known by name.
namespace UnityEngine.SceneManagement
{
	public struct Scene
	{
		internal Scene(string aName)
		{
			name = aName;
		}

		public string name { get; private set; }
	}
}
