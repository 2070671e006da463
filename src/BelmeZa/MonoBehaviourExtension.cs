using System.Collections;
using UnityEngine;

namespace BelmeZa
{
    public static class MonoBehaviourExtension
    {
        /// <summary>
        /// Starts the routine on the behaviour when it is active, and otherwise on the data
        /// manager, so a routine asked of an inactive object still runs.
        /// </summary>
        public static Coroutine StartCoroutineAdvanced(this MonoBehaviour aBehaviour, IEnumerator aRoutine)
        {
            MonoBehaviour xRunner = aBehaviour.isActiveAndEnabled ? aBehaviour : RDatabaseManager.Instance;
            return xRunner.StartCoroutine(aRoutine);
        }
    }
}
