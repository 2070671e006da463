// Stand-in for Unity's UnityEngine.EventSystems.IEventSystemHandler (engine not rebuilt): base of the UI event handler interfaces.
namespace UnityEngine.EventSystems
{
	public interface IEventSystemHandler
	{
	}
}
