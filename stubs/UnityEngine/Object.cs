// Stand-in for Unity's UnityEngine.Object (engine not rebuilt): name, destroyed state, == null on destroyed objects, Destroy/Instantiate/Find.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public class Object
	{
		private static int s_NextInstanceID = 1;
		private readonly int m_InstanceID = s_NextInstanceID++;
		internal bool m_Destroyed;

		public string name { get; set; }

		public override string ToString()
		{
			return name + " (" + GetType().FullName + ")";
		}

		public override bool Equals(object aOther)
		{
			if (aOther != null && !(aOther is Object))
			{
				return false;
			}
			return this == (Object)aOther;
		}

		public override int GetHashCode()
		{
			return m_InstanceID;
		}

		public static implicit operator bool(Object aObject)
		{
			return !ReferenceEquals(aObject, null) && !aObject.m_Destroyed;
		}

		public static bool operator ==(Object aLeft, Object aRight)
		{
			if (ReferenceEquals(aRight, null))
			{
				return !aLeft;
			}
			if (ReferenceEquals(aLeft, null))
			{
				return !aRight;
			}
			return ReferenceEquals(aLeft, aRight);
		}

		public static bool operator !=(Object aLeft, Object aRight)
		{
			return !(aLeft == aRight);
		}

		internal virtual void DestroySelf()
		{
			m_Destroyed = true;
		}

		public static void Destroy(Object aObject)
		{
			if (aObject)
			{
				aObject.DestroySelf();
			}
		}

		public static void DestroyImmediate(Object aObject)
		{
			Destroy(aObject);
		}

		public static void DontDestroyOnLoad(Object aTarget)
		{
		}

		public static T Instantiate<T>(T aOriginal) where T : Object
		{
			throw new NotImplementedException();
		}

		public static T Instantiate<T>(T aOriginal, Transform aParent) where T : Object
		{
			throw new NotImplementedException();
		}

		public static Object FindObjectOfType(Type aType)
		{
			Object[] found = FindObjectsOfType(aType);
			return found.Length > 0 ? found[0] : null;
		}

		public static T FindObjectOfType<T>() where T : Object
		{
			return (T)FindObjectOfType(typeof(T));
		}

		public static Object[] FindObjectsOfType(Type aType)
		{
			List<Object> found = new List<Object>();
			foreach (GameObject gameObject in GameObject.s_All)
			{
				if (!gameObject.activeInHierarchy)
				{
					continue;
				}
				if (aType.IsInstanceOfType(gameObject))
				{
					found.Add(gameObject);
				}
				foreach (Component component in gameObject.m_Components)
				{
					if (aType.IsInstanceOfType(component))
					{
						found.Add(component);
					}
				}
			}
			return found.ToArray();
		}

		public static T[] FindObjectsOfType<T>() where T : Object
		{
			return Array.ConvertAll(FindObjectsOfType(typeof(T)), aItem => (T)aItem);
		}
	}
}
