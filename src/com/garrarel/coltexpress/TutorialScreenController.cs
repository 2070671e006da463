/*
 * Gives tutorial steps calls to show, place and hide the parts of the tutorial overlay and to fill
 * its texts. Initialize hides every part, so a step starts from a bare overlay. Every part goes
 * through the static helpers, which check it for null, so a reference missing in the scene is
 * skipped. ShowPointer and ShowActionButton first hide the others of their kind, so only one shows
 * at a time. A tap on the text box is passed on through OnTapped.
 */
using System.Collections.Generic;
using allalor.coltexpress.Tutorial;
using BelmeZa;
using TMPro;
using UnityEngine;

namespace com.garrarel.coltexpress
{
	/// <summary>
	/// The tutorial overlay: the pointers, the screen blocker and the text box that tutorial steps
	/// show and hide. Texts are keys of the tutorial localization section.
	/// </summary>
	public class TutorialScreenController : UIScreen
	{
		/// <summary>
		/// Placed and sized by ShowScreenBlocker; its anchors come from SetScreenBlockerAnchors
		/// unless the whole screen is blocked.
		/// </summary>
		public RectTransform ScreenBlockerRectTransform;
		public RectTransform TextBoxRectTransform;
		public TutorialPointerController LeftPointer;
		public TutorialPointerController RightPointer;
		public GameObject LeftNextArrow;
		public GameObject RightNextArrow;
		public GameObject QuotationMarks;
		public TextMeshProUGUI TextBoxTitle;
		public TextMeshProUGUI TextBoxText;
		public TextMeshProUGUI TextBoxMiddleText;
		public TextMeshProUGUI CharacterNameText;

		/// <summary>
		/// Indexed by EActionButtonType value.
		/// </summary>
		public List<GameObject> ActionButtonIcons = new List<GameObject>();

		/// <summary>
		/// Indexed by ECharacter value; a portrait is moved under the left or right container.
		/// </summary>
		public List<GameObject> CharacterPortraits = new List<GameObject>();
		/// <summary>
		/// ShowCharacterPortrait moves portraits under these containers.
		/// </summary>
		public Transform LeftPortraitContainer;
		public Transform RightPortraitContainer;

		/// <summary>
		/// Raised when the player taps the text box to go on.
		/// </summary>
		public event System.Action OnTapped;

		/// <summary>
		/// Titles and body texts keep their last values; only the character name is cleared,
		/// through HideTextBox.
		/// </summary>
		public void Initialize()
		{
			HideAllPointers();
			HideScreenBlocker();
			HideTextBox();
			HideAllActionButtons();
			HideLeftNextArrow();
			HideRightNextArrow();
			HideQuotationMarks();
		}

		#region Pointers

		/// <summary>
		/// The pointer follows the target, moved by aOffset and turned by aRotation degrees.
		/// </summary>
		public void ShowPointer(TutorialStep.ETutorialPointer aPointer, Vector2 aOffset, float aRotation, TutorialPointerTarget aTarget)
		{
			// Any value other than Left or Right, or a null target, leaves both pointers hidden.
			HideAllPointers();
			TutorialPointerController lPointer = aPointer == TutorialStep.ETutorialPointer.LeftPointer ? LeftPointer : aPointer == TutorialStep.ETutorialPointer.RightPointer ? RightPointer : null;
			if (lPointer == null || aTarget == null)
			{
				return;
			}
			lPointer.SetPointerOffset(aOffset);
			lPointer.SetPointerTarget(aTarget);
			// Sets the z angle outright, replacing any earlier turn instead of adding to it.
			lPointer.transform.localEulerAngles = new Vector3(0f, 0f, aRotation);
			lPointer.gameObject.SetActive(true);
		}

		public void HideAllPointers()
		{
			HideLeftPointer();
			HideRightPointer();
		}

		public void HideLeftPointer()
		{
			HidePointer(LeftPointer);
		}

		public void HideRightPointer()
		{
			HidePointer(RightPointer);
		}

		private static void HidePointer(TutorialPointerController aPointer)
		{
			if (aPointer != null)
			{
				// The target is cleared so a hidden pointer stops following it.
				aPointer.SetPointerTarget(null);
				aPointer.gameObject.SetActive(false);
			}
		}

		#endregion

		#region Screen blocker

		public void SetScreenBlockerAnchors(Vector2 aAnchorMin, Vector2 aAnchorMax, Vector2 aPivot)
		{
			SetAnchors(ScreenBlockerRectTransform, aAnchorMin, aAnchorMax, aPivot);
		}

		/// <summary>
		/// Blocking the entire screen stretches the blocker over its parent.
		/// </summary>
		public void ShowScreenBlocker(Vector2 aPosition, Vector2 aBounds, bool aBlockEntireScreen)
		{
			if (aBlockEntireScreen)
			{
				// Anchors from 0 to 1 with a centred pivot, plus zero position and zero size
				// delta, make the rect fill its parent exactly. This overwrites anchors set by
				// SetScreenBlockerAnchors.
				SetAnchors(ScreenBlockerRectTransform, Vector2.zero, Vector2.one, Vector2.one * 0.5f);
				Place(ScreenBlockerRectTransform, Vector2.zero, Vector2.zero);
			}
			else
			{
				// Otherwise the current anchors are kept, and aPosition and aBounds are measured
				// from them.
				Place(ScreenBlockerRectTransform, aPosition, aBounds);
			}
			SetActive(ScreenBlockerRectTransform, true);
		}

		public void HideScreenBlocker()
		{
			SetActive(ScreenBlockerRectTransform, false);
		}

		#endregion

		#region Text box

		public void SetTextBoxAnchors(Vector2 aAnchorMin, Vector2 aAnchorMax, Vector2 aPivot)
		{
			SetAnchors(TextBoxRectTransform, aAnchorMin, aAnchorMax, aPivot);
		}

		public void ShowTextBox(Vector2 aPosition, Vector2 aBounds)
		{
			// In Unity, sizeDelta is the size only when anchorMin equals anchorMax; with stretched
			// anchors it is the size beyond the anchored area.
			Place(TextBoxRectTransform, aPosition, aBounds);
			SetActive(TextBoxRectTransform, true);
		}

		/// <summary>
		/// Also hides what only shows inside the text box: portraits and the character name.
		/// </summary>
		public void HideTextBox()
		{
			SetActive(TextBoxRectTransform, false);
			foreach (GameObject lPortrait in CharacterPortraits)
			{
				SetActive(lPortrait, false);
			}
			// Cleared so that a later plain text box does not show the last speaker.
			SetText(CharacterNameText, string.Empty);
		}

		public void SetTextBoxTitle(string aKey)
		{
			SetText(TextBoxTitle, Localize(aKey));
		}

		public void SetTextBoxText(string aKey)
		{
			SetText(TextBoxText, Localize(aKey));
		}

		public void SetTextBoxMiddleText(string aKey)
		{
			SetText(TextBoxMiddleText, Localize(aKey));
		}

		public void SetTextBoxCharacterDialogText(ECharacter aCharacter, string aKey)
		{
			SetText(CharacterNameText, LocalizationUtil.LocalizeCharacterName(aCharacter));
			// Dialog goes into the middle text, not into TextBoxText.
			SetText(TextBoxMiddleText, Localize(aKey));
		}

		public void OnClickNext()
		{
			// With no listener attached, a tap does nothing.
			if (OnTapped != null)
			{
				OnTapped();
			}
		}

		public void ShowLeftNextArrow()
		{
			SetActive(LeftNextArrow, true);
		}

		public void HideLeftNextArrow()
		{
			SetActive(LeftNextArrow, false);
		}

		public void ShowRightNextArrow()
		{
			SetActive(RightNextArrow, true);
		}

		public void HideRightNextArrow()
		{
			SetActive(RightNextArrow, false);
		}

		public void ShowQuotationMarks()
		{
			SetActive(QuotationMarks, true);
		}

		public void HideQuotationMarks()
		{
			SetActive(QuotationMarks, false);
		}

		public void ShowActionButton(EActionButtonType aButtonType)
		{
			HideAllActionButtons();
			int lIndex = (int)aButtonType;
			// A value past the list's end leaves all the icons hidden.
			if (lIndex < ActionButtonIcons.Count)
			{
				SetActive(ActionButtonIcons[lIndex], true);
			}
		}

		public void HideAllActionButtons()
		{
			foreach (GameObject lIcon in ActionButtonIcons)
			{
				SetActive(lIcon, false);
			}
		}

		public void ShowCharacterPortrait(ECharacter aCharacter, bool aOnRight)
		{
			int lIndex = (int)aCharacter;
			// A slot that is out of range or empty is ignored.
			if (lIndex >= CharacterPortraits.Count || CharacterPortraits[lIndex] == null)
			{
				return;
			}
			Transform lContainer = aOnRight ? RightPortraitContainer : LeftPortraitContainer;
			if (lContainer != null)
			{
				// Passing false keeps the portrait's local layout, so it takes its place inside
				// the new container.
				CharacterPortraits[lIndex].transform.SetParent(lContainer, false);
			}
			// With no container set, the portrait is shown where it already is.
			CharacterPortraits[lIndex].SetActive(true);
		}

		#endregion

		#region Helpers

		private static string Localize(string aKey)
		{
			// A null or empty key gives an empty string without a lookup, so callers can pass one
			// to clear a text.
			return string.IsNullOrEmpty(aKey) ? string.Empty : LocalizationUtil.LocalizeString(ELocalizationSection.Tutorial, aKey);
		}

		private static void SetText(TextMeshProUGUI aText, string aValue)
		{
			if (aText != null)
			{
				aText.text = aValue;
			}
		}

		/// <summary>
		/// Unity's == treats destroyed objects as null, so destroyed parts are skipped as well.
		/// </summary>
		private static void SetActive(Component aComponent, bool aActive)
		{
			if (aComponent != null)
			{
				aComponent.gameObject.SetActive(aActive);
			}
		}

		private static void SetActive(GameObject aObject, bool aActive)
		{
			if (aObject != null)
			{
				aObject.SetActive(aActive);
			}
		}

		/// <summary>
		/// Leaves position and size untouched; a later Place call sets them relative to these
		/// anchors.
		/// </summary>
		private static void SetAnchors(RectTransform aRect, Vector2 aAnchorMin, Vector2 aAnchorMax, Vector2 aPivot)
		{
			if (aRect == null)
			{
				return;
			}
			aRect.anchorMin = aAnchorMin;
			aRect.anchorMax = aAnchorMax;
			aRect.pivot = aPivot;
		}

		private static void Place(RectTransform aRect, Vector2 aPosition, Vector2 aBounds)
		{
			if (aRect == null)
			{
				return;
			}
			aRect.anchoredPosition = aPosition;
			aRect.sizeDelta = aBounds;
		}

		#endregion
	}
}
