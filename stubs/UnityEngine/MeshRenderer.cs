// Stand-in for Unity's UnityEngine.MeshRenderer (engine not rebuilt).
namespace UnityEngine
{
	public class MeshRenderer : Renderer
	{
	}
}
