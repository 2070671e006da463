// Stand-in for Unity's UnityEngine.Bounds (engine not rebuilt): an axis-aligned box.
using System;

namespace UnityEngine
{
	[Serializable]
	public struct Bounds
	{
		private Vector3 m_Center;
		private Vector3 m_Extents;

		public Bounds(Vector3 aCenter, Vector3 aSize)
		{
			m_Center = aCenter;
			m_Extents = aSize * 0.5f;
		}

		public Vector3 min
		{
			get { return m_Center - m_Extents; }
		}

		public Vector3 max
		{
			get { return m_Center + m_Extents; }
		}

		public void SetMinMax(Vector3 aMin, Vector3 aMax)
		{
			m_Extents = (aMax - aMin) * 0.5f;
			m_Center = aMin + m_Extents;
		}

		public void Encapsulate(Vector3 aPoint)
		{
			SetMinMax(Vector3.Min(min, aPoint), Vector3.Max(max, aPoint));
		}

		public void Encapsulate(Bounds aBounds)
		{
			Encapsulate(aBounds.min);
			Encapsulate(aBounds.max);
		}
	}
}
