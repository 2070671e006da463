// Stand-in only (no Unity counterpart): drives the engine stand-in as Unity's player loop would, on a virtual clock;
// the host and the tests call Frame/RunFrames/RunSeconds/RunUntil, and Reset between tests.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
	public static class EngineLoop
	{
		/// <summary>
		/// Every frame moves the virtual clock by exactly this, however long it took; Unity
		/// measures deltaTime from real elapsed time.
		/// </summary>
		public const float FrameTime = 1f / 30f;

		internal static readonly List<MonoBehaviour> s_Behaviours = new List<MonoBehaviour>();
		internal static readonly List<Coroutine> s_Coroutines = new List<Coroutine>();
		internal static readonly List<Object> s_PendingDestroy = new List<Object>();
		internal static readonly List<Behaviour> s_Animated = new List<Behaviour>();
		private static readonly Dictionary<Type, Dictionary<string, MethodInfo>> s_Methods = new Dictionary<Type, Dictionary<string, MethodInfo>>();
		internal static double s_Time;
		internal static double s_UnscaledTime;
		internal static bool s_InFrame;
		internal static bool s_InEndOfFrame;

		public static int FrameCount { get; private set; }

		// Active scene and DontDestroyOnLoad roots, in creation order.
		public static IEnumerable<GameObject> RootObjects
		{
			get { return GameObject.s_All.FindAll(aObject => aObject.transform.parent == null); }
		}

		#region Frames
		public static void Frame()
		{
			s_InFrame = true;
			try
			{
				FrameCount++;
				float delta = FrameTime * Time.timeScale;
				s_Time += delta;
				s_UnscaledTime += FrameTime;
				Time.deltaTime = delta;
				Time.unscaledDeltaTime = FrameTime;
				Time.time = (float)s_Time;
				Time.unscaledTime = (float)s_UnscaledTime;
				// Virtual unscaled time here, so it stands still between frames; Unity's
				// realtimeSinceStartup is wall-clock time and keeps moving.
				Time.realtimeSinceStartup = (float)s_UnscaledTime;

				// No FixedUpdate or physics step runs in this loop; Unity calls FixedUpdate before
				// Update.
				RunStarts();
				RunUpdates("Update");
				RunCoroutines(false);
				foreach (Behaviour animated in s_Animated.ToArray())
				{
					if (animated && animated.isActiveAndEnabled)
					{
						animated.Animate(delta);
					}
				}
				RunUpdates("LateUpdate");
				RunOnGUI();
				s_InEndOfFrame = true;
				RunCoroutines(true);
				ProcessDestroys();
				if (SceneManager.LoadPending())
				{
					ProcessDestroys();
				}
				s_Behaviours.RemoveAll(aBehaviour => aBehaviour.m_Destroyed);
				s_Animated.RemoveAll(aBehaviour => aBehaviour.m_Destroyed);
			}
			finally
			{
				s_InFrame = false;
				s_InEndOfFrame = false;
			}
		}

		public static void RunFrames(int aCount)
		{
			for (int i = 0; i < aCount; i++)
			{
				Frame();
			}
		}

		public static void RunSeconds(float aSeconds)
		{
			double end = s_UnscaledTime + aSeconds - 1e-6;
			while (s_UnscaledTime < end)
			{
				Frame();
			}
		}

		public static bool RunUntil(Func<bool> aCondition, float aMaxSeconds)
		{
			double end = s_UnscaledTime + aMaxSeconds - 1e-6;
			while (!aCondition())
			{
				if (s_UnscaledTime >= end)
				{
					return false;
				}
				Frame();
			}
			return true;
		}

		private static void RunStarts()
		{
			foreach (MonoBehaviour behaviour in s_Behaviours.ToArray())
			{
				if (!behaviour.m_Started && behaviour.m_Awoken && behaviour.isActiveAndEnabled)
				{
					behaviour.m_Started = true;
					IEnumerator routine = Call(behaviour, "Start") as IEnumerator;
					if (routine != null && behaviour.isActiveAndEnabled)
					{
						behaviour.StartCoroutine(routine);
					}
				}
			}
		}

		private static void RunUpdates(string aMethodName)
		{
			foreach (MonoBehaviour behaviour in s_Behaviours.ToArray())
			{
				if (behaviour.m_Started && behaviour.isActiveAndEnabled)
				{
					Call(behaviour, aMethodName);
				}
			}
		}

		// The GUI pass: each OnGUI draws anew, and what it draws belongs to its object until the next pass.
		private static void RunOnGUI()
		{
			GUI.s_Labels.Clear();
			// Each OnGUI runs once a frame here; Unity calls it at least twice per frame, for
			// layout and repaint, and again for each input event.
			foreach (MonoBehaviour behaviour in s_Behaviours.ToArray())
			{
				if (behaviour.m_Started && behaviour.isActiveAndEnabled)
				{
					GUI.s_Drawing = behaviour.gameObject;
					Call(behaviour, "OnGUI");
				}
			}
			GUI.s_Drawing = null;
		}

		private static void RunCoroutines(bool aEndOfFrame)
		{
			foreach (Coroutine coroutine in s_Coroutines.ToArray())
			{
				if (!coroutine.m_Done && coroutine.IsEndOfFrame == aEndOfFrame && coroutine.IsReady)
				{
					coroutine.Step();
				}
			}
			s_Coroutines.RemoveAll(aCoroutine => aCoroutine.m_Done);
		}

		private static void ProcessDestroys()
		{
			while (s_PendingDestroy.Count > 0)
			{
				Object target = s_PendingDestroy[0];
				s_PendingDestroy.RemoveAt(0);
				target.DestroyNow();
			}
		}

		// Destroys every object (DontDestroyOnLoad ones too), empties the caches and sets the clock back to 0.
		public static void Reset()
		{
			// OnDestroy may make new objects (a singleton asked for again): those go too, a few rounds deep.
			for (int round = 0; round < 10 && GameObject.s_All.Count > 0; round++)
			{
				foreach (GameObject root in RootObjects)
				{
					root.DestroyNow();
				}
				foreach (GameObject gameObject in GameObject.s_All.ToArray())
				{
					gameObject.DestroyNow();
				}
			}
			foreach (GameObject gameObject in GameObject.s_All)
			{
				gameObject.m_Destroyed = true;
			}
			GameObject.s_All.Clear();
			s_Behaviours.Clear();
			s_Coroutines.Clear();
			s_PendingDestroy.Clear();
			s_Animated.Clear();
			GUI.s_Labels.Clear();
			Resources.ClearCache();
			SceneManager.ResetState();
			FrameCount = 0;
			s_Time = 0d;
			s_UnscaledTime = 0d;
			Time.time = 0f;
			Time.unscaledTime = 0f;
			Time.realtimeSinceStartup = 0f;
			Time.timeScale = 1f;
			Time.deltaTime = FrameTime;
			Time.unscaledDeltaTime = FrameTime;
		}

		public static string DumpUI()
		{
			return UIDump.Dump();
		}
		#endregion

		#region Lifecycle
		internal static void Register(MonoBehaviour aBehaviour)
		{
			if (aBehaviour != null)
			{
				s_Behaviours.Add(aBehaviour);
			}
		}

		// Awake (once), then OnEnable if enabled: the behaviour's object has become active in the hierarchy.
		internal static void Enable(MonoBehaviour aBehaviour)
		{
			if (aBehaviour == null || aBehaviour.m_Destroyed)
			{
				return;
			}
			if (!aBehaviour.m_Awoken)
			{
				aBehaviour.m_Awoken = true;
				Call(aBehaviour, "Awake");
			}
			if (aBehaviour.m_Enabled && !aBehaviour.m_OnEnableCalled && !aBehaviour.m_Destroyed && aBehaviour.gameObject.activeInHierarchy)
			{
				aBehaviour.m_OnEnableCalled = true;
				Call(aBehaviour, "OnEnable");
			}
		}

		internal static void Disable(MonoBehaviour aBehaviour)
		{
			if (aBehaviour != null && aBehaviour.m_OnEnableCalled)
			{
				aBehaviour.m_OnEnableCalled = false;
				Call(aBehaviour, "OnDisable");
			}
		}

		internal static void CallDestroy(MonoBehaviour aBehaviour)
		{
			if (aBehaviour == null)
			{
				return;
			}
			StopCoroutines(aBehaviour);
			if (aBehaviour.m_Awoken && !aBehaviour.m_OnDestroyCalled)
			{
				aBehaviour.m_OnDestroyCalled = true;
				Call(aBehaviour, "OnDestroy");
			}
		}

		internal static void StopCoroutines(MonoBehaviour aBehaviour)
		{
			foreach (Coroutine coroutine in s_Coroutines)
			{
				if (coroutine.m_Owner == aBehaviour)
				{
					coroutine.Stop();
				}
			}
		}

		// Called after aObject's activeSelf or parent changed: OnEnable/Awake or OnDisable down the hierarchy.
		internal static void OnActiveChanged(GameObject aObject, bool aWasActive)
		{
			if (aObject.m_IsAsset || aObject.m_Destroyed || aWasActive == aObject.activeInHierarchy)
			{
				return;
			}
			bool nowActive = !aWasActive;
			foreach (GameObject gameObject in aObject.Hierarchy())
			{
				if (!ActiveBelow(gameObject, aObject))
				{
					continue;
				}
				foreach (Component component in gameObject.m_Components.ToArray())
				{
					MonoBehaviour behaviour = component as MonoBehaviour;
					if (behaviour == null)
					{
						continue;
					}
					if (nowActive)
					{
						// An object that one of its components' Awake deactivates wakes no more of them.
						if (!gameObject.activeInHierarchy)
						{
							break;
						}
						Enable(behaviour);
					}
					else
					{
						Disable(behaviour);
						StopCoroutines(behaviour);
					}
				}
			}
		}

		private static bool ActiveBelow(GameObject aObject, GameObject aRoot)
		{
			for (Transform current = aObject.transform; current != aRoot.transform; current = current.parent)
			{
				if (!current.gameObject.m_ActiveSelf)
				{
					return false;
				}
			}
			return true;
		}

		// Runs the hierarchies just made live: Awake/OnEnable on the active objects, parents first.
		internal static void Awaken(GameObject aRoot)
		{
			foreach (GameObject gameObject in aRoot.Hierarchy())
			{
				foreach (Component component in gameObject.m_Components.ToArray())
				{
					Register(component as MonoBehaviour);
					if (component is Animator && !s_Animated.Contains((Animator)component))
					{
						s_Animated.Add((Animator)component);
					}
				}
			}
			foreach (GameObject gameObject in aRoot.Hierarchy())
			{
				if (!gameObject.activeInHierarchy)
				{
					continue;
				}
				foreach (Component component in gameObject.m_Components.ToArray())
				{
					Enable(component as MonoBehaviour);
				}
			}
		}

		// Calls a lifecycle method by name (any visibility, declared in the class or a base), as Unity does.
		internal static object Call(MonoBehaviour aBehaviour, string aMethodName)
		{
			MethodInfo method = FindMethod(aBehaviour.GetType(), aMethodName);
			return method == null ? null : Invoke(method, aBehaviour, null);
		}

		internal static MethodInfo FindMethod(Type aType, string aMethodName)
		{
			Dictionary<string, MethodInfo> methods;
			if (!s_Methods.TryGetValue(aType, out methods))
			{
				methods = new Dictionary<string, MethodInfo>();
				s_Methods[aType] = methods;
			}
			MethodInfo found;
			if (!methods.TryGetValue(aMethodName, out found))
			{
				for (Type type = aType; type != null && found == null; type = type.BaseType)
				{
					MethodInfo method = type.GetMethod(aMethodName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
					if (method != null)
					{
						found = method;
					}
				}
				methods[aMethodName] = found;
			}
			return found;
		}

		// Calls a method; an exception it throws is logged, as Unity logs and goes on.
		internal static object Invoke(MethodBase aMethod, object aTarget, object[] aArguments)
		{
			try
			{
				return aMethod.Invoke(aTarget, aArguments);
			}
			catch (TargetInvocationException exception)
			{
				Debug.LogException(exception.InnerException ?? exception);
				return null;
			}
		}

		// Sends a message with no argument (OnApplicationQuit) to every live script.
		internal static void SendToAll(string aMethodName)
		{
			foreach (MonoBehaviour behaviour in s_Behaviours.ToArray())
			{
				if (!behaviour.m_Destroyed && behaviour.m_Awoken)
				{
					Call(behaviour, aMethodName);
				}
			}
		}
		#endregion
	}
}
