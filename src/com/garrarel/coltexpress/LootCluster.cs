using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;

namespace com.garrarel.coltexpress
{
	/// <summary>
	/// Piles the loot objects of one type on one floor of a wagon, each one a step above the
	/// previous.
	/// </summary>
	public class LootCluster : MonoBehaviour
	{
		public float StackOffset = 0.1f;
		public float MoveTime = 0.3f;

		private readonly List<GameObject> m_ClusterObjects = new List<GameObject>();

		public void AddClusterObject(GameObject aObject, bool aSnapAnimation = false)
		{
			if (!m_ClusterObjects.Contains(aObject))
			{
				m_ClusterObjects.Add(aObject);
			}
			Reposition(aSnapAnimation);
		}

		public void ReleaseClusterObject(GameObject aObject)
		{
			if (m_ClusterObjects.Remove(aObject))
			{
				Reposition(false);
			}
		}

		private void Reposition(bool aSnapAnimation)
		{
			for (int i = 0; i < m_ClusterObjects.Count; i++)
			{
				Transform lTransform = m_ClusterObjects[i].transform;
				Vector3 lTarget = Vector3.up * StackOffset * i;
				if (aSnapAnimation)
				{
					lTransform.localPosition = lTarget;
				}
				else
				{
					lTransform.DOLocalMove(lTarget, MoveTime);
				}
			}
		}
	}
}
