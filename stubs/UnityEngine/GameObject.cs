// Stand-in for Unity's UnityEngine.GameObject (engine not rebuilt): a list of components, an active flag, tag and layer.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	public sealed class GameObject : Object
	{
		internal static readonly List<GameObject> s_All = new List<GameObject>();
		internal readonly List<Component> m_Components = new List<Component>();
		private bool m_ActiveSelf = true;

		public GameObject(string aName, params Type[] aComponents)
		{
			name = aName;
			bool isRect = Array.Exists(aComponents, aType => typeof(RectTransform).IsAssignableFrom(aType));
			AddComponentInternal(isRect ? new RectTransform() : new Transform());
			foreach (Type type in aComponents)
			{
				if (!typeof(Transform).IsAssignableFrom(type))
				{
					AddComponent(type);
				}
			}
			s_All.Add(this);
		}

		public Transform transform
		{
			get { return (Transform)m_Components[0]; }
		}

		public GameObject gameObject
		{
			get { return this; }
		}

		public string tag { get; set; } = "Untagged";

		public int layer { get; set; }

		public bool activeSelf
		{
			get { return m_ActiveSelf; }
		}

		public bool activeInHierarchy
		{
			get
			{
				Transform parent = transform.parent;
				return m_ActiveSelf && (parent == null || parent.gameObject.activeInHierarchy);
			}
		}

		public void SetActive(bool aValue)
		{
			m_ActiveSelf = aValue;
		}

		public bool CompareTag(string aTag)
		{
			return tag == aTag;
		}

		internal override void DestroySelf()
		{
			base.DestroySelf();
			s_All.Remove(this);
			foreach (Component component in m_Components.ToArray())
			{
				component.m_Destroyed = true;
			}
			foreach (Transform child in transform.m_Children.ToArray())
			{
				child.gameObject.DestroySelf();
			}
			transform.SetParent(null);
		}

		#region Components
		internal void AddComponentInternal(Component aComponent)
		{
			aComponent.m_GameObject = this;
			aComponent.name = name;
			m_Components.Add(aComponent);
		}

		public Component AddComponent(Type aType)
		{
			Component component = (Component)Activator.CreateInstance(aType, true);
			AddComponentInternal(component);
			return component;
		}

		public T AddComponent<T>() where T : Component
		{
			return (T)AddComponent(typeof(T));
		}

		public Component GetComponent(Type aType)
		{
			return m_Components.Find(aComponent => aType.IsInstanceOfType(aComponent));
		}

		public T GetComponent<T>()
		{
			return (T)(object)GetComponent(typeof(T));
		}

		public T[] GetComponents<T>()
		{
			List<T> results = new List<T>();
			foreach (Component component in m_Components)
			{
				if (component is T typed)
				{
					results.Add(typed);
				}
			}
			return results.ToArray();
		}

		public T GetComponentInChildren<T>()
		{
			return GetComponentInChildren<T>(false);
		}

		public T GetComponentInChildren<T>(bool aIncludeInactive)
		{
			T[] found = GetComponentsInChildren<T>(aIncludeInactive);
			return found.Length > 0 ? found[0] : default(T);
		}

		public T[] GetComponentsInChildren<T>()
		{
			return GetComponentsInChildren<T>(false);
		}

		public T[] GetComponentsInChildren<T>(bool aIncludeInactive)
		{
			List<T> results = new List<T>();
			CollectInChildren(aIncludeInactive, results);
			return results.ToArray();
		}

		private void CollectInChildren<T>(bool aIncludeInactive, List<T> aResults)
		{
			if (!aIncludeInactive && !activeInHierarchy)
			{
				return;
			}
			aResults.AddRange(GetComponents<T>());
			foreach (Transform child in transform.m_Children)
			{
				child.gameObject.CollectInChildren(aIncludeInactive, aResults);
			}
		}

		public T GetComponentInParent<T>()
		{
			for (Transform current = transform; current != null; current = current.parent)
			{
				if (current.gameObject.activeInHierarchy)
				{
					T found = current.gameObject.GetComponent<T>();
					if (found != null)
					{
						return found;
					}
				}
			}
			return default(T);
		}
		#endregion

		#region Messages
		internal void SendMessage(string aMethodName, object aValue, bool aRequireReceiver)
		{
			bool received = false;
			foreach (Component component in m_Components.ToArray())
			{
				if (!(component is MonoBehaviour))
				{
					continue;
				}
				MethodInfo method = FindMethod(component.GetType(), aMethodName);
				if (method != null)
				{
					object[] arguments = method.GetParameters().Length == 0 ? null : new object[] { aValue };
					method.Invoke(component, arguments);
					received = true;
				}
			}
			if (!received && aRequireReceiver)
			{
				Debug.LogError("SendMessage " + aMethodName + " has no receiver!");
			}
		}

		private static MethodInfo FindMethod(Type aType, string aMethodName)
		{
			for (Type type = aType; type != null; type = type.BaseType)
			{
				foreach (MethodInfo method in type.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					if (method.Name == aMethodName && method.GetParameters().Length <= 1)
					{
						return method;
					}
				}
			}
			return null;
		}

		public void BroadcastMessage(string aMethodName, object aParameter)
		{
			if (!activeInHierarchy)
			{
				return;
			}
			SendMessage(aMethodName, aParameter, false);
			foreach (Transform child in transform.m_Children.ToArray())
			{
				child.gameObject.BroadcastMessage(aMethodName, aParameter);
			}
		}
		#endregion

		public static GameObject Find(string aName)
		{
			foreach (GameObject gameObject in s_All)
			{
				if (!gameObject.activeInHierarchy)
				{
					continue;
				}
				if (aName.Contains("/"))
				{
					string path = aName.TrimStart('/');
					int slash = path.IndexOf('/');
					if (gameObject.transform.parent == null && gameObject.name == path.Substring(0, slash))
					{
						Transform found = gameObject.transform.Find(path.Substring(slash + 1));
						if (found != null)
						{
							return found.gameObject;
						}
					}
				}
				else if (gameObject.name == aName)
				{
					return gameObject;
				}
			}
			return null;
		}
	}
}
