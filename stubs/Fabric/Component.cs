// Stand-in for the Fabric audio middleware's Fabric.Component: a sound node with volume, mute and playback status (no audio is played here).
using UnityEngine;

namespace Fabric
{
	public class Component : MonoBehaviour
	{
		public ComponentStatus _componentStatus = ComponentStatus.Stopped;

		public float Volume { get; set; } = 1f;

		public bool Mute { get; set; }

		public Component[] GetChildComponents()
		{
			return System.Array.FindAll(GetComponentsInChildren<Component>(true), aComponent => aComponent != this);
		}

		public bool IsPlaying()
		{
			return _componentStatus == ComponentStatus.Playing;
		}
	}
}
