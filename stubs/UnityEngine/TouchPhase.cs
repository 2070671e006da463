// Stand-in for Unity's UnityEngine.TouchPhase (engine not rebuilt).
namespace UnityEngine
{
	public enum TouchPhase
	{
		Began = 0,
		Moved = 1,
		Stationary = 2,
		Ended = 3,
		Canceled = 4
	}
}
