/*
 * Singleton that loads every ScriptedTutorial asset under Resources/Tutorials, keyed by
 * TutorialID, and maps each TTutorial template to its tutorialKey. StartTutorial only queues a
 * tutorial and starts watching its start dependencies. Every frame, Update starts the first queued
 * tutorial whose dependencies all verify, provided none is running, and forwards OnUpdate to the
 * running one. Tutorial steps read TutorialScreen and PreventRoundPopupFromShowingInCenter and
 * call JumpToStep here. Until Initialize has run, both dictionaries are empty and StartTutorial
 * does nothing.
 */
using com.garrarel.coltexpress.templates.Tutorial;
using UnityEngine;
using System.Collections.Generic;
using System.Linq;
using com.garrarel.coltexpress;
using BelmeZa;
using JsonFx.Json;

namespace allalor.coltexpress.Tutorial
{
    public class TutorialManager : MonoSingleton<TutorialManager>
    {

        [HideInInspector]
        public ScriptedTutorial CurrentTutorial = null;
		
		public bool IsIgnoringRequirements = false;
		
		public TutorialScreenController TutorialScreen;

        public Dictionary<string, ScriptedTutorial> TutorialObjects = new Dictionary<string, ScriptedTutorial>();

        public Dictionary<TTutorial, string> TutorialTemplates = new Dictionary<TTutorial, string>();

        public List<ScriptedTutorial> m_QueuedTutorials = new List<ScriptedTutorial>();

        public event System.Action<int> TutorialStarted;

        public event System.Action<string> TutorialEnded;

        public event System.Action<string> TutorialEventRaised;

		private bool m_IsInitialized = false;
		
		public bool PreventRoundPopupFromShowingInCenter = false;
		
        public void Initialize()
        {
            // The tutorial screen is shown and TutorialScreen reassigned on every call, even after
            // the one-time setup below has been skipped.
            MonoSingleton<Game>.Instance.ShowScreen(EScreen.TutorialScreen, (UIScreen aScreen) =>
            {
                TutorialScreen = (TutorialScreenController)aScreen;
                TutorialScreen.Initialize();
            });
			
			if(m_IsInitialized)
				return;
			
			// The queue is emptied before ClearAllTutorials, so that call ceases no queued
			// dependencies here and only quits a running tutorial.
			m_QueuedTutorials = new List<ScriptedTutorial>();
            LoadAllTutorialAssets();
            ClearAllTutorials();
			
			m_IsInitialized = true;
        }

        public bool IsTutorialActive()
        {
            return CurrentTutorial != null && CurrentTutorial.TutorialIsOngoing;
        }

        public bool IsTutorialActive(string aTutorialKey)
        {
            // Passes only when the key maps to the very object that is currently running, compared
            // by reference.
            return CurrentTutorial != null && CurrentTutorial.TutorialIsOngoing && TutorialObjects.ContainsKey(aTutorialKey) && TutorialObjects[aTutorialKey] == CurrentTutorial;
        }

        public bool IsTutorialActive(TTutorial aTutorialTemplate)
        {
            return TutorialTemplates.ContainsKey(aTutorialTemplate) && IsTutorialActive(TutorialTemplates[aTutorialTemplate]);
        }

        /// <summary>
        /// This only queues the tutorial; Update starts it later. An unknown template or key is
        /// ignored without error, and calling this twice queues the same tutorial twice.
        /// </summary>
        public void StartTutorial(TTutorial aTutorialTemplate, bool aForceStopCurrentTutorial = false)
        {
            if(TutorialTemplates.ContainsKey(aTutorialTemplate) && TutorialObjects.ContainsKey(TutorialTemplates[aTutorialTemplate]))
            {
                ScriptedTutorial lTutorialToStart = TutorialObjects[TutorialTemplates[aTutorialTemplate]];
                m_QueuedTutorials.Add(lTutorialToStart);

                // Start dependencies are initialised at queue time so they can track conditions
                // while the tutorial waits; they are ceased when it starts or when the queue is
                // cleared.
                for (int i = 0; i < lTutorialToStart.StartTutorialDependencies.Count; i++)
                {
                    lTutorialToStart.StartTutorialDependencies[i].Init();
                }
            }
        }

        public void ClearAllTutorials()
        {
            if (CurrentTutorial != null && CurrentTutorial.TutorialIsOngoing)
                CurrentTutorial.QuitTutorial();
            for(int j = 0; j < m_QueuedTutorials.Count; j++)
            {
                for (int i = 0; i < m_QueuedTutorials[j].StartTutorialDependencies.Count; i++)
                {
                    m_QueuedTutorials[j].StartTutorialDependencies[i].Cease();
                }
            }
            CurrentTutorial = null;
            m_QueuedTutorials.Clear();
        }

        private void StartCurrentTutorial()
        {
            if (CurrentTutorial != null && !CurrentTutorial.TutorialIsOngoing)
                CurrentTutorial.StartTutorial(0);
        }
        private void StopCurrentTutorial()
        {
            if (CurrentTutorial != null && CurrentTutorial.TutorialIsOngoing)
                CurrentTutorial.QuitTutorial();
        }

        /// <summary>
        /// The running tutorial is quit and restarted at the given index, which as a byte lies from
        /// 0 to 255; there is no null check, so a tutorial must be current.
        /// </summary>
        public void JumpToStep(byte aStepIndex)
        {
            CurrentTutorial.QuitTutorial();
            CurrentTutorial.StartTutorial(aStepIndex);
        }
		
        public void EndTutorial()
        {
            if (!IsTutorialActive())
                return;
            CurrentTutorial.QuitTutorial();
            // CurrentTutorial is kept after quitting, so its ID is still available to
            // TutorialEnded subscribers.
            if (TutorialEnded != null)
                TutorialEnded(CurrentTutorial.TutorialID);
        }

        private void LoadAllTutorialAssets()
        {
            TutorialObjects = new Dictionary<string, ScriptedTutorial>();
            TutorialTemplates = new Dictionary<TTutorial, string>();
            // Dictionary.Add throws if two assets share a TutorialID or a template appears twice,
            // which stops the rest of the loading.
            IEnumerable<ScriptedTutorial> lTutorials = (Resources.LoadAll("Tutorials/", typeof(ScriptedTutorial))).OfType<ScriptedTutorial>();
            foreach (ScriptedTutorial lTutorial in lTutorials)
                TutorialObjects.Add(lTutorial.TutorialID, lTutorial);

			List<TTutorial> lTutorialTemplates = MonoSingleton<TemplateManager>.Instance.GetTemplateListByType<TTutorial>();
            foreach (TTutorial lTemplate in lTutorialTemplates)
                TutorialTemplates.Add(lTemplate, lTemplate.tutorialKey);
        }

        #region unity functions

        private void CheckForTutorialToStart()
        {
            // Only one tutorial runs at a time; queued ones wait until the current one is no
            // longer ongoing.
            if (CurrentTutorial != null && CurrentTutorial.TutorialIsOngoing)
                return;

            bool lStarted = false;
            // Queue order acts as priority: the first tutorial whose dependencies all pass starts,
            // and the loop stops there.
            for(int i = 0; i < m_QueuedTutorials.Count; i++)
            {
                if (AreAllDependenciesSatisfied(m_QueuedTutorials[i].StartTutorialDependencies))
                {
                    for (int j = 0; j < m_QueuedTutorials[i].StartTutorialDependencies.Count; j++)
                        m_QueuedTutorials[i].StartTutorialDependencies[j].Cease();
                    CurrentTutorial = m_QueuedTutorials[i];
                    lStarted = true;
                    CurrentTutorial.StartTutorial(0);
                    break;
                }
            }
            // The started tutorial leaves the queue so it is not picked again; Remove drops only
            // its first occurrence if it was queued twice.
            if (lStarted && m_QueuedTutorials.Contains(CurrentTutorial))
                m_QueuedTutorials.Remove(CurrentTutorial);
        }

        /// <summary>
        /// An empty dependency list counts as satisfied, so a tutorial with no start dependencies
        /// starts on the next Update.
        /// </summary>
        private bool AreAllDependenciesSatisfied(List<TutorialDependency> dependencies)
        {
            foreach(TutorialDependency dep in dependencies)
            {
                if (!dep.Verify())
                    return false;
            }
            return true;
        }

        private void Update()
        {
            CheckForTutorialToStart();
            // Unity's bool conversion is false for a destroyed tutorial asset as well as for null.
            if (CurrentTutorial && CurrentTutorial.TutorialIsOngoing)
                CurrentTutorial.OnUpdate();
        }

        #endregion

        protected override void Init()
        {

        }
    }
}
