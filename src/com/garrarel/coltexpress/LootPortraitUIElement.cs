using TMPro;
using UnityEngine;

namespace com.garrarel.coltexpress
{
	/// <summary>
	/// One loot counter on a character portrait.
	/// </summary>
	public class LootPortraitUIElement : MonoBehaviour
	{
		public TextMeshProUGUI m_Amount;
		public CanvasGroup m_CanvasGroup;
		public float m_TransparentAlpha = 0.5f;

		public void UpdateLootAmount(int aAmount)
		{
			m_Amount.text = aAmount.ToString();
		}

		public void SetLootPosition(RectTransform aSlot)
		{
			transform.position = aSlot.position;
		}

		/// <summary>
		/// The portrait passes false for a count of zero, which makes the counter transparent.
		/// </summary>
		public void SetTransparency(bool aOpaque)
		{
			m_CanvasGroup.alpha = aOpaque ? 1f : m_TransparentAlpha;
		}
	}
}
