/*
 * Shows a round's name, its steps with the current one in brackets, and its end-event title, on
 * the round card and in the popup. SetCurrentRound resolves each step id through the template
 * manager and clears the current step; SetCurrentStep then marks progress. ShowRoundPopup centres
 * the card and enables the popup. A tap closes the popup once and raises OnRoundPopupClosed.
 * ForceRoundCardInCorner moves the card aside and hides the popup without raising the event.
 */
using System;
using System.Collections.Generic;
using System.Text;
using BelmeZa;
using com.garrarel.coltexpress.templates.Rounds;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace com.garrarel.coltexpress
{
	/// <summary>
	/// The round card of the HUD: its steps, the popup shown at the start of a round and of its
	/// action phase (a tap closes it), and the end-of-round title.
	/// </summary>
	public class RoundScreen : AbstractHUDScreen
	{
		public TextMeshProUGUI EndOfRoundTitle;

		public GameObject m_Popup;
		public ButtonIgloo m_PopupButton;
		public TextMeshProUGUI m_PopupTitle;
		public TextMeshProUGUI m_PopupSteps;
		public RectTransform m_RoundCard;
		public TextMeshProUGUI m_RoundName;
		public TextMeshProUGUI m_Steps;
		/// <summary>
		/// Anchored positions of the round card; the corner default lies left of and above its
		/// anchor.
		/// </summary>
		public Vector2 m_CenterPosition = Vector2.zero;
		public Vector2 m_CornerPosition = new Vector2(-760f, 400f);

		private TRound m_Round;
		/// <summary>
		/// Step types in the round's own order, index for index with aRound.steps.
		/// </summary>
		private readonly List<ERoundStepType> m_StepTypes = new List<ERoundStepType>();
		/// <summary>
		/// -1 matches no index, so no step is bracketed.
		/// </summary>
		private int m_CurrentStep = -1;

		public event Action<AbstractHUDScreen> OnRoundPopupClosed;

		public void SetCurrentRound(TRound aRound)
		{
			m_Round = aRound;
			m_StepTypes.Clear();
			foreach (string stepId in aRound.steps)
			{
				TStep step = TemplateManager.Instance.GetTemplate<TStep>(stepId);
				// An id with no template still takes a slot as None, so the indexes stay aligned
				// with the round's steps.
				m_StepTypes.Add(step != null ? (ERoundStepType)step.stepType : ERoundStepType.None);
			}
			m_CurrentStep = -1;

			string roundName = string.IsNullOrEmpty(aRound.roundName) ? string.Empty : LocalizationUtil.LocalizeString(ELocalizationSection.InGame, aRound.roundName);
			m_RoundName.text = roundName;
			m_PopupTitle.text = roundName;

			// Cleared first, so a round with no end event, or with an event that has no title key,
			// does not keep the previous round's title.
			EndOfRoundTitle.text = string.Empty;
			if (!string.IsNullOrEmpty(aRound.endOfRoundEvent))
			{
				TRoundEvent roundEvent = TemplateManager.Instance.GetTemplate<TRoundEvent>(aRound.endOfRoundEvent);
				if (roundEvent != null && !string.IsNullOrEmpty(roundEvent.descriptionTitleKey))
				{
					EndOfRoundTitle.text = LocalizationUtil.LocalizeString(ELocalizationSection.InGame, roundEvent.descriptionTitleKey);
				}
			}
			RefreshSteps();
		}

		public void SetCurrentStep(int aStepIndex)
		{
			m_CurrentStep = aStepIndex;
			RefreshSteps();
		}

		public void SetStealinPhaseTitle()
		{
			m_PopupTitle.text = LocalizationUtil.LocalizeString(ELocalizationSection.InGame, "HUD_ROUND_STEALIN");
		}

		public void ShowRoundPopup()
		{
			gameObject.SetActive(true);
			m_Popup.SetActive(true);
			// Re-enabled here because DisableRoundPopupInput may have turned the button off during
			// an earlier showing.
			m_PopupButton.interactable = true;
			ForceRoundCardInCenter();
		}

		public void DisableRoundPopupInput()
		{
			m_PopupButton.interactable = false;
		}

		/// <summary>
		/// The popup's tap: it closes, then the listeners go on with the round.
		/// </summary>
		public void OnPopupClicked()
		{
			// Stops a second tap, or a tap after the popup was closed another way, from raising
			// the event again.
			if (!m_Popup.activeSelf)
			{
				return;
			}
			m_Popup.SetActive(false);
			RaiseOnRoundPopupClosed();
		}

		public void ForceRoundCardInCenter()
		{
			m_RoundCard.anchoredPosition = m_CenterPosition;
		}

		public void ForceRoundCardInCorner()
		{
			m_Popup.SetActive(false);
			m_RoundCard.anchoredPosition = m_CornerPosition;
		}

		private void RefreshSteps()
		{
			StringBuilder steps = new StringBuilder();
			for (int i = 0; i < m_StepTypes.Count; i++)
			{
				if (i > 0)
				{
					steps.Append(' ');
				}
				// The label key is built from the enum name in upper case; for example, None looks
				// up HUD_STEP_NONE.
				string name = LocalizationUtil.LocalizeString(ELocalizationSection.InGame, "HUD_STEP_" + m_StepTypes[i].ToString().ToUpperInvariant());
				// With three steps and m_CurrentStep at 1, the line reads "A [B] C".
				steps.Append(i == m_CurrentStep ? "[" + name + "]" : name);
			}
			m_Steps.text = steps.ToString();
			m_PopupSteps.text = m_Steps.text;
		}

		protected void RaiseOnRoundPopupClosed()
		{
			if (OnRoundPopupClosed != null)
			{
				OnRoundPopupClosed(this);
			}
		}

		protected override void HideHudScreen()
		{
			// Only the round card is hidden; the popup's state is left as it is.
			m_RoundCard.gameObject.SetActive(false);
		}

		protected override void ShowHudScreen()
		{
			m_RoundCard.gameObject.SetActive(true);
		}
	}
}
