// Stand-in for Unity's UnityEngine.Collider (engine not rebuilt): what a ray can hit; no geometry.
namespace UnityEngine
{
	public class Collider : Component
	{
		public bool enabled { get; set; } = true;

		public Bounds bounds
		{
			get { return new Bounds(transform.position, Vector3.zero); }
		}
	}
}
