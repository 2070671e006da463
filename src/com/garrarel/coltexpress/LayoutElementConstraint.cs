/*
 * Reports a Text component's layout sizes to the UI layout system, reading them live on each query
 * and returning zero for every value while there is no target.
 */
using UnityEngine;
using UnityEngine.UI;

namespace com.garrarel.coltexpress
{
    public class LayoutElementConstraint : MonoBehaviour, ILayoutElement
    {
        public Text                     m_Target;

        public float flexibleHeight
        {
            get { return m_Target ? m_Target.flexibleHeight : 0; }
        }

        public float flexibleWidth
        {
            get { return m_Target ? m_Target.flexibleWidth : 0; }
        }

        public int layoutPriority
        {
            get { return m_Target ? m_Target.layoutPriority : 0; }
        }

        /// <summary>
        /// Minimum height forwards the text's preferred height, so layout groups cannot shrink this
        /// element below the text's full height.
        /// </summary>
        public float minHeight
        {
            get { return m_Target ? m_Target.preferredHeight : 0; }
        }

        public float minWidth
        {
            get { return m_Target ? m_Target.minWidth : 0; }
        }

        public float preferredHeight
        {
            get { return m_Target ? m_Target.preferredHeight : 0; }
        }

        public float preferredWidth
        {
            get { return m_Target ? m_Target.preferredWidth : 0; }
        }

        public void CalculateLayoutInputHorizontal()
        {
        }

        public void CalculateLayoutInputVertical()
        {
        }

        /// <summary>
        /// Falls back to a Text on the same object when none was assigned.
        /// </summary>
        void Awake()
        {
            if (m_Target == null)
            {
                m_Target = GetComponent<Text>();
            }
        }
    }
}
