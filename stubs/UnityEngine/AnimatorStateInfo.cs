// Stand-in for Unity's UnityEngine.AnimatorStateInfo (engine not rebuilt): the state an Animator is in.
namespace UnityEngine
{
	public struct AnimatorStateInfo
	{
		private readonly string m_Name;

		internal AnimatorStateInfo(string aName)
		{
			m_Name = aName;
		}

		public bool IsName(string aName)
		{
			return m_Name == aName || (m_Name != null && m_Name.EndsWith("." + aName));
		}
	}
}
