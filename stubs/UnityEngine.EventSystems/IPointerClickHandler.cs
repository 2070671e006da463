// Stand-in for Unity's UnityEngine.EventSystems.IPointerClickHandler (engine not rebuilt).
namespace UnityEngine.EventSystems
{
	public interface IPointerClickHandler : IEventSystemHandler
	{
		void OnPointerClick(PointerEventData aEventData);
	}
}
