using System.Collections.Generic;
using UnityEngine;
using BelmeZa;

namespace allalor.coltexpress.Tutorial
{
    /// <summary>
    /// A tutorial asset: the dependencies that start it and its steps, played in order. A step
    /// is left when it reports completion, and leaving the last one ends the tutorial.
    /// </summary>
    public class ScriptedTutorial : ScriptableObject
    {
        public string TutorialID = string.Empty;
        public List<TutorialDependency> StartTutorialDependencies = new List<TutorialDependency>();
        public List<TutorialStep> Steps = new List<TutorialStep>();

        private int m_CurrentStepIndex = -1;

        public bool TutorialIsOngoing { get; private set; }

        private TutorialStep CurrentStep
        {
            get { return m_CurrentStepIndex >= 0 && m_CurrentStepIndex < Steps.Count ? Steps[m_CurrentStepIndex] : null; }
        }

        public void StartTutorial(int aStepIndex)
        {
            TutorialIsOngoing = true;
            EnterStep(aStepIndex);
        }

        public void QuitTutorial()
        {
            TutorialStep lStep = CurrentStep;
            m_CurrentStepIndex = -1;
            TutorialIsOngoing = false;
            if (lStep != null)
            {
                lStep.TutorialStepCompletedTrigger -= OnStepCompleted;
                lStep.ExitStep(null);
            }
        }

        public void OnUpdate()
        {
            TutorialStep lStep = CurrentStep;
            if (lStep != null)
                lStep.Update();
        }

        private void EnterStep(int aStepIndex)
        {
            m_CurrentStepIndex = aStepIndex;
            TutorialStep lStep = CurrentStep;
            if (lStep == null)
            {
                MonoSingleton<TutorialManager>.Instance.EndTutorial();
                return;
            }
            lStep.TutorialStepCompletedTrigger += OnStepCompleted;
            lStep.EnterStep();
        }

        private void OnStepCompleted()
        {
            TutorialStep lStep = CurrentStep;
            int lNextIndex = m_CurrentStepIndex + 1;
            TutorialStep lNextStep = lNextIndex < Steps.Count ? Steps[lNextIndex] : null;
            lStep.TutorialStepCompletedTrigger -= OnStepCompleted;
            lStep.ExitStep(lNextStep);
            // The finished step is already left, so ending the tutorial does not leave it again.
            m_CurrentStepIndex = -1;
            EnterStep(lNextIndex);
        }
    }
}
