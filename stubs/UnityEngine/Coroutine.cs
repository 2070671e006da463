// Stand-in for Unity's UnityEngine.Coroutine (engine not rebuilt): a started coroutine, keeping its routine and owner for the scheduler.
using System.Collections;

namespace UnityEngine
{
	public sealed class Coroutine : YieldInstruction
	{
		internal readonly MonoBehaviour m_Owner;
		internal readonly IEnumerator m_Routine;
		internal bool m_Done;

		internal Coroutine(MonoBehaviour aOwner, IEnumerator aRoutine)
		{
			m_Owner = aOwner;
			m_Routine = aRoutine;
		}
	}
}
