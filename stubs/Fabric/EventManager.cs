// Stand-in for the Fabric audio middleware's Fabric.EventManager: logs each posted event and passes it to the listening components (their status changes; no audio is played); keeps parameters.
using System.Collections.Generic;
using UnityEngine;

namespace Fabric
{
	public class EventManager : MonoBehaviour
	{
		private static EventManager s_Instance;

		private readonly Dictionary<string, float> m_Parameters = new Dictionary<string, float>();

		public static EventManager Instance
		{
			get
			{
				if (s_Instance == null)
				{
					s_Instance = FindObjectOfType<EventManager>();
				}
				return s_Instance;
			}
		}

		// As Fabric's manager (its "don't destroy on load" setting), the audio hierarchy outlives level loads.
		private void Awake()
		{
			if (transform.parent == null)
			{
				DontDestroyOnLoad(gameObject);
			}
		}

		public bool PostEvent(string aEventName, EventAction aAction)
		{
			return PostEvent(aEventName, aAction, null);
		}

		public bool PostEvent(string aEventName, EventAction aAction, GameObject aParentGameObject)
		{
			Debug.Log("Fabric: PostEvent " + aEventName + " " + aAction);
			bool handled = false;
			foreach (EventListener listener in FindObjectsOfType<EventListener>())
			{
				Component component = listener.GetComponent<Component>();
				if (listener._eventName != aEventName || component == null)
				{
					continue;
				}
				handled = true;
				switch (aAction)
				{
					case EventAction.PlaySound:
					case EventAction.UnpauseSound:
						component._componentStatus = ComponentStatus.Playing;
						break;
					case EventAction.StopSound:
						component._componentStatus = ComponentStatus.Stopped;
						break;
				}
			}
			return handled;
		}

		public void SetParameter(string aEventName, string aParameterName, float aValue)
		{
			m_Parameters[aEventName + "/" + aParameterName] = aValue;
		}
	}
}
