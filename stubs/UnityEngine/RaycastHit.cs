// Stand-in for Unity's UnityEngine.RaycastHit (engine not rebuilt): the collider a ray hit.
namespace UnityEngine
{
	public struct RaycastHit
	{
		public Collider collider { get; internal set; }
		public Vector3 point { get; internal set; }
		public Transform transform
		{
			get { return collider != null ? collider.transform : null; }
		}
	}
}
