// Stand-in for Unity's UnityEngine.EventSystems.IPointerUpHandler (engine not rebuilt).
namespace UnityEngine.EventSystems
{
	public interface IPointerUpHandler : IEventSystemHandler
	{
		void OnPointerUp(PointerEventData aEventData);
	}
}
