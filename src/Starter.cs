/*
 * Hooks the launcher's OnLaunched event in Awake. On the first launch callback it unsubscribes
 * itself, initializes localization, the Helpshift SDK and the network checker, then shows the
 * splash screen.
 */
using System.Collections;
using com.garrarel.coltexpress;
using DG.Tweening;
using BelmeZa;
using UnityEngine;

[FrimaManager]
public class Starter : MonoBehaviour
{
	void Awake()
	{
		AbstractLauncher<RData>.OnLaunched += ManagerLauncher_OnManagersLaunched;
		// Sets DOTween capacity to 500 tweeners and 125 sequences.
		DOTween.SetTweensCapacity(500, 125);
	}

	void OnDestroy()
	{
		try
		{
			AbstractLauncher<RData>.OnLaunched -= ManagerLauncher_OnManagersLaunched;
		}
		catch {}
	}

	void ManagerLauncher_OnManagersLaunched(object aLauncher)
	{
		try
		{
			AbstractLauncher<RData>.OnLaunched -= ManagerLauncher_OnManagersLaunched;
		}
		catch {}

		LocalizationUtil.InitLocalization();

		Helpshift.HelpshiftSdk.getInstance().install();

		MonoSingleton<NetworkChecker>.Instance.Initialize();

		Game lGame = MonoSingleton<Game>.Instance;

		lGame.ShowScreen(EScreen.SplashScreen);
	}

	IEnumerator PreloadingGame()
	{
		yield return null;
	}
}
