// Stand-in for Unity's UnityEngine.MeshFilter (engine not rebuilt): holds the mesh of a renderer.
namespace UnityEngine
{
	public sealed class MeshFilter : Component
	{
		public Mesh mesh { get; set; }
	}
}
