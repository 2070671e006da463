// Stand-in for Unity's UnityEngine.Events.UnityAction<T0, T1> (engine not rebuilt): a two-argument listener.
namespace UnityEngine.Events
{
	public delegate void UnityAction<T0, T1>(T0 aArg0, T1 aArg1);
}
