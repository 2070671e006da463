/*
 * Checks ScreenManager's layering rules on real screen prefabs loaded through RData paths. Each
 * test shows screens through coroutines that Wait drives to completion by running the engine loop.
 * It then reads back the top screen of each layer, the layer canvases' sorting orders and the
 * sibling order under a layer. The constructor and Dispose reset the engine loop around each test.
 */
using System;
using BelmeZa;
using UnityEngine;
using Xunit;

namespace Tests
{
	/// <summary>
	/// The rules the screens rest on: each screen on its own layer, priority within a layer, and
	/// hide-others limited to the shown screen's layer.
	/// </summary>
	[Collection("Engine")]
	public class ScreenManagerTests : IDisposable
	{
		/// <summary>
		/// Three prefab paths; the tests use them only as distinct screens, whatever each prefab
		/// shows.
		/// </summary>
		private readonly RData m_Plain = RData.FromPath("Screens/P_AchievementScreen", typeof(GameObject));
		private readonly RData m_Other = RData.FromPath("Screens/P_InviteScreen", typeof(GameObject));
		private readonly RData m_Third = RData.FromPath("Screens/P_Background", typeof(GameObject));

		public ScreenManagerTests()
		{
			EngineLoop.Reset();
		}

		public void Dispose()
		{
			EngineLoop.Reset();
		}

		/// <summary>
		/// Blocks the test until aCoroutine finishes: Then is started as a second coroutine on the
		/// ScreenManager and sets lDone once the first has ended, and the assert fails if that
		/// takes more than five engine seconds.
		/// </summary>
		private static void Wait(Coroutine aCoroutine)
		{
			bool lDone = false;
			ScreenManager.Instance.StartCoroutine(Then(aCoroutine, () => lDone = true));
			Assert.True(EngineLoop.RunUntil(() => lDone, 5f));
		}

		private static System.Collections.IEnumerator Then(Coroutine aCoroutine, Action aAction)
		{
			// Yielding a Coroutine makes Unity resume this one only after that coroutine has
			// finished.
			yield return aCoroutine;
			aAction();
		}

		[Fact]
		public void APopupGoesOnItsLayerOverTheDefaultScreen()
		{
			ScreenManager lManager = ScreenManager.Instance;
			Wait(lManager.ShowScreen(m_Plain));
			Wait(lManager.ShowScreen(m_Other, ScreenManager.Layer.Popup));

			UIScreen lDefault = lManager.GetTopScreenOnLayer(ScreenManager.Layer.Default);
			UIScreen lPopup = lManager.GetTopScreenOnLayer("Popup");
			Assert.Same(lManager.GetScreen(m_Plain), lDefault);
			Assert.Same(lManager.GetScreen(m_Other), lPopup);
			Assert.Equal("Popup", lPopup.transform.parent.name);
			// The Popup layer's canvas must sort above the Default one for the popup to draw over
			// it.
			Assert.True(lPopup.transform.parent.GetComponent<Canvas>().sortingOrder > lDefault.transform.parent.GetComponent<Canvas>().sortingOrder);

			Wait(lManager.HideScreenLayer(ScreenManager.Layer.Popup));
			EngineLoop.Frame();
			Assert.False(lManager.ContainsScreen(m_Other));
			Assert.Null(lManager.GetTopScreenOnLayer(ScreenManager.Layer.Popup));
			Assert.True(lManager.ContainsScreen(m_Plain));
		}

		[Fact]
		public void AHigherPriorityStaysOnTopAndEqualsStackByShowOrder()
		{
			ScreenManager lManager = ScreenManager.Instance;
			// Priority 5, then priority 0: the lower one goes under, as the first child of the
			// layer's parent, since Unity draws later siblings on top.
			Wait(lManager.ShowScreen(m_Plain, null, 5, false));
			Wait(lManager.ShowScreen(m_Other, null, 0, false));
			Assert.Same(lManager.GetScreen(m_Plain), lManager.GetTopScreenOnLayer(ScreenManager.Layer.Default));
			Assert.Same(lManager.GetScreen(m_Other).transform, lManager.GetScreen(m_Other).transform.parent.GetChild(0));

			// A second priority 5 is shown after the first, so the children become other, plain,
			// third: equal priorities stack by show order.
			Wait(lManager.ShowScreen(m_Third, null, null, ScreenManager.Layer.Default, 5, false));
			UIScreen lThird = lManager.GetScreen(m_Third);
			Assert.Same(lThird, lManager.GetTopScreenOnLayer(ScreenManager.Layer.Default));
			Assert.Same(lThird.transform, lThird.transform.parent.GetChild(2));
		}

		[Fact]
		public void HideOthersHidesOnlyTheLayersOtherScreens()
		{
			ScreenManager lManager = ScreenManager.Instance;
			Wait(lManager.ShowScreen(m_Plain));
			Wait(lManager.ShowScreen(m_Third, ScreenManager.Layer.Popup));
			RData lLoaded = null;
			Action<RData, UIScreen> lOnLoaded = (aData, aScreen) => lLoaded = aData;
			// OnScreenLoaded is static, so the handler is removed right after the change to keep
			// it from firing in later tests.
			ScreenManager.OnScreenLoaded += lOnLoaded;

			Wait(lManager.ChangeScreen(m_Other, null, null));
			ScreenManager.OnScreenLoaded -= lOnLoaded;
			Assert.Same(m_Other, lLoaded);
			EngineLoop.Frame();
			Assert.False(lManager.ContainsScreen(m_Plain));
			Assert.True(lManager.ContainsScreen(m_Other));
			// ChangeScreen removed the Default layer's plain screen but left the Popup layer's
			// third one.
			Assert.True(lManager.ContainsScreen(m_Third));
		}
	}
}
