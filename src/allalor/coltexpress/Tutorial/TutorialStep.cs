/*
 * One tutorial step kept as a ScriptableObject. Its public fields describe the UI overlays (text
 * box, pointer, screen blocker, portrait), the input, action-button and camera limits, and the
 * forced game-phase changes to apply when the step is entered. EnterStep applies these settings
 * and initialises the step's dependencies and jumps. Update then raises
 * TutorialStepCompletedTrigger once every dependency verifies; until then, it lets each StepJump
 * check whether to move the tutorial elsewhere. ExitStep undoes the limits and hides the overlays.
 * Shared state written here includes ActionButtCreator's static fields and the TutorialManager
 * singleton.
 */
using allalor.coltexpress.input;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using System;
using UnityEngine.UI;
using BelmeZa;
using System.Reflection;
using com.garrarel.coltexpress;

namespace allalor.coltexpress.Tutorial
{
    [Serializable]
    public class TutorialStep : ScriptableObject
    {
        public delegate void OnTutorialStepCompleted();
        /// <summary>
        /// Update raises this on every call while all dependencies hold; the step itself does not
        /// stop after the first raise.
        /// </summary>
        public event OnTutorialStepCompleted TutorialStepCompletedTrigger;

        public enum ETutorialPointer { NoPointer, LeftPointer, RightPointer }

        public void Update()
        {
            // An empty Dependencies list passes TrueForAll, so such a step reports completion on
            // its first Update.
            if (VerifyDependencies())
            {
                if (TutorialStepCompletedTrigger != null)
                    TutorialStepCompletedTrigger();
            }
            else
            {
                // Step jumps are checked only while the completion conditions fail, so completion
                // takes precedence over any jump on the same frame.
                for (int i = 0; i < StepJumps.Count; i++)
                {
                    TutorialStepJump lStepJump = StepJumps[i];
                    if (lStepJump != null)
                        lStepJump.Update();
                }
            }
        }

        public List<EInputSelectionOrder> GetBlockedSelectionOrders()
        {
            List<EInputSelectionOrder> lResult = new List<EInputSelectionOrder>();

            string log = string.Empty;

            // Enum.GetValues and Enum.GetNames list values in the same order, sorted by underlying
            // value, so index i refers to the same member in both arrays.
            EInputSelectionOrder[] values = Enum.GetValues(typeof(EInputSelectionOrder)).OfType<EInputSelectionOrder>().ToArray();
            string[] names = Enum.GetNames(typeof(EInputSelectionOrder));

            for (int i = 0; i < values.Length; i++)
            {
                // Bit i of SelectionOrderMaskField selects the i-th enum value; for example, a
                // mask of 5 has bits 0 and 2 set and selects the first and third values.
                int lPower = (int)(Mathf.Pow(2, i));
                if ((SelectionOrderMaskField & lPower) == lPower)
                {
                    lResult.Add(values[i]);
                    log += names[i] + ", ";
                }
            }

            return lResult;
        }

        /// <summary>
        /// Repeats the entry-time pointer lookup each time ActionButtonCreator reports a new
        /// button, so a target that only appears together with a button can still receive the
        /// pointer.
        /// </summary>
        private void OnNewActionButtonCreatedHandler()
        {
            if (PointerFoundTarget)
            {
                return;
            }

            // Together, the null-or-empty test and the Trim test reject a PointerTargetID made
            // only of whitespace.
            if (PointerToShow != ETutorialPointer.NoPointer
                    && !string.IsNullOrEmpty(PointerTargetID)
                    && PointerTargetID.Trim() != string.Empty)
            {

                List<TutorialPointerTarget> lPointerTargets = GetPointerTargets();
                if (lPointerTargets.Count > 0)
                {
                    // Only the first matching target is pointed at, which is the earliest live
                    // registration under that ID.
                    MonoSingleton<TutorialManager>.Instance.TutorialScreen.ShowPointer(PointerToShow, PointerPosition, PointerRotation, lPointerTargets[0]);
                    PointerFoundTarget = false;
                }
            }
        }
        public string TutorialStepName = string.Empty;
        public List<TutorialDependency> Dependencies = new List<TutorialDependency>();

        private List<TutorialPointerTarget> GetPointerTargets()
        {
            List<TutorialPointerTarget> targets = TutorialPointerTarget.GetPointerTargets(PointerTargetID);
            // The special rule keeps only targets whose ActionType and TargetCharacter equal the
            // integer values of the configured enums and whose parent object is named "Cards".
            if (PointerUseSpecialRule)
            {
                targets = targets
                    .Where(t => t.ActionType == (int)PointerTargetActionType
                                && t.TargetCharacter == (int)PointerTargetCharacter
                                && t.transform.parent.name == "Cards")
                    .ToList();
            }
            return targets;
        }
        public void EnterStep()
        {
            // EnterStep subscribes to new-button events and ExitStep unsubscribes, so the two
            // calls must come in pairs or the handler stays attached.
            PointerFoundTarget = false;
            ActionButtonCreator.OnNewActionButtonCreated += OnNewActionButtonCreatedHandler;
            DoNotDeactivateButtons = new List<Button>();
			// The stealing phase is triggered only when a current round exists, while the scheming
			// phase is triggered unconditionally.
			if (ForceTriggerStealingPhase && MonoSingleton<Game>.Instance.Logic.CurrentRound != null)
				MonoSingleton<Game>.Instance.Logic.CurrentRound.TriggerActionPhase();
			if (ForceTriggerSchemingPhase)
				MonoSingleton<Game>.Instance.Logic.TriggerSchemingPhase();
            if (BlockActionButtons)
            {
                // The limits go into ActionButtonCreator's static fields and the visible buttons
                // are refreshed so that they obey them at once; ExitStep resets the fields to 0,
                // -1 and 0.
                ActionButtonCreator.ActionButtonsToBlockMask = this.ActionButtonsMaskField;
                ActionButtonCreator.AllowedMoveWagonIndex = AllowedWagonIndex;
                ActionButtonCreator.ForbiddenCharactersMask = this.ForbiddenCharactersMask;
                ActionButtonCreator.RefreshAllShowedButtons();
            }
			if (ForcePauseGame)
				MonoSingleton<Game>.Instance.Logic.PauseGame();
			
            if (PointerToShow != ETutorialPointer.NoPointer 
                && !string.IsNullOrEmpty(PointerTargetID) 
                && PointerTargetID.Trim() != string.Empty)
            {
                
                List<TutorialPointerTarget> lPointerTargets = GetPointerTargets();
                if (lPointerTargets.Count > 0)
                {
                    MonoSingleton<TutorialManager>.Instance.TutorialScreen.ShowPointer(PointerToShow, PointerPosition, PointerRotation, lPointerTargets[0]);
                    PointerFoundTarget = false;
                }
            }

            // PreventRoundPopupFromShowingInCenter overrides ShowRoundsPopupOnCenter and forces
            // the corner placement; it is also copied to the manager until ExitStep clears it.
            if (ShowRoundsPopupOnCenter && !PreventRoundPopupFromShowingInCenter)
            {
				MonoSingleton<Game>.Instance.Logic.HUDManager.RoundScreen.ForceRoundCardInCenter();
            }
            else if(ShowRoundsPopupInCorner || PreventRoundPopupFromShowingInCenter)
            {
				MonoSingleton<Game>.Instance.Logic.HUDManager.RoundScreen.ForceRoundCardInCorner();
            }
            if(PreventRoundPopupFromShowingInCenter)
            {
                MonoSingleton<TutorialManager>.Instance.PreventRoundPopupFromShowingInCenter = PreventRoundPopupFromShowingInCenter;
            }

            if (ShowScreenBlocker)
            {
                // Anchors and pivot are set before the blocker is shown, so the position and
                // bounds are read against the new anchors; the text box follows the same order
                // below.
                MonoSingleton<TutorialManager>.Instance.TutorialScreen.SetScreenBlockerAnchors(ScreenBlockerAnchorMin, ScreenBlockerAnchorMax, ScreenBlockerPivotPoint);
                MonoSingleton<TutorialManager>.Instance.TutorialScreen.ShowScreenBlocker(ScreenBlockerPosition, ScreenBlockerBounds, BlockEntireScreen);
            }

            if (ShowTutorialTextPopup)
            {
                MonoSingleton<TutorialManager>.Instance.TutorialScreen.SetTextBoxAnchors(TextBoxAnchorMin, TextBoxAnchorMax, TextBoxPivotPoint);
                MonoSingleton<TutorialManager>.Instance.TutorialScreen.ShowTextBox(TextBoxPosition, TextBoxBounds);
                if (ShowLeftNextArrow)
                {
                    MonoSingleton<TutorialManager>.Instance.TutorialScreen.ShowLeftNextArrow();
                }
                if (ShowRightNextArrow)
                {
                    MonoSingleton<TutorialManager>.Instance.TutorialScreen.ShowRightNextArrow();
                }
                if (ShowActionButtonIcon)
                {
                    MonoSingleton<TutorialManager>.Instance.TutorialScreen.ShowActionButton(ActionButtonToShow);
                }
                // Title, text and middle-text keys are applied whether or not they are empty.
                MonoSingleton<TutorialManager>.Instance.TutorialScreen.SetTextBoxTitle(TextBoxTitleKey);
                MonoSingleton<TutorialManager>.Instance.TutorialScreen.SetTextBoxText(TextBoxTextKey);
                MonoSingleton<TutorialManager>.Instance.TutorialScreen.SetTextBoxMiddleText(TextBoxMiddleTextKey);
                if (ShowQuotationMarks)
                    MonoSingleton<TutorialManager>.Instance.TutorialScreen.ShowQuotationMarks();
                // A portrait always adds quotation marks and then sets the character dialog text
                // from TextBoxMiddleTextKey, after the plain middle text has been set above.
                if (CharacterPortraitToShow != ECharacter.None)
                {
                    MonoSingleton<TutorialManager>.Instance.TutorialScreen.ShowCharacterPortrait(CharacterPortraitToShow, ShowPortraitOnRight);
                    MonoSingleton<TutorialManager>.Instance.TutorialScreen.ShowQuotationMarks();
                    MonoSingleton<TutorialManager>.Instance.TutorialScreen.SetTextBoxCharacterDialogText(CharacterPortraitToShow, TextBoxMiddleTextKey);
                }
            }
            if (BlockClickDetection)
            {
                // The blocked orders are decoded from SelectionOrderMaskField; ExitStep unblocks
                // the same decoded set.
                InputManager.Instance.BlockClickDetectionOrders(GetBlockedSelectionOrders());
            }
            // Each camera flag only switches its tutorial mode on here, passing true; ExitStep
            // switches all three off, whatever this step enabled.
            CameraMovement lCameraMovements = CameraUtils.GetCamera(ECameraCategoryType.Gameplay).GetComponent<CameraMovement>();
            if (lCameraMovements != null)
            {
                if (BlockCameraZoom)
                {
                    lCameraMovements.SetTutorialCameraZoomActive(BlockCameraZoom);
                }
                if(BlockCameraHorizontalMovements)
                {
                    lCameraMovements.SetTutorialCameraHorizontalTranslationActive(BlockCameraHorizontalMovements);
                }
                if (BlockCameraVerticalMovements)
                {
                    lCameraMovements.SetTutorialCameraVerticalTranslationActive(BlockCameraVerticalMovements);
                }
                if(SetFocusOnWagon)
                {
                    lCameraMovements.ForceCameraFocus(WagonToFocus, FocusCameraDepth, FocusCameraHeightLayer);
                }
            }
            // Dependencies and jumps are initialised last, once the UI and game state for the step
            // are in place.
            SetUpDependencies();
        }
        public void ExitStep(TutorialStep aNextStep)
        {
            Debug.Log("TutorialStep.ExitStep()");
            ActionButtonCreator.OnNewActionButtonCreated -= OnNewActionButtonCreatedHandler;
            StopDependencies();
            
            // The game is resumed only when a next step exists and does not pause it itself; with
            // no next step, ResumeGame is not called here.
            if (aNextStep != null && !aNextStep.ForcePauseGame)
                MonoSingleton<Game>.Instance.Logic.ResumeGame();

            ActionButtonCreator.ActionButtonsToBlockMask = 0;
            ActionButtonCreator.AllowedMoveWagonIndex = -1;
            ActionButtonCreator.ForbiddenCharactersMask = 0;
            CameraMovement lCameraMovements = CameraUtils.GetCamera(ECameraCategoryType.Gameplay).GetComponent<CameraMovement>();
            if (lCameraMovements != null)
            {
                lCameraMovements.SetTutorialCameraZoomActive(false);
                lCameraMovements.SetTutorialCameraHorizontalTranslationActive(false);
                lCameraMovements.SetTutorialCameraVerticalTranslationActive(false);
            }
            MonoSingleton<TutorialManager>.Instance.PreventRoundPopupFromShowingInCenter = false;
            // Unblocking runs even when BlockClickDetection is false, using this step's mask.
            InputManager.Instance.UnblockClickDetectionOrders(GetBlockedSelectionOrders());
            // Without a tutorial screen, only the overlay hiding is skipped; the input, button and
            // camera state has already been restored above.
            if(MonoSingleton<TutorialManager>.Instance.TutorialScreen == null)
                return;
            MonoSingleton<TutorialManager>.Instance.TutorialScreen.HideAllPointers();
            MonoSingleton<TutorialManager>.Instance.TutorialScreen.HideScreenBlocker();
            MonoSingleton<TutorialManager>.Instance.TutorialScreen.HideLeftPointer();
            MonoSingleton<TutorialManager>.Instance.TutorialScreen.HideRightPointer();
            MonoSingleton<TutorialManager>.Instance.TutorialScreen.HideTextBox();
            MonoSingleton<TutorialManager>.Instance.TutorialScreen.HideAllActionButtons();
            MonoSingleton<TutorialManager>.Instance.TutorialScreen.HideLeftNextArrow();
            MonoSingleton<TutorialManager>.Instance.TutorialScreen.HideRightNextArrow();
            MonoSingleton<TutorialManager>.Instance.TutorialScreen.HideQuotationMarks();
        }

        #region dependencies
        
        private bool VerifyDependencies()
        {
            return Dependencies.TrueForAll((d) => { return (d.Verify()); });
        }

        private void SetUpDependencies()
        {
            foreach (TutorialDependency d in Dependencies)
            {
                d.Init();
            }
            foreach (TutorialStepJump s in StepJumps)
            {
                s.SetUpDependencies();
            }
        }
        private void StopDependencies()
        {
            foreach (TutorialDependency d in Dependencies)
            {
                d.Cease();
            }
            foreach (TutorialStepJump s in StepJumps)
            {
                s.StopDependencies();
            }
        }

        #endregion

        #region attributes

        //LeftArrow
        public bool ShowArrow = false;

        //TextBox
        public bool UseText = false;
        public string TutorialTextToDisplay = string.Empty;

        //Dependencies
        public bool ShowDependencies = false;

        //Step jumps
        public bool ShowJumpSteps = false;

        /// <summary>
        /// EnterStep replaces this with a new empty list each time the step starts.
        /// </summary>
        public List<Button> DoNotDeactivateButtons;

        public bool TutorialTextpopupFoldout = false;
        public bool ShowTutorialTextPopup = false;
        public bool ShowPopupNextArrow = false;
        public Vector2 TextBoxPosition = Vector2.zero;
        public Vector2 TextBoxAnchorMin = Vector2.one * 0.5f;
        public Vector2 TextBoxAnchorMax = Vector2.one * 0.5f;
        public Vector2 TextBoxPivotPoint = Vector2.one * 0.5f;
        public Vector2 TextBoxBounds = Vector2.zero;
        public string TextBoxTitleKey = string.Empty;
        public string TextBoxTextKey = string.Empty;
        public string TextBoxMiddleTextKey = string.Empty;
        public bool ShowLeftNextArrow = false;
        public bool ShowRightNextArrow = false;
        public bool ShowActionButtonIcon = false;
        public EActionButtonType ActionButtonToShow = EActionButtonType.MoveCamera;
        public bool ShowPortraitOnRight = false;
        public ECharacter CharacterPortraitToShow = ECharacter.None;

        public bool ScreenBlockerFoldout = false;
        public bool ShowScreenBlocker = false;
        public bool BlockEntireScreen = false;
        public Vector2 ScreenBlockerPosition;
        public Vector2 ScreenBlockerAnchorMin = Vector2.one * 0.5f;
        public Vector2 ScreenBlockerAnchorMax = Vector2.one * 0.5f;
        public Vector2 ScreenBlockerPivotPoint = Vector2.one * 0.5f;
        public Vector2 ScreenBlockerBounds;

        public bool BlockClickDetection = false;
        /// <summary>
        /// A bit mask over EInputSelectionOrder values, decoded by GetBlockedSelectionOrders.
        /// </summary>
        public int SelectionOrderMaskField;

        public bool BlockActionButtons = false;
        /// <summary>
        /// Copied to ActionButtonCreator.ActionButtonsToBlockMask when BlockActionButtons is set.
        /// </summary>
        public int ActionButtonsMaskField;

        public int ForbiddenCharactersMask = 0;

        public bool ShowCameraOptionsFocusGroup = false;
        public bool BlockCameraZoom = false;
        public bool BlockCameraHorizontalMovements = false;
        public bool BlockCameraVerticalMovements = false;
        public bool SetFocusOnWagon = false;
        /// <summary>
        /// -1 matches the value ExitStep restores in ActionButtonCreator.AllowedMoveWagonIndex.
        /// </summary>
        public int AllowedWagonIndex = -1;
        public int WagonToFocus = 0;
        public ECameraDepthLayer FocusCameraDepth = ECameraDepthLayer.Mid;
        public EWagonHeightLayer FocusCameraHeightLayer = EWagonHeightLayer.Ground;

        public bool PopupsOptionsFoldout = false;
        public bool ShowRoundsPopupOnCenter = false;
        public bool ShowRoundsPopupInCorner = false;
        public bool PreventRoundPopupFromShowingInCenter = false;
		public bool ForceTriggerSchemingPhase = false;
		public bool ForceTriggerStealingPhase = false;
		public bool ForcePauseGame = false;
        public bool ShowQuotationMarks = false;

        //Pointer
        public bool PointerFoldout = false;
        public ETutorialPointer PointerToShow = ETutorialPointer.NoPointer;
        public float PointerRotation = 0;
        public float PointerHeightPercentage = 0.1f;
        public Vector2 PointerPosition = Vector2.zero;
        public bool PointerFoundTarget = false;
        /// <summary>
        /// Key looked up in the TutorialPointerTarget registry; a blank value means no pointer is
        /// shown even when PointerToShow is set.
        /// </summary>
        public string PointerTargetID = string.Empty;
        public bool PointerUseSpecialRule = false;
        public ECharacter PointerTargetCharacter = ECharacter.None;
        public EActionType PointerTargetActionType = EActionType.None;

        //Steps Jump section
        public List<TutorialStepJump> StepJumps = new List<TutorialStepJump>();
        #endregion
    }
}
