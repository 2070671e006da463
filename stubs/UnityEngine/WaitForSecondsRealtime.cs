// Stand-in for Unity's UnityEngine.WaitForSecondsRealtime (engine not rebuilt): a coroutine waits this long on the virtual unscaled clock.
namespace UnityEngine
{
	public sealed class WaitForSecondsRealtime : YieldInstruction
	{
		internal readonly float m_Seconds;

		public WaitForSecondsRealtime(float aTime)
		{
			m_Seconds = aTime;
		}
	}
}
