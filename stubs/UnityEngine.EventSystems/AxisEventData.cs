// Stand-in for Unity's UnityEngine.EventSystems.AxisEventData (engine not rebuilt): data of a move (arrow keys, pad) event.
namespace UnityEngine.EventSystems
{
	public class AxisEventData : BaseEventData
	{
		public AxisEventData(EventSystem aEventSystem) : base(aEventSystem)
		{
		}

		public Vector2 moveVector { get; set; }
		public MoveDirection moveDir { get; set; } = MoveDirection.None;
	}
}
