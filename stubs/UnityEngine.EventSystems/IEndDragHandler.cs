// Stand-in for Unity's UnityEngine.EventSystems.IEndDragHandler (engine not rebuilt).
namespace UnityEngine.EventSystems
{
	public interface IEndDragHandler : IEventSystemHandler
	{
		void OnEndDrag(PointerEventData aEventData);
	}
}
