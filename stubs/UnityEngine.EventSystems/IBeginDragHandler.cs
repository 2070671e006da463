// Stand-in for Unity's UnityEngine.EventSystems.IBeginDragHandler (engine not rebuilt).
namespace UnityEngine.EventSystems
{
	public interface IBeginDragHandler : IEventSystemHandler
	{
		void OnBeginDrag(PointerEventData aEventData);
	}
}
