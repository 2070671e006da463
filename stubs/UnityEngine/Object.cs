// Stand-in for Unity's UnityEngine.Object (engine not rebuilt): name, destroyed state, == null on destroyed objects, Destroy at the end of the frame, Instantiate, Find.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public class Object
	{
		private static int s_NextInstanceID = 1;
		[NonSerialized]
		private readonly int m_InstanceID = s_NextInstanceID++;
		[NonSerialized]
		private string m_Name;
		[NonSerialized]
		internal bool m_Destroyed;
		[NonSerialized]
		internal bool m_DestroyPending;

		public string name
		{
			get
			{
				Component component = this as Component;
				return component != null && component.m_GameObject != null ? component.m_GameObject.name : m_Name;
			}
			set
			{
				Component component = this as Component;
				if (component != null && component.m_GameObject != null)
				{
					component.m_GameObject.name = value;
				}
				else
				{
					m_Name = value;
				}
			}
		}

		public int GetInstanceID()
		{
			return m_InstanceID;
		}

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

		#region Destroy
		// Runs OnDisable/OnDestroy where the object has them and takes it out of the world.
		internal virtual void DestroyNow()
		{
			m_Destroyed = true;
		}

		public static void Destroy(Object aObject)
		{
			if (!aObject || aObject.m_DestroyPending)
			{
				return;
			}
			GameObject owner = aObject is Component ? ((Component)aObject).m_GameObject : aObject as GameObject;
			if (owner != null && owner.m_IsAsset)
			{
				Debug.LogError("Destroying assets is not permitted to avoid data loss: " + aObject.name);
				return;
			}
			aObject.m_DestroyPending = true;
			EngineLoop.s_PendingDestroy.Add(aObject);
		}

		public static void DestroyImmediate(Object aObject)
		{
			// Assets are not checked here, unlike Unity, whose DestroyImmediate logs an error and
			// keeps an asset unless allowDestroyingAssets is true.
			if (aObject)
			{
				aObject.DestroyNow();
			}
		}

		public static void DontDestroyOnLoad(Object aTarget)
		{
			GameObject gameObject = aTarget is Component ? ((Component)aTarget).m_GameObject : aTarget as GameObject;
			if (gameObject != null)
			{
				// A child object marks its root here; Unity instead warns that DontDestroyOnLoad
				// only works for root GameObjects and leaves the object in the scene.
				gameObject.transform.root.gameObject.m_DontDestroyOnLoad = true;
			}
		}
		#endregion

		#region Instantiate
		public static T Instantiate<T>(T aOriginal) where T : Object
		{
			return (T)ObjectCloner.Instantiate(aOriginal, null, false, null, null);
		}

		public static T Instantiate<T>(T aOriginal, Transform aParent) where T : Object
		{
			return (T)ObjectCloner.Instantiate(aOriginal, aParent, false, null, null);
		}

		public static T Instantiate<T>(T aOriginal, Transform aParent, bool aWorldPositionStays) where T : Object
		{
			return (T)ObjectCloner.Instantiate(aOriginal, aParent, aWorldPositionStays, null, null);
		}

		public static T Instantiate<T>(T aOriginal, Vector3 aPosition, Quaternion aRotation) where T : Object
		{
			return (T)ObjectCloner.Instantiate(aOriginal, null, false, aPosition, aRotation);
		}

		public static T Instantiate<T>(T aOriginal, Vector3 aPosition, Quaternion aRotation, Transform aParent) where T : Object
		{
			return (T)ObjectCloner.Instantiate(aOriginal, aParent, false, aPosition, aRotation);
		}
		#endregion

		#region Find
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
				if (!gameObject || !gameObject.activeInHierarchy)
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
		#endregion
	}
}
