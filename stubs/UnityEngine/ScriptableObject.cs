// Stand-in for Unity's UnityEngine.ScriptableObject (engine not rebuilt): a data asset object.
namespace UnityEngine
{
	public class ScriptableObject : Object
	{
	}
}
