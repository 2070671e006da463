// Stand-in for Unity's UnityEngine.EventSystems.ICancelHandler (engine not rebuilt).
namespace UnityEngine.EventSystems
{
	public interface ICancelHandler : IEventSystemHandler
	{
		void OnCancel(BaseEventData aEventData);
	}
}
