using UnityEngine;

namespace allalor.coltexpress.Tutorial
{
    /// <summary>
    /// A condition a tutorial waits on, to start or to leave a step. Init starts watching the
    /// game, Cease stops it, and Verify tells whether the condition holds.
    /// </summary>
    public abstract class TutorialDependency : ScriptableObject
    {
        public abstract void Init();

        public abstract void Cease();

        public abstract bool Verify();
    }
}
