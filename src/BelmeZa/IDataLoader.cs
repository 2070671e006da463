/*
 * Contract for loaders that fetch resources or whole levels for an RData, using coroutines so the
 * caller can yield on them.
 */
using System;
using System.Collections.Generic;
using AllalorTools;
using UnityEngine;

namespace BelmeZa
{
    public interface IDataLoader
    {
        #region Function

        MonoBehaviour GetInstance();

        System.Collections.IEnumerator LoadResources(RData aData);

        System.Collections.IEnumerator LoadLevel(RData aData);

        UnityEngine.Object GetResources(RData aData);

        /// <summary>
        /// Availability check for aData; aErrorMessage carries the loader's explanation text.
        /// </summary>
        bool IsAvailable(RData aData, out string aErrorMessage);

        #endregion
    }
}
