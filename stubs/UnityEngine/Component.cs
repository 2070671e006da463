// Stand-in for Unity's UnityEngine.Component (engine not rebuilt): a part of a GameObject; lookups and messages hand on to the GameObject.
using System;

namespace UnityEngine
{
	public class Component : Object
	{
		[NonSerialized]
		internal GameObject m_GameObject;

		public GameObject gameObject
		{
			get { return m_GameObject; }
		}

		public Transform transform
		{
			get { return m_GameObject != null ? m_GameObject.transform : null; }
		}

		public string tag
		{
			get { return m_GameObject.tag; }
			set { m_GameObject.tag = value; }
		}

		public bool CompareTag(string aTag)
		{
			return m_GameObject.CompareTag(aTag);
		}

		internal override void DestroyNow()
		{
			if (m_Destroyed)
			{
				return;
			}
			if (this is Transform)
			{
				Debug.LogError("Can't destroy Transform component of '" + name + "'.");
				return;
			}
			if (m_GameObject != null && !m_GameObject.m_IsAsset)
			{
				if (m_GameObject.activeInHierarchy)
				{
					EngineLoop.Disable(this as MonoBehaviour);
				}
				EngineLoop.CallDestroy(this as MonoBehaviour);
			}
			m_Destroyed = true;
			if (m_GameObject != null)
			{
				m_GameObject.m_Components.Remove(this);
			}
		}

		public Component GetComponent(Type aType)
		{
			return m_GameObject.GetComponent(aType);
		}

		public T GetComponent<T>()
		{
			return m_GameObject.GetComponent<T>();
		}

		public T[] GetComponents<T>()
		{
			return m_GameObject.GetComponents<T>();
		}

		public T GetComponentInChildren<T>()
		{
			return m_GameObject.GetComponentInChildren<T>();
		}

		public T GetComponentInChildren<T>(bool aIncludeInactive)
		{
			return m_GameObject.GetComponentInChildren<T>(aIncludeInactive);
		}

		public T[] GetComponentsInChildren<T>()
		{
			return m_GameObject.GetComponentsInChildren<T>();
		}

		public T[] GetComponentsInChildren<T>(bool aIncludeInactive)
		{
			return m_GameObject.GetComponentsInChildren<T>(aIncludeInactive);
		}

		public T GetComponentInParent<T>()
		{
			return m_GameObject.GetComponentInParent<T>();
		}

		public void SendMessage(string aMethodName, object aValue = null, SendMessageOptions aOptions = SendMessageOptions.RequireReceiver)
		{
			m_GameObject.SendMessage(aMethodName, aValue, aOptions);
		}

		public void BroadcastMessage(string aMethodName, object aParameter = null, SendMessageOptions aOptions = SendMessageOptions.RequireReceiver)
		{
			m_GameObject.BroadcastMessage(aMethodName, aParameter, aOptions);
		}
	}
}
