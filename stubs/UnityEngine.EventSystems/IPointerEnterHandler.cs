// Stand-in for Unity's UnityEngine.EventSystems.IPointerEnterHandler (engine not rebuilt).
namespace UnityEngine.EventSystems
{
	public interface IPointerEnterHandler : IEventSystemHandler
	{
		void OnPointerEnter(PointerEventData aEventData);
	}
}
