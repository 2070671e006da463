// Stand-in for Unity's UnityEngine.WaitForSeconds (engine not rebuilt): a coroutine waits this long on the virtual clock.
namespace UnityEngine
{
	public sealed class WaitForSeconds : YieldInstruction
	{
		internal readonly float m_Seconds;

		public WaitForSeconds(float aSeconds)
		{
			m_Seconds = aSeconds;
		}
	}
}
