// Stand-in for Unity's UnityEngine.EventSystems.IDragHandler (engine not rebuilt).
namespace UnityEngine.EventSystems
{
	public interface IDragHandler : IEventSystemHandler
	{
		void OnDrag(PointerEventData aEventData);
	}
}
