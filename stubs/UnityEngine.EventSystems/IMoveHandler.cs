// Stand-in for Unity's UnityEngine.EventSystems.IMoveHandler (engine not rebuilt).
namespace UnityEngine.EventSystems
{
	public interface IMoveHandler : IEventSystemHandler
	{
		void OnMove(AxisEventData aEventData);
	}
}
