/*
 * Shows one entry of a scrolling list. The entry is described by a data object that holds sprite
 * and localization keys plus an unlock test. SetElement applies that object to the prefab: it
 * picks which child objects are visible, which description key is shown, whether the button and
 * animator are active, and the localized name and category labels.
 */
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;


namespace com.garrarel.coltexpress
{
    [System.Serializable]
    public abstract class ScrollListElementData 
    {
        /// <summary>
        /// These are keys, not display text: the image is passed to ChangeSprite, and the others to
        /// AutoLocalization.SetNewKey together with m_LocSection.
        /// </summary>
        public string m_Image;
        public string m_Desc;
        public string m_LockedDesc;
        public string m_Name;
        public string m_Category;

        [HideInInspector]
        public ELocalizationSection m_LocSection;

        /// <summary>
        /// Its result decides every visibility and interactivity choice in SetElement.
        /// </summary>
        public abstract bool IsUnlocked();
    }

    public class ScrollListElement : MonoBehaviour
    {
        public Animator m_Animator;
        public ButtonIgloo m_Btn;
        public GameObject m_Locked;
        public GameObject m_Unlocked;
        public GameObject m_CheckMark;
        public ImageIgloo m_Image;

        [Header("a ne pas utiliser, on enlevera cela plus tard")]
        public TextMeshProUGUI m_Desc;
        public TextMeshProUGUI m_LockedDesc;
        public List<TextMeshProUGUI> m_TextName;
        public List<TextMeshProUGUI> m_TextCategory;

        [Header("localization")]
        public AutoLocalization m_UnlockDescLabel;
        public AutoLocalization m_LockedDescLabel;
        public List<AutoLocalization> m_TextNameLabel;
        public List<AutoLocalization> m_TextCategoryLabel;

        public GameObject m_Selected;

        /// <summary>
        /// The local named locked holds IsUnlocked(). When it is true, the sprite and the unlocked
        /// description are set, m_Unlocked is shown, and the button and animator are enabled. When
        /// it is false, only the locked description key is set and the sprite is left as it was.
        /// </summary>
        public void SetElement(ScrollListElementData aData)
        {

            bool locked = aData.IsUnlocked();
            
            if (locked)
            {
                m_Image.ChangeSprite(aData.m_Image);
                m_Image.Refresh();

                m_UnlockDescLabel.SetNewKey(aData.m_Desc, aData.m_LocSection);
            }
            else
            {
                m_LockedDescLabel.SetNewKey(aData.m_LockedDesc, aData.m_LocSection);
            }

            m_Locked.SetActive(!locked);
            m_Unlocked.SetActive(locked);

            m_Btn.interactable = (locked);

            m_Animator.enabled = locked;

            // The loop runs over m_TextName but indexes m_TextNameLabel, so the label list must be
            // at least as long, or indexing throws.
            for (int i = 0; i < m_TextName.Count; i++)
            {
                m_TextNameLabel[i].m_ForceUpperCase = true;

                m_TextNameLabel[i].SetNewKey(aData.m_Name, aData.m_LocSection);
            }

            // An empty category leaves the labels on their previous key. A null category is not
            // equal to string.Empty, so it is still passed on.
            if (aData.m_Category != string.Empty)
            {
                for (int i = 0; i < m_TextCategory.Count; i++)
                {
                    m_TextCategoryLabel[i].SetNewKey(aData.m_Category, aData.m_LocSection);
                }
            }
        }
    }
}
