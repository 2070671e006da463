/*
 * Tracks story-mode objectives for a game. It builds them from Objective data through a type
 * switch, keeps them in chapter, round and completed lists, and turns their results into success
 * or game-over outcomes. Objectives are activated as they are added and report back through their
 * OnCompleted event. A success moves the objective to the completed list, queues its
 * NextObjectives into the list it left, and may raise OnAllObjectiveSucceed; a failure opens a
 * single retry-or-quit popup and raises GameFailed. Round objectives are checked and cleared when
 * the game logic ends a round, chapter objectives when ValidateChapterObjective is called, and
 * Initialize must run before the lists are used.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using allalor.coltexpress;
using allalor.coltexpress.Tutorial;
using BelmeZa;
using com.garrarel.coltexpress;
using com.garrarel.coltexpress.templates.Story;

namespace com.garrarel.coltexpress
{
    public class StoryObjectiveManager : MonoSingleton<StoryObjectiveManager>
    {
        #region DATA

        #region private

        /// <summary>
        /// Objectives that must be met over the whole chapter; checked by ValidateChapterObjective,
        /// and emptied by CheckAllObjectiveCompleted once every entry has succeeded.
        /// </summary>
        List<StoryObjective> m_chapterObjectives;
        /// <summary>
        /// Objectives checked and cleared at every round end; also cleared when the game starts.
        /// </summary>
        List<StoryObjective> m_roundObjectives;
        /// <summary>
        /// Succeeded objectives, kept so HasObjective and GetAllObjectives still see them; only
        /// Finalize empties this list.
        /// </summary>
        List<StoryObjective> m_completedObjectives;

        /// <summary>
        /// Set while the game-over popup is up and reset by either popup button, so a second
        /// failure cannot open another popup.
        /// </summary>
        private bool m_popUpIsDisplay;
        #endregion

        #endregion

        #region EVENT
        /// <summary>
        /// Raised by RaiseOnObjectiveCompleted after the objective has been moved to the completed
        /// list; ProcessObjectiveCompleted only reaches it for objectives that did not fail.
        /// </summary>
        public event Action<EObjectiveStatus, StoryObjective> ObjectiveCompleted;
        /// <summary>
        /// Raised from MoveToCompleteList whenever no chapter objective is left unmet after a
        /// completion.
        /// </summary>
        public event Action OnAllObjectiveSucceed;
        /// <summary>
        /// Raised by ShowGameOverPopup with the objectives that failed or stayed unfinished, right
        /// after the popup is requested rather than after the player answers it.
        /// </summary>
        public event Action<List<StoryObjective>> GameFailed;
        #endregion

        #region ACCESSOR
        public bool AllObjectiveCompleted
        {
            // Needs Initialize to have run, since the lists are null before that; completed
            // objectives are not counted.
            get { return (m_chapterObjectives.Count + m_roundObjectives.Count) == 0; }
        }

        // retourne si une objectif existe dans les objectifs 
        public bool HasObjective(EStoryObjective aObjType)
        {
            // Includes completed objectives, so this stays true for an objective that has already
            // been met.
            List<StoryObjective> allObjectives = GetAllObjectives();

            for (int i = 0; i < allObjectives.Count; i++)
            {
                if (allObjectives[i].ID == aObjType)
                {
                    return true;
                }
            }

            return false;
        }

        // retourne s'il existe un objectif comportant une condition de wound count
        public StoryObjective GetObjectiveWithWoundCount()
        {
            List<StoryObjective> allObjectives = GetAllObjectives();

            for (int i = 0; i < allObjectives.Count; i++)
            {
                // Completed objectives are scanned too, in chapter, round, then completed order,
                // and the first match wins.
                int cnt = allObjectives[i].GetMaxWoundCount();

                // A maximum of 1 does not qualify; an objective reporting 2 is returned.
                if (cnt > 1)
                {
                    return allObjectives[i];
                }
            }

            return null;
        }

        public List<StoryObjective> GetAllObjectives()
        {
            // A new list on each call, so callers can change it without touching the manager's
            // lists.
            List<StoryObjective> result = new List<StoryObjective>();

            // Null checks let this run before Initialize and return an empty list.
            if (m_chapterObjectives != null)
            {
                result.AddRange(m_chapterObjectives);
            }
            if (m_roundObjectives != null)
            {
                result.AddRange(m_roundObjectives);
            }
            if (m_completedObjectives != null)
            {
                result.AddRange(m_completedObjectives);
            }
            return result;
        }

        public void SetAllObjectivesToSucceed()
        {
            // Iterates a copy because completion can remove entries from m_chapterObjectives and
            // append follow-ups while the loop runs.
            List<StoryObjective> tempChapterObjectives = new List<StoryObjective>(m_chapterObjectives);
            for (int i = 0; i < tempChapterObjectives.Count; i++)
            {
                tempChapterObjectives[i].AutoCompleteWithSuccess();
            }

            // Must be recursive if the objectives have new objectives after finish
            if (m_chapterObjectives.Count > 0)
            {
                SetAllObjectivesToSucceed();
            }

        }

        public void FailObjective()
        {
            // Does nothing when there is no chapter objective; otherwise only the first one is
            // failed.
            if (m_chapterObjectives.Count < 1)
            {
                return;
            }

            m_chapterObjectives[0].AutoFail();
        }

        #endregion

        #region PUBLIC METHODS

        public void Initialize()
        {
            // Lists are created here rather than in Init, so every other method depends on this
            // call.
            m_chapterObjectives = new List<StoryObjective>();
            m_roundObjectives = new List<StoryObjective>();
            m_completedObjectives = new List<StoryObjective>();

            // Round end and game start drive round-objective validation and clearing.
            Game.Instance.Logic.RoundEnded += OnRoundEnded;
            Game.Instance.Logic.OnGameStarted += OnGameStarted;
        }

        public void Finalize()
        {
            // The game may already be torn down when this runs from OnDestroy, so unsubscribing is
            // skipped in that case.
            if (Game.IsInstantiated == true && Game.Instance.Logic != null)
            {
                Game.Instance.Logic.OnGameStarted -= OnGameStarted;
                Game.Instance.Logic.RoundEnded -= OnRoundEnded;
            }

            // ClearObjectiveList deactivates each objective before emptying the list.
            ClearObjectiveList(m_chapterObjectives);
            ClearObjectiveList(m_roundObjectives);
            ClearObjectiveList(m_completedObjectives);
        }

        public void SetChapterObjectives(List<Objective> aObjectives)
        {
            // Replaces the previous chapter set, deactivating the old objectives first.
            ClearObjectiveList(m_chapterObjectives);
            AddObjectivesToList(aObjectives, m_chapterObjectives);

            // Shows the wound display on the HUD each time chapter objectives are set.
            Game.Instance.Logic.HUDManager.ShowWound();
        }

        public void SetRoundObjectives(List<Objective> aObjectives)
        {
            // Appends without clearing. Because OnGameStarted clears this list, round objectives
            // set before the game starts are dropped.
            AddObjectivesToList(aObjectives, m_roundObjectives);
        }

        #endregion

        #region PRIVATE METHODS

        void OnGameStarted()
        {
            ClearObjectiveList(m_roundObjectives);
        }

        private void AddObjectivesToList(List<Objective> aObjectives, List<StoryObjective> ls)
        {
            // A null list adds nothing.
            if (aObjectives == null)
            {
                return;
            }
            for (int i = 0; i < aObjectives.Count; i++)
            {
                // CreateObjective throws for an unknown type instead of returning null.
                var cur = CreateObjective(aObjectives[i]);
                if (cur != null)
                {
                    // Grouping Objectives
                    if (cur.GroupIndex != -1)
                    {
                        // This will either add to a group or create new group, return null when done.
                        StoryObjective finalObjective = AddObjectiveToGroup(cur, ls);
                        // A GroupIndex of -1 means ungrouped. Example: three objectives with
                        // GroupIndex 2 in one call: the first comes back wrapped in a new
                        // ObjObjectiveGroup that is added and activated, and the second and third
                        // are absorbed into that group.
                        if (finalObjective != null)
                        {
                            cur = finalObjective;
                        }
                        else
                        {
                            // Absorbed objectives are neither subscribed nor activated here; their
                            // group stands for them in the list.
                            continue;
                        }
                    }

                    // This subscription is the only path by which an objective's result reaches
                    // the manager.
                    cur.OnCompleted += ProcessObjectiveCompleted;
                    ls.Add(cur);

                    // Activated after being added, so an immediate completion finds it in the
                    // list.
                    cur.Activate();
                }
            }
        }

        // Create group or add objective to group
        StoryObjective AddObjectiveToGroup(StoryObjective objective, List<StoryObjective> listToAddTo)
        {
            // Find existing group of the objective and add
            for (int i = 0; i < listToAddTo.Count; i++)
            {
                // Only the target list is searched, so a group in the chapter list does not absorb
                // a round objective with the same index.
                if (listToAddTo[i].GroupIndex == objective.GroupIndex)
                {
                    var group = listToAddTo[i] as ObjObjectiveGroup;
                    if (group == null)
                    {
                        // A matching entry that is not a group is logged and skipped. If no group
                        // is found later, a new group is created beside it.
                        Debug.LogError("Objective with group index not in a group");
                        continue;
                    }
                    group.AddObjective(objective);

                    // Null tells AddObjectivesToList that the objective was absorbed and must not
                    // be added on its own.
                    return null;
                }
            }

            // First time we found this group, return a temporary group so it'll be added into the groups
            return new ObjObjectiveGroup(objective);
        }

        /// <summary>
        /// Null lists are ignored so Finalize can run before Initialize.
        /// </summary>
        private void ClearObjectiveList(List<StoryObjective> objectives)
        {
            if (objectives == null)
            {
                return;
            }

            for (int i = 0; i < objectives.Count; i++)
            {
                objectives[i].Deactivate();
            }

            objectives.Clear();
        }

        public static StoryObjective CreateObjective(Objective objective)
        {
            // The integer type from the data is cast directly, and any value not listed below
            // reaches the throw at the end.
            EStoryObjective type = (EStoryObjective)objective.objectiveType;
            switch (type)
            {
                case EStoryObjective.BeAtPosAtStep:
                    return new ObjBeAtPosAtStep(objective);
                case EStoryObjective.GetShotLessThan:
                    return new ObjGetShotLessThan(objective);
                case EStoryObjective.ShootMultipleTargetsWithVolleyGun:
                    return new ObjVolleyGunShootMultipleTarget(objective);
                case EStoryObjective.PickLootOfType:
                    return new ObjPickLootOfType(objective);
                case EStoryObjective.ReceiveLessBulletThanChar:
                    return new ObjReceiveLessBulletThanChar(objective);
                case EStoryObjective.CharHasLoot:
                    return new ObjCharHasLootType(objective);
                case EStoryObjective.CharUsedActionOnStep:
                    return new ObjCharDoActionAtStep(objective);
                case EStoryObjective.GetMoreLootTypeThanChar:
                    return new ObjGetMoreLootTypeThanChar(objective);
                case EStoryObjective.CharacterGetsHitByFlames:
                    return new ObjCharacterGetsHitByFlames(objective);
                case EStoryObjective.CharacterGetShotByGatlinGun:
                    return new ObjCharacterGetShotByGatlinGun(objective);
                case EStoryObjective.CharacterHitByDynamite:
                    return new ObjCharacterHitByDynamite(objective);
                case EStoryObjective.CharacterInUnhookedWagon:
                    return new ObjCharacterInUnhookedWagon(objective);
                case EStoryObjective.CharacterKnockedOffTrain:
                    return new ObjCharacterKnockedOffTrain(objective);
                case EStoryObjective.CharacterPullsBrake:
                    return new ObjCharacterPullsBrake(objective);
                case EStoryObjective.CharacterShootNumberOfTargetsWithGatlinGun:
                    return new ObjCharacterShootNumberOfTargetsWithGatlinGun(objective);
                case EStoryObjective.DynamiteExplodeInWagon:
                    return new ObjDynamiteExplodeInWagon(objective);
                case EStoryObjective.GetLootFromAllWagon:
                    return new ObjGetLootFromAllWagon(objective);
                case EStoryObjective.GetLootValueByRound:
                    return new ObjGetLootValueByRound(objective);
                case EStoryObjective.GetPunchedByCharacter:
                    return new ObjGetPunchedByCharacter(objective);
                case EStoryObjective.GetPunchedFirstByCharacter:
                    return new ObjGetPunchedFirstByCharacter(objective);
                case EStoryObjective.HaveLootAmountInTargetWagon:
                    return new ObjHaveLootAmountInTargetWagon(objective);
                case EStoryObjective.OnlyOneCharacterCanUseGatlinGun:
                    return new ObjOnlyOneCharacterCanUseGatlinGun(objective);
                case EStoryObjective.ReceiveBulletFromCharacters:
                    return new ObjReceiveBulletFromCharacters(objective);
                case EStoryObjective.CharactersAtPositionAtRound:
                    return new ObjCharactersAtPositionAtRound(objective);
                case EStoryObjective.CharactersInWagonWithLoot:
                    return new ObjCharactersInWagonWithLoot(objective);
                case EStoryObjective.KillXDeputies:
                    return new ObjKillXDeputies(objective);
                case EStoryObjective.UseVolleygunXTimes:
                    return new ObjUseVolleygunMultipleTime(objective);
                case EStoryObjective.CharInAnyWagonAtRound:
                    return new ObjCharInAnyWagonAtRound(objective);
                case EStoryObjective.BanditsNeedToReceiveBulletByRound:
                    return new ObjBanditsNeedToReceiveBulletByRound(objective);
                case EStoryObjective.GunSlinger:
                    return new ObjGunSlinger(objective);
                case EStoryObjective.CharacterGetLootAmount:
                    return new ObjCharacterGetLootAmount(objective);
                case EStoryObjective.CharacterOnTopOfMarshallAtWagon:
                    return new ObjCharacterOnTopOfMarshallAtWagon(objective);
            }

            // Unknown objective types stop the whole AddObjectivesToList call partway through.
            throw new ArgumentOutOfRangeException();
        }

        /// <summary>
        /// Returns true if all objectives have been completed.
        /// </summary>
        public bool ValidateChapterObjective(out List<StoryObjective> failed)
        {
            // ValidateObjectivesInList moves each met objective to the completed list as it goes.
            bool res = true;

            if (ValidateObjectivesInList(m_chapterObjectives, out failed) == false)
            {
                // Something wrong happen
                ShowGameOverPopup(failed);
                res = false;
            }

            // The chapter list is cleared whether validation passed or not, so a second call finds
            // it empty and returns true.
            ClearObjectiveList(m_chapterObjectives);

            return res;
        }

        void OnRoundEnded(Round round)
        {
            List<StoryObjective> failed;
            // Unfinished round objectives end the game at the round boundary.
            if (ValidateObjectivesInList(m_roundObjectives, out failed) == false)
            {
                // Something wrong happen
                ShowGameOverPopup(failed);
            }
            // Round objectives last a single round; follow-ups queued during validation are
            // cleared here as well.
            ClearObjectiveList(m_roundObjectives);
        }

        void ProcessObjectiveCompleted(EObjectiveStatus status, StoryObjective objective)
        {
            // Deactivated first so the objective stops reacting before any popup or completion
            // handling.
            objective.Deactivate();
            // Reads the objective's own Status rather than the status argument.
            if (objective.Status == EObjectiveStatus.Failed)
            {
                // The popup need a list of objective
                ShowGameOverPopup(new List<StoryObjective> { objective});
            }
            else
            {
                RaiseOnObjectiveCompleted(objective);
            }
        }

        /// <summary>
        /// Return true if there are no uncompleted objectives
        /// </summary>
        bool ValidateObjectivesInList(List<StoryObjective> obj, out List<StoryObjective> uncompletedObj)
        {
            // Example: with [A met, B unmet], B is added here, A is moved to completed, and the
            // method returns false.
            uncompletedObj = new List<StoryObjective>();

            // Walks backwards because MoveToCompleteList removes the entry from this same list and
            // may append follow-ups at its end; follow-ups appended past the index are not
            // evaluated in this pass. Once every chapter objective is done the list is emptied, so
            // indexes past its end are skipped.
            for (int i = obj.Count - 1; i >= 0; i--)
            {
                if (i >= obj.Count)
                {
                    continue;
                }
                // Check if objective status has already been changed
                if ((int)obj[i].Status == 0)
                {
                    // The objective hasn't been check, so do it now.
                    obj[i].EvaluateObjectiveStatus();
                }
                // Add objective on the uncompleted list
                if (obj[i].IsCompleted == false)
                {
                    // Objectives that are still unmet stay in the list; only the caller's clear
                    // removes them.
                    uncompletedObj.Add(obj[i]);
                }
                else
                {
                    // Moving removes the entry, may queue follow-ups and may raise
                    // OnAllObjectiveSucceed.
                    MoveToCompleteList(obj[i]);
                }
            }
            return uncompletedObj.Count == 0;
        }

        private void ShowGameOverPopup(List<StoryObjective> aUncompleted)
        {
            // Later failures are ignored while the popup is shown, so only the first failure text
            // is displayed.
            if (m_popUpIsDisplay)
            {
                return;
            }

            // The game is paused before the popup so nothing more happens behind it.
            Game.Instance.Logic.PauseGame();
            m_popUpIsDisplay = true;
            TutorialManager.Instance.ClearAllTutorials();

            // Setting the popup
            string title = LocalizationUtil.LocalizeString(ELocalizationSection.MainMenuPopUps, "LABEL_MAIN_POPUP_HEADER_GAMEOVER");

            // Debug text
            string text = "+You failed...but nobody know why. Sad story!+";
            // The fallback text is kept when the first objective has no failure text.
            if (aUncompleted.Count > 0 && string.IsNullOrEmpty(aUncompleted[0].FailedText) == false)
            {
                text = aUncompleted[0].FailedText;
            }

            // Show screen
            Game.Instance.ShowScreen(EScreen.GenericPopupScreen, (UIScreen screen) =>
            {
                var popup = (GenericPopupScreen)screen;
                popup.Title = title;
                popup.Text = text;
                // Both handlers reset m_popUpIsDisplay before restarting or quitting.
                popup.OnOkClick += OnOkClick;
                popup.OnCancelClick += OnCancelClick;
                popup.OkButtonText = LocalizationUtil.LocalizeString(ELocalizationSection.PauseScreen, "PAUSE_BTN_RESTART");
                popup.CancelButtonText = LocalizationUtil.LocalizeString(ELocalizationSection.MainMenuPopUps, "LABEL_MAIN_QUIT_POPUP_QUIT_BUTTON");

                popup.DelayHide = true;
            });

            // Round UI input is disabled so only the popup buttons respond.
            Game.Instance.Logic.HUDManager.RoundScreen.ForceRoundCardInCorner();
            Game.Instance.Logic.HUDManager.RoundScreen.DisableRoundPopupInput();

            RaiseOnGameFailed(aUncompleted);
        }

        void MoveToCompleteList(StoryObjective aObjective)
        {
            // Deactivated here as well, because RaiseOnObjectiveCompleted can be called directly.
            m_completedObjectives.Add(aObjective);
            aObjective.Deactivate();

            // Follow-ups go into the same list the objective left, so chapter follow-ups stay
            // chapter objectives.
            if (m_chapterObjectives.Contains(aObjective))
            {
                m_chapterObjectives.Remove(aObjective);
                AddObjectivesToList(aObjective.NextObjectives, m_chapterObjectives);
            }

            if (m_roundObjectives.Contains(aObjective))
            {
                m_roundObjectives.Remove(aObjective);
                AddObjectivesToList(aObjective.NextObjectives, m_roundObjectives);
            }

            // Checked after each completion, so OnAllObjectiveSucceed can fire more than once
            // while no chapter objective is left unmet.
            if (CheckAllObjectiveCompleted())
            {
                RaiseOnAllObjectiveSucceed();
            }
        }

        bool CheckAllObjectiveCompleted()
        {
            // Any objective not succeeded (Incomplete or Failed) blocks success; succeeded ones
            // left in the list are moved to completed below.
            int cnt = m_chapterObjectives.Count( x=> x.Status != EObjectiveStatus.Success);
            // An empty chapter list gives a count of zero, so completing a round objective then
            // also reports all succeeded.
            if (cnt > 0)
            {
                return false;
            }

            // Hack for manually completed objectives
            m_completedObjectives.AddRange(m_chapterObjectives);
            // Objectives in the chapter list at this point have all succeeded.
            m_chapterObjectives.Clear();


            return true;
        }

        void OnOkClick()
        {
            m_popUpIsDisplay = false;
            // Restarts the game with the objective-failed retry reason.
            Game.Instance.Retry(EEndGameReason.RetryObjectiveFailed);
        }

        private void OnCancelClick()
        {
            m_popUpIsDisplay = false;
            // Quits to the main menu with the objective-failed quit reason.
            Game.Instance.QuitGame(EEndGameReason.QuitObjectiveFailed, EScreen.MainMenuScreen, false, null);
        }

        #endregion

        #region TOOLS

        public void RaiseOnObjectiveCompleted(StoryObjective aObjective)
        {
            // The objective is moved before listeners are called, so they see the updated lists.
            MoveToCompleteList(aObjective);

            if (ObjectiveCompleted != null)
            {
                ObjectiveCompleted(aObjective.Status, aObjective);
            }
        }

        private void RaiseOnAllObjectiveSucceed()
        {
            if (OnAllObjectiveSucceed != null)
            {
                OnAllObjectiveSucceed();
            }
        }

        private void RaiseOnGameFailed(List<StoryObjective> aUncompleted)
        {
            if (GameFailed != null)
            {
                GameFailed(aUncompleted);
            }
        }
        #endregion

        /// <summary>
        /// Does nothing; the lists and event hooks are created in Initialize.
        /// </summary>
        protected override void Init()
        {
            
        }

        void OnDestroy()
        {
            // Unhooks game events and deactivates all objectives when the object is destroyed.
            Finalize();
        }
    }
}
