/*
 * A conditional jump out of a tutorial step. The owning TutorialStep calls Update each frame while
 * its own completion conditions fail, and once every dependency here verifies, the manager
 * restarts the current tutorial at TargetJumpToStep. The step initialises and ceases these
 * dependencies together with its own.
 */
using System.Collections.Generic;
using UnityEngine;
using BelmeZa;

namespace allalor.coltexpress.Tutorial
{
    public class TutorialStepJump : ScriptableObject
    {
        public List<TutorialDependency> Dependencies = new List<TutorialDependency>();
        /// <summary>
        /// As a byte, the target index can only range from 0 to 255.
        /// </summary>
        public byte TargetJumpToStep = 0;
        public int DependencyTypeIndex = 0;

        public void Update()
        {
            // An empty Dependencies list passes TrueForAll, so such a jump fires on the first
            // Update it receives.
            if(VerifyDependencies())
            {
                MonoSingleton<TutorialManager>.Instance.JumpToStep(TargetJumpToStep);
            }
        }

        #region dependencies

        private bool VerifyDependencies()
        {
            return Dependencies.TrueForAll((d) => { return (d.Verify()); });
        }

        public void SetUpDependencies()
        {
            foreach (TutorialDependency d in Dependencies)
            {
                d.Init();
            }
        }
        public void StopDependencies()
        {
            foreach (TutorialDependency d in Dependencies)
            {
                d.Cease();
            }
        }

        #endregion
    }
}
