using System.Collections;
using UnityEngine;

namespace BelmeZa
{
    /// <summary>
    /// Waits on several running coroutines at once.
    /// </summary>
    public static class MultiRoutine
    {
        /// <summary>
        /// The returned coroutine ends when every given one has ended. An empty array ends on the
        /// first step.
        /// </summary>
        public static Coroutine StartCoroutines(MonoBehaviour aOwner, Coroutine[] aCoroutines)
        {
            return aOwner.StartCoroutine(WaitAll(aCoroutines));
        }

        private static IEnumerator WaitAll(Coroutine[] aCoroutines)
        {
            for (int i = 0; i < aCoroutines.Length; i++)
            {
                yield return aCoroutines[i];
            }
        }
    }
}
