// Stand-in for Unity's UnityEngine.Input (engine not rebuilt): touches, keys and the mouse of the current frame, fed by the host;
// a touch names its target object (UI events go to it, rays hit its collider), and the first touch also stands for mouse button 0.
using System.Collections.Generic;
using UnityEngine.EventSystems;

namespace UnityEngine
{
	public static class Input
	{
		internal sealed class TouchState
		{
			public int m_FingerId;
			public GameObject m_Target;
			public Vector2 m_Position;
			public int m_Began;
			public int m_Moved = -1;
			public int m_Ended = -1;
			public PointerEventData m_Pointer;
		}

		private sealed class KeyState
		{
			public int m_Down;
			public int m_Up = -1;
		}

		private static readonly List<TouchState> s_Touches = new List<TouchState>();
		private static readonly Dictionary<KeyCode, KeyState> s_Keys = new Dictionary<KeyCode, KeyState>();
		private static int s_LastFrame = -1;

		public static bool multiTouchEnabled { get; set; } = true;

		public static Vector3 mousePosition { get; private set; }

		public static int touchCount
		{
			get { return Visible().Count; }
		}

		public static Touch GetTouch(int aIndex)
		{
			TouchState state = Visible()[aIndex];
			return new Touch { fingerId = state.m_FingerId, position = state.m_Position, phase = PhaseOf(state) };
		}

		public static bool GetKey(KeyCode aKey)
		{
			KeyState state = Key(aKey);
			return state != null && state.m_Down <= Frame && (state.m_Up < state.m_Down || Frame < state.m_Up);
		}

		public static bool GetKeyDown(KeyCode aKey)
		{
			KeyState state = Key(aKey);
			return state != null && state.m_Down == Frame;
		}

		public static bool GetKeyUp(KeyCode aKey)
		{
			KeyState state = Key(aKey);
			return state != null && state.m_Up == Frame;
		}

		public static bool GetMouseButtonUp(int aButton)
		{
			List<TouchState> touches = Visible();
			return aButton == 0 && touches.Count > 0 && touches[0].m_Ended == Frame;
		}

		#region Stand-in only: fed by the host
		// A change made between two frames is seen from the next frame on.
		private static int NextFrame
		{
			get { return EngineLoop.FrameCount + 1; }
		}

		private static int Frame
		{
			get { return EngineLoop.FrameCount; }
		}

		// The target the rays hit: the newest touch still on the screen (its last frame included).
		internal static GameObject PointerTarget
		{
			get
			{
				List<TouchState> touches = Visible();
				return touches.Count > 0 ? touches[touches.Count - 1].m_Target : null;
			}
		}

		public static int BeginTouch(GameObject aTarget, Vector2 aPosition)
		{
			Visible();
			int fingerId = 0;
			while (s_Touches.Exists(aState => aState.m_FingerId == fingerId))
			{
				fingerId++;
			}
			TouchState state = new TouchState { m_FingerId = fingerId, m_Target = aTarget, m_Position = aPosition, m_Began = NextFrame };
			s_Touches.Add(state);
			mousePosition = aPosition;
			state.m_Pointer = EventSystem.current.PointerBegan(aTarget, fingerId, aPosition);
			return fingerId;
		}

		public static void MoveTouch(int aFingerId, Vector2 aDelta)
		{
			TouchState state = s_Touches.Find(aState => aState.m_FingerId == aFingerId && aState.m_Ended < 0);
			if (state == null)
			{
				return;
			}
			state.m_Position += aDelta;
			state.m_Moved = NextFrame;
			mousePosition = state.m_Position;
			EventSystem.current.PointerMoved(state.m_Pointer, state.m_Position, aDelta);
		}

		public static void EndTouch(int aFingerId)
		{
			TouchState state = s_Touches.Find(aState => aState.m_FingerId == aFingerId && aState.m_Ended < 0);
			if (state == null)
			{
				return;
			}
			state.m_Ended = Mathf.Max(NextFrame, state.m_Began + 1);
			EventSystem.current.PointerEnded(state.m_Pointer);
		}

		public static void PressKey(KeyCode aKey)
		{
			Visible();
			s_Keys[aKey] = new KeyState { m_Down = NextFrame };
			EventSystem.current.KeyPressed(aKey);
		}

		public static void ReleaseKey(KeyCode aKey)
		{
			KeyState state = Key(aKey);
			if (state != null)
			{
				state.m_Up = Mathf.Max(NextFrame, state.m_Down + 1);
			}
		}

		private static KeyState Key(KeyCode aKey)
		{
			Visible();
			KeyState state;
			return s_Keys.TryGetValue(aKey, out state) ? state : null;
		}

		// Touches still on the screen this frame (a touch is seen from its first frame to its Ended frame);
		// the engine's Reset (frame count back to 0) forgets everything.
		private static List<TouchState> Visible()
		{
			if (Frame < s_LastFrame)
			{
				s_Touches.Clear();
				s_Keys.Clear();
			}
			s_LastFrame = Frame;
			s_Touches.RemoveAll(aState => aState.m_Ended >= 0 && aState.m_Ended < Frame);
			return s_Touches.FindAll(aState => aState.m_Began <= Frame);
		}

		private static TouchPhase PhaseOf(TouchState aState)
		{
			if (aState.m_Ended == Frame)
			{
				return TouchPhase.Ended;
			}
			if (aState.m_Began == Frame)
			{
				return TouchPhase.Began;
			}
			return aState.m_Moved == Frame ? TouchPhase.Moved : TouchPhase.Stationary;
		}
		#endregion
	}
}
