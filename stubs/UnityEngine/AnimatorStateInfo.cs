// Stand-in for Unity's UnityEngine.AnimatorStateInfo (engine not rebuilt): the state an Animator is in, and how far.
namespace UnityEngine
{
	public struct AnimatorStateInfo
	{
		private readonly string m_Name;

		internal AnimatorStateInfo(string aName, float aTime, float aLength)
		{
			m_Name = aName;
			length = aLength;
			normalizedTime = aLength > 0f ? aTime / aLength : 1f;
		}

		public float length { get; private set; }
		public float normalizedTime { get; private set; }

		public bool IsName(string aName)
		{
			return m_Name == aName || (m_Name != null && aName != null && aName.EndsWith("." + m_Name));
		}
	}
}
