using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace com.garrarel.coltexpress
{
	/// <summary>
	/// A scroll view whose rows are copies of one element prefab, added under the scroll content.
	/// </summary>
	public class BasicScrollList : MonoBehaviour
	{
		public ScrollRect m_ScrollRect;
		public GameObject m_ElementPrefab;

		private List<GameObject> m_Items = new List<GameObject>();

		public List<GameObject> Items
		{
			get { return m_Items; }
		}

		public GameObject AddElement(bool aScrollToEnd)
		{
			GameObject element = Instantiate(m_ElementPrefab, m_ScrollRect.content);
			m_Items.Add(element);
			return element;
		}

		public void ClearList()
		{
			for (int i = 0; i < m_Items.Count; i++)
			{
				Destroy(m_Items[i]);
			}
			m_Items.Clear();
		}
	}
}
