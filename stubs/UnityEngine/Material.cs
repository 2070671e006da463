// Stand-in for Unity's UnityEngine.Material (engine not rebuilt): a render material; nothing is rendered, the shader values set are kept.
using System.Collections.Generic;

namespace UnityEngine
{
	public class Material : Object
	{
		private readonly Dictionary<string, object> m_Values;
		internal bool m_IsInstance;

		internal Material()
		{
			m_Values = new Dictionary<string, object>();
		}

		public Material(Material aSource)
		{
			name = aSource.name + " (Instance)";
			m_Values = new Dictionary<string, object>(aSource.m_Values);
		}

		public void SetFloat(string aName, float aValue)
		{
			m_Values[aName] = aValue;
		}

		public void SetColor(string aName, Color aValue)
		{
			m_Values[aName] = aValue;
		}
	}
}
