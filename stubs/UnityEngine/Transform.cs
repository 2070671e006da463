// Stand-in for Unity's UnityEngine.Transform (engine not rebuilt): parent/children hierarchy with local and world position, rotation and scale.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public class Transform : Component, IEnumerable
	{
		[NonSerialized]
		internal readonly List<Transform> m_Children = new List<Transform>();
		[NonSerialized]
		private Transform m_Parent;
		private Vector3 m_LocalPosition = Vector3.zero;
		private Quaternion m_LocalRotation = Quaternion.identity;
		private Vector3 m_LocalScale = Vector3.one;

		#region Hierarchy
		public Transform parent
		{
			get { return m_Parent; }
			set { SetParent(value, true); }
		}

		public Transform root
		{
			get { return m_Parent == null ? this : m_Parent.root; }
		}

		public int childCount
		{
			get { return m_Children.Count; }
		}

		public void SetParent(Transform aParent)
		{
			SetParent(aParent, true);
		}

		public void SetParent(Transform aParent, bool aWorldPositionStays)
		{
			Vector3 worldPosition = position;
			Quaternion worldRotation = rotation;
			Vector3 worldScale = lossyScale;
			bool wasActive = gameObject.activeInHierarchy;
			if (m_Parent != null)
			{
				m_Parent.m_Children.Remove(this);
			}
			m_Parent = aParent;
			if (m_Parent != null)
			{
				m_Parent.m_Children.Add(this);
			}
			if (aWorldPositionStays)
			{
				position = worldPosition;
				rotation = worldRotation;
				Vector3 parentScale = m_Parent != null ? m_Parent.lossyScale : Vector3.one;
				m_LocalScale = new Vector3(Divide(worldScale.x, parentScale.x), Divide(worldScale.y, parentScale.y), Divide(worldScale.z, parentScale.z));
			}
			EngineLoop.OnActiveChanged(gameObject, wasActive);
		}

		public Transform GetChild(int aIndex)
		{
			return m_Children[aIndex];
		}

		public Transform Find(string aName)
		{
			Transform current = this;
			foreach (string part in aName.Split('/'))
			{
				current = current.m_Children.Find(aChild => aChild.gameObject.name == part);
				if (current == null)
				{
					return null;
				}
			}
			return current;
		}

		public Transform FindChild(string aName)
		{
			return Find(aName);
		}

		public void SetSiblingIndex(int aIndex)
		{
			// A root object keeps its place here, unlike Unity, where a root's sibling index
			// orders it among the scene's roots.
			if (m_Parent == null)
			{
				return;
			}
			List<Transform> siblings = m_Parent.m_Children;
			siblings.Remove(this);
			siblings.Insert(Mathf.Clamp(aIndex, 0, siblings.Count), this);
		}

		public void SetAsLastSibling()
		{
			SetSiblingIndex(int.MaxValue);
		}

		public IEnumerator GetEnumerator()
		{
			return m_Children.ToArray().GetEnumerator();
		}
		#endregion

		#region Local
		public Vector3 localPosition
		{
			get { return m_LocalPosition; }
			set { m_LocalPosition = value; }
		}

		public Quaternion localRotation
		{
			get { return m_LocalRotation; }
			set { m_LocalRotation = value; }
		}

		public Vector3 localEulerAngles
		{
			get { return m_LocalRotation.eulerAngles; }
			set { localRotation = Quaternion.Euler(value); }
		}

		public Vector3 localScale
		{
			get { return m_LocalScale; }
			set { m_LocalScale = value; }
		}
		#endregion

		#region World
		public Vector3 position
		{
			get { return m_Parent == null ? m_LocalPosition : m_Parent.TransformPoint(m_LocalPosition); }
			set { localPosition = m_Parent == null ? value : m_Parent.InverseTransformPoint(value); }
		}

		public Quaternion rotation
		{
			get { return m_Parent == null ? m_LocalRotation : m_Parent.rotation * m_LocalRotation; }
			set { localRotation = m_Parent == null ? value : Quaternion.Inverse(m_Parent.rotation) * value; }
		}

		public Vector3 eulerAngles
		{
			get { return rotation.eulerAngles; }
			set { rotation = Quaternion.Euler(value); }
		}

		public Vector3 lossyScale
		{
			get { return m_Parent == null ? m_LocalScale : Vector3.Scale(m_Parent.lossyScale, m_LocalScale); }
		}

		public Vector3 up
		{
			get { return rotation * Vector3.up; }
		}

		public Vector3 TransformPoint(Vector3 aPosition)
		{
			return position + rotation * Vector3.Scale(lossyScale, aPosition);
		}

		public Vector3 InverseTransformPoint(Vector3 aPosition)
		{
			Vector3 local = Quaternion.Inverse(rotation) * (aPosition - position);
			Vector3 scale = lossyScale;
			return new Vector3(Divide(local.x, scale.x), Divide(local.y, scale.y), Divide(local.z, scale.z));
		}

		public void Rotate(float aX, float aY, float aZ)
		{
			localRotation = localRotation * Quaternion.Euler(aX, aY, aZ);
		}

		public void Rotate(Vector3 aAxis, float aAngle)
		{
			localRotation = localRotation * Quaternion.AngleAxis(aAngle, aAxis);
		}

		public void LookAt(Vector3 aWorldPosition)
		{
			Vector3 direction = aWorldPosition - position;
			if (direction != Vector3.zero)
			{
				rotation = Quaternion.LookRotation(direction, Vector3.up);
			}
		}
		#endregion

		private static float Divide(float aValue, float aDivisor)
		{
			return aDivisor == 0f ? 0f : aValue / aDivisor;
		}
	}
}
