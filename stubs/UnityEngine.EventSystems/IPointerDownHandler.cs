// Stand-in for Unity's UnityEngine.EventSystems.IPointerDownHandler (engine not rebuilt).
namespace UnityEngine.EventSystems
{
	public interface IPointerDownHandler : IEventSystemHandler
	{
		void OnPointerDown(PointerEventData aEventData);
	}
}
