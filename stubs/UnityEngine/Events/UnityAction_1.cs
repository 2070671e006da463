// Stand-in for Unity's UnityEngine.Events.UnityAction<T0> (engine not rebuilt): a listener of a UnityEvent<T0>.
namespace UnityEngine.Events
{
	public delegate void UnityAction<T0>(T0 aArg0);
}
