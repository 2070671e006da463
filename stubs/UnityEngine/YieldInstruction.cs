// Stand-in for Unity's UnityEngine.YieldInstruction (engine not rebuilt): base of the objects a coroutine yields.
namespace UnityEngine
{
	public class YieldInstruction
	{
	}
}
