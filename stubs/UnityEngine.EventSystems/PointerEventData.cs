// Stand-in for Unity's UnityEngine.EventSystems.PointerEventData (engine not rebuilt): data of a pointer (touch or mouse) event.
namespace UnityEngine.EventSystems
{
	public class PointerEventData : BaseEventData
	{
		public PointerEventData(EventSystem aEventSystem) : base(aEventSystem)
		{
		}

		public int pointerId { get; set; } = -1;
		public Vector2 position { get; set; }
		public Vector2 delta { get; set; }
		public Vector2 pressPosition { get; set; }
		public bool dragging { get; set; }
		public GameObject pointerEnter { get; set; }
		public GameObject pointerPress { get; set; }
		public GameObject pointerDrag { get; set; }
		internal bool eligibleForClick { get; set; }
	}
}
