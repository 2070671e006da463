using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace com.garrarel.coltexpress
{
	/// <summary>
	/// A scroll view that snaps on its rows, all copies of one element prefab.
	/// </summary>
	public class SnapingScrollList : MonoBehaviour
	{
		public ScrollRect m_ScrollRect;
		public GameObject m_ElementPrefab;

		private List<GameObject> m_Items = new List<GameObject>();

		public List<GameObject> AddElements(int aCount)
		{
			List<GameObject> added = new List<GameObject>(aCount);
			for (int i = 0; i < aCount; i++)
			{
				GameObject element = Instantiate(m_ElementPrefab, m_ScrollRect.content);
				m_Items.Add(element);
				added.Add(element);
			}
			return added;
		}
	}
}
