/*
 * Tests the popups and the back key in two ways: host scripts whose console dumps are checked, and
 * direct calls that build a popup or back-button handlers and step EngineLoop frames by hand. The
 * constructor and Dispose reset the engine loop, and each instance keeps its saves in its own temp
 * folder. Run leaves the booted program up, so a test can then call Game, ScreenManager or
 * Host.Program.Execute directly. Between cuts out the output between two command echoes.
 */
using System;
using System.Collections.Generic;
using System.IO;
using allalor.coltexpress.input;
using BelmeZa;
using com.garrarel.coltexpress;
using UnityEngine;
using UnityEngine.Events;
using Xunit;

namespace Tests
{
	/// <summary>
	/// The popups (generic, error, tooltip) and the back key: run from the host, then the rules
	/// behind them (the popup's OK and cancel callbacks, the back-button stack's order).
	/// </summary>
	[Collection("Engine")]
	public class PopupTests : IDisposable
	{
		/// <summary>
		/// A new instance per test gives each test its own folder.
		/// </summary>
		private readonly string m_Folder = Path.Combine(Path.GetTempPath(), "popup-tests-" + Guid.NewGuid().ToString("N"));

		public PopupTests()
		{
			EngineLoop.Reset();
			Application.persistentDataPath = m_Folder;
		}

		public void Dispose()
		{
			EngineLoop.Reset();
			if (Directory.Exists(m_Folder))
			{
				Directory.Delete(m_Folder, true);
			}
		}

		// Boots through the host with the script; the program stays up (until Dispose) for more commands.
		private static string Run(string aScript)
		{
			TextWriter lOut = Console.Out;
			StringWriter lCaptured = new StringWriter();
			Console.SetOut(lCaptured);
			try
			{
				Host.Program.Run(new StringReader(aScript));
				return lCaptured.ToString();
			}
			finally
			{
				Console.SetOut(lOut);
			}
		}

		private static string Between(string aOutput, string aFrom, string aTo)
		{
			// The assertion fails with the missing marker's text when aFrom is absent.
			int lStart = aOutput.IndexOf(aFrom, StringComparison.Ordinal);
			Assert.True(lStart >= 0, "no " + aFrom);
			// The search for aTo starts after aFrom; with no aTo, everything to the end is
			// returned.
			int lEnd = aOutput.IndexOf(aTo, lStart + aFrom.Length, StringComparison.Ordinal);
			return lEnd < 0 ? aOutput.Substring(lStart) : aOutput.Substring(lStart, lEnd - lStart);
		}

		[Fact]
		public void BackKeyLeavesAMenuThenAsksToQuitAndClosesThePopup()
		{
			// The first Escape leaves Classic mode for the main menu, the second opens the quit
			// popup, the third closes it, and the fourth reopens it so Ok can be clicked.
			string lOutput = Run("wait 5s\nclick Buttons/Classic\nwait 1s\nkey Escape\nwait 1s\ndump\nkey Escape\nwait 1s\ndump\n"
				+ "key Escape\nwait 1s\ndump\nkey Escape\nwait 1s\nclick P_GenericPopupScreen/Buttons/Ok\nwait 1s\ndump\nquit");
			// Index 0 is the output before the first dump, so the three dumps are at 1 to 3; each
			// is cut off at the next command echo.
			string[] lDumps = Array.ConvertAll(lOutput.Split("> dump"), aPart => aPart.Split("\n> ")[0]);

			Assert.Contains("[MainMenuScreen]", lDumps[1]);
			Assert.DoesNotContain("P_ClassicModeScreen", lDumps[1]);
			Assert.Contains("P_GenericPopupScreen(Clone)/Text \"Do you want to quit the game?\"", lDumps[2]);
			Assert.Contains("P_GenericPopupScreen(Clone)/Buttons/Ok [Button] \"Quit\"", lDumps[2]);
			Assert.DoesNotContain("P_GenericPopupScreen", lDumps[3]);
			// This span runs from the first Escape to the first click, so it covers all four
			// presses: Escape alone never quits.
			Assert.DoesNotContain("Application.Quit", Between(lOutput, "> key Escape", "> click"));
			Assert.Contains("Application.Quit", Between(lOutput, "> click P_GenericPopupScreen/Buttons/Ok", "> dump"));
		}

		[Fact]
		public void ErrorPopupShowsItsMessageAndTheBackKeyConfirmsIt()
		{
			Run("wait 5s\nquit");
			bool lConfirmed = false;
			Game.Instance.DisplayErrorPopup("Oops!", "The server is down.", () => lConfirmed = true, false);
			EngineLoop.RunSeconds(1f);
			string lDump = UIDump.Dump();
			Assert.Contains("P_ErrorPopupScreen(Clone)/Title \"Oops!\"", lDump);
			Assert.Contains("P_ErrorPopupScreen(Clone)/Text \"The server is down.\"", lDump);
			// The error popup has no Cancel button, so the back key is its only way out besides
			// OK.
			Assert.DoesNotContain("P_ErrorPopupScreen(Clone)/Buttons/Cancel", lDump);

			Host.Program.Execute("key Escape");
			EngineLoop.RunSeconds(1f);
			// Escape on the error popup runs its confirm callback as well as closing it.
			Assert.True(lConfirmed);
			Assert.DoesNotContain("P_ErrorPopupScreen", UIDump.Dump());
		}

		[Fact]
		public void TooltipShowsBesideTheScreenManagerAndFadesOutAfterItsDelay()
		{
			Run("wait 5s\nquit");
			TooltipPopupinfos lInfos = new TooltipPopupinfos();
			lInfos.ShowErrorPanel = true;
			lInfos.UseDelay = true;
			lInfos.TitleKeyLocalization = "Not now";
			lInfos.DescriptionKeyLocalization = "Finish the game first.";
			ScreenManager.Instance.gameObject.GetComponent<TooltipManager>().ShowTooltip(lInfos);
			EngineLoop.RunSeconds(1f);
			string lDump = UIDump.Dump();
			Assert.Contains("P_TooltipPopup(Clone)/Error/Title \"Not now\"", lDump);
			Assert.DoesNotContain("P_TooltipPopup(Clone)/Steps", lDump);

			// Four seconds after being shown, the delayed tooltip is no longer among the screen
			// manager's screens.
			EngineLoop.RunSeconds(3f);
			Assert.False(ScreenManager.Instance.ContainsScreen(EScreenMap.Value[EScreen.TooltipPopup].m_Screen));
		}

		private static GenericPopupScreen Popup(List<string> aCalls)
		{
			GameObject lPrefab = Resources.Load<GameObject>("Screens/P_GenericPopupScreen");
			// The prefab is instantiated directly, not through ScreenManager, so only the popup's
			// own button wiring is tested.
			GenericPopupScreen lPopup = UnityEngine.Object.Instantiate(lPrefab).GetComponent<GenericPopupScreen>();
			GenericPopupScreenInfos lInfos = new GenericPopupScreenInfos();
			lInfos.Title = "Title";
			lInfos.OKCallback = () => aCalls.Add("ok");
			lInfos.CancelCallback = () => aCalls.Add("cancel");
			lPopup.InitInfos(lInfos);
			return lPopup;
		}

		[Fact]
		public void PopupRunsOnlyTheClickedButtonsCallbackOnce()
		{
			List<string> lCalls = new List<string>();
			GenericPopupScreen lOk = Popup(lCalls);
			lOk.BtnOk.onClick.Invoke();
			// The second OK click and the Cancel click both add nothing, so a popup runs one
			// callback at most, once.
			lOk.BtnOk.onClick.Invoke();
			lOk.BtnCancel.onClick.Invoke();
			Assert.Equal(new[] { "ok" }, lCalls);

			lCalls.Clear();
			GenericPopupScreen lCancel = Popup(lCalls);
			// Dismissing without a click counts as cancel.
			lCancel.Dismiss();
			Assert.Equal(new[] { "cancel" }, lCalls);
		}

		private static GameObject Handler(string aName, List<string> aCalls)
		{
			GameObject lObject = new GameObject(aName);
			BackButtonAction lAction = lObject.AddComponent<BackButtonAction>();
			lAction.m_Action = new UnityEvent();
			lAction.m_Action.AddListener(() => aCalls.Add(aName));
			// A frame runs after each handler is added so it is in place before the next one; the
			// test relies on the order handlers are pushed matching the order they are created.
			EngineLoop.Frame();
			return lObject;
		}

		private static void PressBack()
		{
			// Press and release fall in separate frames, so the key goes down and comes up once.
			Input.PressKey(KeyCode.Escape);
			EngineLoop.Frame();
			Input.ReleaseKey(KeyCode.Escape);
			EngineLoop.Frame();
		}

		[Fact]
		public void BackKeyRunsOnlyTheLastPushedHandlerThatIsStillThere()
		{
			List<string> lCalls = new List<string>();
			Handler("first", lCalls);
			GameObject lSecond = Handler("second", lCalls);
			PressBack();
			Assert.Equal(new[] { "second" }, lCalls);

			UnityEngine.Object.Destroy(lSecond);
			// Destroy takes effect at the end of a frame, so the frame must run before the next
			// press for the first handler to get it.
			EngineLoop.Frame();
			PressBack();
			Assert.Equal(new[] { "second", "first" }, lCalls);
		}
	}
}
