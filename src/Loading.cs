/*
 * Runs a loading screen: once the intro animation ends, a coroutine loads the preloader asset
 * named after the next screen, starts that asset's listed resources in batches, and runs its
 * preload step. It then loads the previous screen's preloader asset, disposes the resources it
 * lists and runs its unload step. Last, it pads the wait so the sequence lasts at least five
 * seconds of real time before ending the loading screen.
 */
using Fabric;
using BelmeZa;
using BelmeZa.CommonInterface.RData;
using UnityEngine;

using System.Linq;
using System.Collections;
using System.Collections.Generic;
using BelmeZa.AudioManager;

public class Loading : UIScreenLoading
{
    /// <summary>
    /// The load frame limit, for asset bundle.
    /// </summary>
    public int m_LoadFrameLimit = 100;

    /// <summary>
    /// Called when animation done
    /// </summary>
    /// <param name="a_IsIntro">If set to <c>true</c> a_ is intro.</param>
    protected override void OnAnimationDoneCall(bool a_IsIntro)
    {
        base.OnAnimationDoneCall(a_IsIntro);
        // Loading begins only after the intro animation, not after the outro.
        if (a_IsIntro)
            StartCoroutine(this.StartLoading());
    }

    /// <summary>
    /// Starts the loading.
    /// </summary>
    /// <returns>The loading.</returns>
    private IEnumerator StartLoading()
    {
        // WaitMinimumTime
        float time = Time.realtimeSinceStartup;

        RData preloader = new RData("SceneLoading", m_NextScreen.name, typeof(GameObject));

        if (!RData.IsNullOrEmpty(preloader))
        {
            // Wait if preload has data to load.
            yield return preloader.Load();

            var pData = (preloader.target as GameObject).GetComponent<PreloaderData>();
            List<Coroutine> aThingsToLoad = new List<Coroutine>();

            foreach (var data in pData.GetRDataToLoad())
            {
                aThingsToLoad.Add(data.Load());
                // Count is checked after adding, so with the default limit of 100 each batch holds
                // 101 coroutines before it is awaited and cleared.
                if (aThingsToLoad.Count > m_LoadFrameLimit)
                {
                    yield return MultiRoutine.StartCoroutines(this, aThingsToLoad.ToArray());
                    aThingsToLoad.Clear();
                }
            }
            // Awaits the loads left over after the last full batch.
            yield return MultiRoutine.StartCoroutines(this, aThingsToLoad.ToArray());

            yield return pData.PreLoad();
            preloader.Dispose();
        }

        RData unloader = new RData("SceneLoading", m_PreviousScreen.name, typeof(GameObject));
        if (!RData.IsNullOrEmpty(unloader))
        {
            yield return unloader.Load();

            var pData = (unloader.target as GameObject).GetComponent<PreloaderData>();
            foreach (var data in pData.GetRDataToLoad())
            {
                data.Dispose();
            }
            yield return pData.UnLoad();
            unloader.Dispose();
        }

        // waiting
        yield return new WaitForSeconds(Mathf.Max(0f, 5 - (Time.realtimeSinceStartup - time)));

        // At least five real-time seconds have passed here: the wait above is 5 minus elapsed
        // time, e.g. 1.8 s after 3.2 s of loading, clamped to zero once loading took longer.
        EndLoading();
    }

    /// <summary>
    /// Starts the intro.
    /// </summary>
    /// <returns>The intro.</returns>
    public override Coroutine StartIntro()
    {
        return base.StartIntro();
    }
}
