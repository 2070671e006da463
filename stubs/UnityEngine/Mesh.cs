// Stand-in for Unity's UnityEngine.Mesh (engine not rebuilt): a placeholder mesh asset.
namespace UnityEngine
{
	public sealed class Mesh : Object
	{
	}
}
