// Stand-in for Unity's UnityEngine.Input (engine not rebuilt): touches, keys and the mouse of the current frame, fed by the host.
using System.Collections.Generic;

namespace UnityEngine
{
	public static class Input
	{
		internal static readonly List<Touch> s_Touches = new List<Touch>();
		internal static readonly HashSet<KeyCode> s_KeysHeld = new HashSet<KeyCode>();
		internal static readonly HashSet<KeyCode> s_KeysUp = new HashSet<KeyCode>();

		public static bool multiTouchEnabled { get; set; } = true;

		public static Vector3 mousePosition { get; internal set; }

		public static int touchCount
		{
			get { return s_Touches.Count; }
		}

		public static Touch GetTouch(int aIndex)
		{
			return s_Touches[aIndex];
		}

		public static bool GetKey(KeyCode aKey)
		{
			return s_KeysHeld.Contains(aKey);
		}

		public static bool GetKeyUp(KeyCode aKey)
		{
			return s_KeysUp.Contains(aKey);
		}

		public static bool GetMouseButtonUp(int aButton)
		{
			return s_KeysUp.Contains(KeyCode.Mouse0 + aButton);
		}
	}
}
