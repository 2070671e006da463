using System;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;

namespace com.garrarel.coltexpress
{
	/// <summary>
	/// Spreads the characters standing on one floor and depth of a wagon evenly between the
	/// wagon's two extremes: with n characters, the i-th stands at (i + 1) / (n + 1) of the way.
	/// </summary>
	public class DispositionWorker
	{
		private const float REPOSITION_TIME = 0.3f;

		private Transform m_LeftExtreme;
		private Transform m_RightExtreme;
		private Transform m_Depth;
		private Transform m_Height;

		private readonly List<GameObject> m_Objects = new List<GameObject>();

		public void Initialize(Transform aLeftExtreme, Transform aRightExtreme, Transform aDepth, Transform aHeight)
		{
			m_LeftExtreme = aLeftExtreme;
			m_RightExtreme = aRightExtreme;
			m_Depth = aDepth;
			m_Height = aHeight;
		}

		public Vector3 MiddlePosition
		{
			get { return GetSlotPosition(0, 1); }
		}

		/// <summary>
		/// aAddFirst puts the object before the others instead of after them. The callback runs
		/// once the object reaches its place.
		/// </summary>
		public void AddObject(GameObject aObject, float aTime, Action aCallback, bool aAddFirst)
		{
			m_Objects.Remove(aObject);
			if (aAddFirst)
			{
				m_Objects.Insert(0, aObject);
			}
			else
			{
				m_Objects.Add(aObject);
			}
			Reposition(aObject, aTime, aCallback);
		}

		public void ForceObjectAtIndex(GameObject aObject, int aIndex, float aTime, Action aCallback)
		{
			m_Objects.Remove(aObject);
			m_Objects.Insert(Mathf.Clamp(aIndex, 0, m_Objects.Count), aObject);
			Reposition(aObject, aTime, aCallback);
		}

		/// <summary>
		/// Returns the index the object had, or -1 when it was not on this floor.
		/// </summary>
		public int RemoveObject(GameObject aObject, bool aSnapAnimation, bool aRepositionAllObject)
		{
			int lIndex = m_Objects.IndexOf(aObject);
			if (lIndex < 0)
			{
				return -1;
			}
			m_Objects.RemoveAt(lIndex);
			if (aRepositionAllObject)
			{
				Reposition(null, aSnapAnimation ? 0f : REPOSITION_TIME, null);
			}
			return lIndex;
		}

		/// <summary>
		/// With no time the objects are placed at once; the callback still comes from a tween, so
		/// it never runs inside the call.
		/// </summary>
		private void Reposition(GameObject aMovedObject, float aTime, Action aCallback)
		{
			for (int i = 0; i < m_Objects.Count; i++)
			{
				GameObject lObject = m_Objects[i];
				if (lObject == null)
				{
					continue;
				}
				Vector3 lTarget = GetSlotPosition(i, m_Objects.Count);
				bool lCallsBack = lObject == aMovedObject && aCallback != null;
				if (aTime <= 0f)
				{
					lObject.transform.position = lTarget;
					if (!lCallsBack)
					{
						continue;
					}
				}
				Tween lTween = lObject.transform.DOMove(lTarget, Mathf.Max(aTime, 0f));
				if (lCallsBack)
				{
					lTween.OnComplete(() => aCallback());
				}
			}
		}

		private Vector3 GetSlotPosition(int aIndex, int aCount)
		{
			float lT = (aIndex + 1f) / (aCount + 1f);
			float lX = Mathf.Lerp(m_LeftExtreme.position.x, m_RightExtreme.position.x, lT);
			return new Vector3(lX, m_Height.position.y, m_Depth.position.z);
		}
	}
}
