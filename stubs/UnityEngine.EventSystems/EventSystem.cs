// Stand-in for Unity's UnityEngine.EventSystems.EventSystem (engine not rebuilt): the current event system and its selection; pointer queries see the pointer's hovered object, if any.
using System.Collections.Generic;

namespace UnityEngine.EventSystems
{
	public class EventSystem : UIBehaviour
	{
		public static EventSystem current { get; set; }

		public GameObject currentSelectedGameObject { get; private set; }

		public GameObject pointerHoveredGameObject { get; set; }

		protected override void OnEnable()
		{
			base.OnEnable();
			if (current == null)
			{
				current = this;
			}
		}

		protected override void OnDisable()
		{
			if (current == this)
			{
				current = null;
			}
			base.OnDisable();
		}

		public void SetSelectedGameObject(GameObject aSelected)
		{
			currentSelectedGameObject = aSelected;
		}

		public bool IsPointerOverGameObject()
		{
			return pointerHoveredGameObject != null;
		}

		public void RaycastAll(PointerEventData aEventData, List<RaycastResult> aRaycastResults)
		{
			aRaycastResults.Clear();
			if (pointerHoveredGameObject != null)
			{
				aRaycastResults.Add(new RaycastResult { gameObject = pointerHoveredGameObject, screenPosition = aEventData.position });
			}
		}
	}
}
