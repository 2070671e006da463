// Stand-in for Unity's UnityEngine.Touch (engine not rebuilt): one finger on the screen, fed by the host.
namespace UnityEngine
{
	public struct Touch
	{
		public int fingerId { get; set; }
		public Vector2 position { get; set; }
		public TouchPhase phase { get; set; }
	}
}
