// Stand-in for Unity's UnityEngine.AsyncOperation (engine not rebuilt): a background operation a coroutine can wait on.
namespace UnityEngine
{
	public class AsyncOperation : YieldInstruction
	{
		public bool isDone { get; internal set; }
	}
}
