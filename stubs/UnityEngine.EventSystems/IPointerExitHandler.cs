// Stand-in for Unity's UnityEngine.EventSystems.IPointerExitHandler (engine not rebuilt).
namespace UnityEngine.EventSystems
{
	public interface IPointerExitHandler : IEventSystemHandler
	{
		void OnPointerExit(PointerEventData aEventData);
	}
}
