// Stand-in for Unity's UnityEngine.EventSystems.ISubmitHandler (engine not rebuilt).
namespace UnityEngine.EventSystems
{
	public interface ISubmitHandler : IEventSystemHandler
	{
		void OnSubmit(BaseEventData aEventData);
	}
}
