// Stand-in for Unity's UnityEngine.EventSystems.RaycastResult (engine not rebuilt): one object hit by a UI raycast.
namespace UnityEngine.EventSystems
{
	public struct RaycastResult
	{
		public GameObject gameObject { get; set; }
		public float distance;
		public int index;
		public int depth;
		public Vector2 screenPosition;

		public bool isValid
		{
			get { return gameObject != null; }
		}
	}
}
