// Stand-in for Unity's UnityEngine.Events.UnityAction (engine not rebuilt): a listener of a UnityEvent.
namespace UnityEngine.Events
{
	public delegate void UnityAction();
}
