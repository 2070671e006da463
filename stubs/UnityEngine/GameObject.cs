// Stand-in for Unity's UnityEngine.GameObject (engine not rebuilt): a list of components, an active flag (with OnEnable/OnDisable), tag, layer and messages.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	/// <summary>
	/// Keeps each live object's components, with the Transform made by the constructor at index 0,
	/// and passes lifecycle work (register, enable, disable, destroy, messages) to EngineLoop
	/// unless the object is a prefab asset, which gets none of it. Tag and layer take any value, so
	/// code that Unity would stop with an error runs on here.
	/// </summary>
	public sealed class GameObject : Object
	{
		// The live objects (not prefab assets), in creation order.
		internal static readonly List<GameObject> s_All = new List<GameObject>();
		internal readonly List<Component> m_Components = new List<Component>();
		internal bool m_ActiveSelf = true;
		// A prefab loaded from Resources (or a copy being built): no lifecycle, not found, not updated.
		internal bool m_IsAsset;
		internal bool m_DontDestroyOnLoad;

		public GameObject(string aName, params Type[] aComponents)
		{
			name = aName;
			bool isRect = Array.Exists(aComponents, aType => typeof(RectTransform).IsAssignableFrom(aType));
			AddComponentInternal(isRect ? new RectTransform() : new Transform());
			s_All.Add(this);
			foreach (Type type in aComponents)
			{
				if (!typeof(Transform).IsAssignableFrom(type))
				{
					AddComponent(type);
				}
			}
		}

		internal GameObject(string aName, bool aRect)
		{
			name = aName;
			m_IsAsset = true;
			AddComponentInternal(aRect ? new RectTransform() : new Transform());
		}

		public Transform transform
		{
			get { return (Transform)m_Components[0]; }
		}

		public GameObject gameObject
		{
			get { return this; }
		}

		/// <summary>
		/// Any string is kept here, unlike Unity, whose setter throws for a tag that is not defined
		/// in the project's tag list; CompareTag then simply compares the strings.
		/// </summary>
		public string tag { get; set; } = "Untagged";

		/// <summary>
		/// Any int is kept, unlike Unity, which logs an error and rejects a layer outside 0 to 31.
		/// </summary>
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
			if (m_ActiveSelf == aValue)
			{
				return;
			}
			bool wasActive = activeInHierarchy;
			m_ActiveSelf = aValue;
			EngineLoop.OnActiveChanged(this, wasActive);
		}

		public bool CompareTag(string aTag)
		{
			return tag == aTag;
		}

		// All the objects of this hierarchy, parent before children.
		internal List<GameObject> Hierarchy()
		{
			List<GameObject> result = new List<GameObject> { this };
			for (int i = 0; i < result.Count; i++)
			{
				foreach (Transform child in result[i].transform.m_Children)
				{
					result.Add(child.gameObject);
				}
			}
			return result;
		}

		internal override void DestroyNow()
		{
			if (m_Destroyed)
			{
				return;
			}
			List<GameObject> hierarchy = Hierarchy();
			if (!m_IsAsset)
			{
				foreach (GameObject gameObject in hierarchy)
				{
					if (gameObject.activeInHierarchy)
					{
						foreach (Component component in gameObject.m_Components.ToArray())
						{
							EngineLoop.Disable(component as MonoBehaviour);
						}
					}
				}
				foreach (GameObject gameObject in hierarchy)
				{
					foreach (Component component in gameObject.m_Components.ToArray())
					{
						EngineLoop.CallDestroy(component as MonoBehaviour);
					}
				}
			}
			foreach (GameObject gameObject in hierarchy)
			{
				gameObject.m_Destroyed = true;
				foreach (Component component in gameObject.m_Components)
				{
					component.m_Destroyed = true;
				}
				s_All.Remove(gameObject);
			}
			transform.SetParent(null, false);
		}

		#region Components
		internal void AddComponentInternal(Component aComponent)
		{
			aComponent.m_GameObject = this;
			m_Components.Add(aComponent);
		}

		public Component AddComponent(Type aType)
		{
			Component component = (Component)Activator.CreateInstance(aType, true);
			AddComponentInternal(component);
			if (!m_IsAsset)
			{
				EngineLoop.Register(component as MonoBehaviour);
				if (activeInHierarchy)
				{
					EngineLoop.Enable(component as MonoBehaviour);
				}
			}
			return component;
		}

		public T AddComponent<T>() where T : Component
		{
			return (T)AddComponent(typeof(T));
		}

		public Component GetComponent(Type aType)
		{
			return m_Components.Find(aComponent => aType.IsInstanceOfType(aComponent) && !aComponent.m_Destroyed);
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
				if (component is T typed && !component.m_Destroyed)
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
		public void SendMessage(string aMethodName)
		{
			SendMessage(aMethodName, null, SendMessageOptions.RequireReceiver);
		}

		public void SendMessage(string aMethodName, object aValue)
		{
			SendMessage(aMethodName, aValue, SendMessageOptions.RequireReceiver);
		}

		public void SendMessage(string aMethodName, object aValue, SendMessageOptions aOptions)
		{
			bool received = false;
			foreach (Component component in m_Components.ToArray())
			{
				if (!(component is MonoBehaviour) || component.m_Destroyed)
				{
					continue;
				}
				MethodInfo method = FindMethod(component.GetType(), aMethodName, aValue);
				if (method != null)
				{
					object[] arguments = method.GetParameters().Length == 0 ? null : new object[] { aValue };
					EngineLoop.Invoke(method, component, arguments);
					received = true;
				}
			}
			if (!received && aOptions == SendMessageOptions.RequireReceiver)
			{
				Debug.LogError("SendMessage " + aMethodName + " has no receiver!");
			}
		}

		// As in Unity: a method of that name with no parameter, or with one the value fits.
		private static MethodInfo FindMethod(Type aType, string aMethodName, object aValue)
		{
			for (Type type = aType; type != null; type = type.BaseType)
			{
				foreach (MethodInfo method in type.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					if (method.Name != aMethodName)
					{
						continue;
					}
					ParameterInfo[] parameters = method.GetParameters();
					if (parameters.Length == 0 || (parameters.Length == 1 && (aValue == null ? !parameters[0].ParameterType.IsValueType : parameters[0].ParameterType.IsInstanceOfType(aValue))))
					{
						return method;
					}
				}
			}
			return null;
		}

		public void BroadcastMessage(string aMethodName)
		{
			BroadcastMessage(aMethodName, null, SendMessageOptions.RequireReceiver);
		}

		public void BroadcastMessage(string aMethodName, object aParameter)
		{
			BroadcastMessage(aMethodName, aParameter, SendMessageOptions.RequireReceiver);
		}

		/// <summary>
		/// aOptions is ignored and every object is sent DontRequireReceiver, so no missing receiver
		/// is ever reported, unlike Unity, which logs an error under RequireReceiver when nothing
		/// in the hierarchy handles the message.
		/// </summary>
		public void BroadcastMessage(string aMethodName, object aParameter, SendMessageOptions aOptions)
		{
			if (!activeInHierarchy)
			{
				return;
			}
			SendMessage(aMethodName, aParameter, SendMessageOptions.DontRequireReceiver);
			foreach (Transform child in transform.m_Children.ToArray())
			{
				child.gameObject.BroadcastMessage(aMethodName, aParameter, SendMessageOptions.DontRequireReceiver);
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
						if (found != null && found.gameObject.activeInHierarchy)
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
