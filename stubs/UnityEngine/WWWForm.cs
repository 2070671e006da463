// Stand-in for Unity's UnityEngine.WWWForm (engine not rebuilt): the fields of a form that WWW posts.
using System.Collections.Generic;

namespace UnityEngine
{
	public class WWWForm
	{
		internal readonly List<KeyValuePair<string, string>> m_Fields = new List<KeyValuePair<string, string>>();

		public void AddField(string aFieldName, string aValue)
		{
			m_Fields.Add(new KeyValuePair<string, string>(aFieldName, aValue));
		}
	}
}
