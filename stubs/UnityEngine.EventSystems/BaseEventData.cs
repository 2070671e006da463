// Stand-in for Unity's UnityEngine.EventSystems.BaseEventData (engine not rebuilt): data of a UI event.
namespace UnityEngine.EventSystems
{
	public class BaseEventData
	{
		private readonly EventSystem m_EventSystem;

		public BaseEventData(EventSystem aEventSystem)
		{
			m_EventSystem = aEventSystem;
		}

		public bool used { get; private set; }

		public GameObject selectedObject
		{
			get { return m_EventSystem != null ? m_EventSystem.currentSelectedGameObject : null; }
			set { m_EventSystem?.SetSelectedGameObject(value); }
		}

		public void Use()
		{
			used = true;
		}
	}
}
