/*
 * Stands in for a Text during layout. When enabled, it copies the Text's layout sizes into its own
 * properties and hides the Text's object; when its own object is deactivated, the Text is shown
 * again. The values are a snapshot taken at enable time, so later text changes appear only after
 * it is enabled again. It also runs in edit mode.
 */
using UnityEngine;
using UnityEngine.UI;

namespace com.garrarel.coltexpress
{
    [ExecuteInEditMode]
    public class LayoutElementDummy : MonoBehaviour, ILayoutElement 
    {
        public Text                     m_Target;

        public float flexibleHeight { get; set; }
        public float flexibleWidth { get; set; }
        public int layoutPriority { get; set; }
        public float minHeight { get; set; }
        public float minWidth { get; set; }
        public float preferredHeight { get; set; }
        public float preferredWidth { get; set; }

        public void CalculateLayoutInputHorizontal()
        {
        }

        public void CalculateLayoutInputVertical()
        {
        }

        void OnEnable()
        {
            if (m_Target)
            {
                flexibleHeight = m_Target.flexibleHeight;
                flexibleWidth = m_Target.flexibleWidth;
                layoutPriority = m_Target.layoutPriority;
                // Minimum height takes the preferred height, so layout groups cannot compress it
                // below the text's full height.
                minHeight = m_Target.preferredHeight;
                minWidth = m_Target.minWidth;
                preferredHeight = m_Target.preferredHeight;
                preferredWidth = m_Target.preferredWidth;
                m_Target.gameObject.SetActive(false);
            }
        }

        void OnDisable()
        {
            // The activeSelf check restores the Text only when this object itself was deactivated,
            // not when only the component is disabled.
            if (m_Target && !gameObject.activeSelf)
            {
                m_Target.gameObject.SetActive(true);
            }
        }
    }
}
