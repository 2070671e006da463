// Stand-in for Unity's UnityEngine.SkinnedMeshRenderer (engine not rebuilt).
namespace UnityEngine
{
	public class SkinnedMeshRenderer : Renderer
	{
	}
}
