/*
 * Drives the options screen and the screens it opens through the host's text commands, then checks
 * the captured console output. Play gives each run a clean engine loop, a per-instance save folder
 * and English, then boots, runs the steps and quits. Do echoes every command with a "> " prefix,
 * and Dumps uses that prefix to pick out the output of each "dump" in order, which the tests
 * index. Calling Play twice on the same folder lets the second boot read what the first quit
 * saved, and Dispose removes that folder.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using BelmeZa;
using com.garrarel.coltexpress;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Tests
{
	/// <summary>
	/// The options screen and the screens it opens (settings, rules, legal), driven through the host as a user
	/// would from the top bar's Options button.
	/// </summary>
	[Collection("Engine")]
	public class OptionsTests : IDisposable
	{
		/// <summary>
		/// xUnit makes a new instance for each test, so the GUID gives each test its own save
		/// folder.
		/// </summary>
		private readonly string m_Folder = Path.Combine(Path.GetTempPath(), "options-tests-" + Guid.NewGuid().ToString("N"));

		public void Dispose()
		{
			if (Directory.Exists(m_Folder))
			{
				Directory.Delete(m_Folder, true);
			}
		}

		/// <summary>
		/// Boots with the saves in the test's folder, runs the steps, quits (which saves), and returns the output.
		/// The language is English before and after, as in a new process.
		/// </summary>
		private string Play(Action aSteps)
		{
			// Resetting first means the boot starts from a fresh loop whatever an earlier run left
			// behind; the save path must be set before Boot so saves are read from and written to
			// m_Folder.
			EngineLoop.Reset();
			Application.persistentDataPath = m_Folder;
			LocalizationUtil.SetActiveCultureInfo(ELanguage.English);
			TextWriter lOut = Console.Out;
			StringWriter lCaptured = new StringWriter();
			// Everything written from here on is captured, including the echoes from Do and the
			// output of Quit.
			Console.SetOut(lCaptured);
			try
			{
				Host.Program.Boot();
				aSteps();
				// Quit stays inside the try so its saving runs and is captured; the finally
				// restores the console even when a step throws.
				Application.Quit();
			}
			finally
			{
				Console.SetOut(lOut);
				EngineLoop.Reset();
				// Switching back to English keeps a language chosen in a step out of the next test
				// and out of assertions that localize strings after Play returns.
				LocalizationUtil.SetActiveCultureInfo(ELanguage.English);
			}
			return lCaptured.ToString();
		}

		private static void Do(params string[] aLines)
		{
			foreach (string lLine in aLines)
			{
				// The "> " echo is what Dumps splits on, so every command's output follows its own
				// echo line.
				Console.WriteLine("> " + lLine);
				Host.Program.Execute(lLine);
			}
		}

		private static List<string> Dumps(string aOutput)
		{
			// Each part starts with the command text and runs to the next echo; the first command
			// has no newline before its echo and is never counted, so every test opens with
			// "wait".
			return aOutput.Split("\n> ").Where(aPart => aPart.StartsWith("dump")).ToList();
		}

		private static T Find<T>(string aPath) where T : Component
		{
			return Host.Program.FindObject(aPath).GetComponent<T>();
		}

		[Fact]
		public void OptionsOpenSupportLinksAndSettingsThenBack()
		{
			// Three dumps: the options screen, the settings screen, then the main menu after
			// backing out of both.
			string lOutput = Play(() => Do("wait 5s", "click Options", "dump",
				"click P_OptionScreen/Buttons/Support", "click Social/Youtube", "click Social/Facebook", "click Social/Instagram", "click Social/Twitter",
				"click P_OptionScreen/Buttons/Settings", "wait 1s", "dump", "click P_SettingScreen/Back", "click P_OptionScreen/Back", "wait 1s", "dump"));

			ApplicationConfiguration.URLsConfig lUrls = Resources.Load<ApplicationConfiguration>("ApplicationConfiguration").URLConfig;
			List<string> lDumps = Dumps(lOutput);
			Assert.Contains("P_OptionScreen(Clone)/Version \"1.0.0\"", lDumps[0]);
			Assert.Contains("LeftButtons/Enable/PNL_BTNTutorial/PNL_Button [Button] \"Tutorial\"", lDumps[0]);
			// No network here: neither log in nor log out is offered.
			Assert.DoesNotContain("PNL_BTNLogIn/", lDumps[0]);
			Assert.Contains("Helpshift: showFAQs (language en-US)", lOutput);
			// The Twitter entry nests its web URL one level deeper than the other three links.
			foreach (string lUrl in new[] { lUrls.m_URLYoutube, lUrls.m_URLFacebook, lUrls.m_URLInstagram, lUrls.m_URLTwitter.m_URLWeb })
			{
				Assert.StartsWith("https://", lUrl);
				Assert.Contains("Application.OpenURL: " + lUrl + "\n", lOutput);
			}
			Assert.Contains("[SettingsScreen]", lDumps[1]);
			Assert.DoesNotContain("[OptionsScreen]", lDumps[1]);
			Assert.DoesNotContain("[OptionsScreen]", lDumps[2]);
			Assert.Contains("[MainMenuScreen]", lDumps[2]);
		}

		[Fact]
		public void SettingsAndLanguageAreSavedAndBackAfterARestart()
		{
			// The first run changes the settings and the language; the second run on the same
			// folder checks they were restored.
			string lFirst = Play(() =>
			{
				Do("wait 5s", "click Options", "click P_OptionScreen/Buttons/Settings", "toggle ToggleMusic", "toggle ToggleNotifications");
				// The slider as a drag would set it (the slider stand-in takes no pointer).
				Find<Slider>("GameSettings/Volume").value = 0.3f;
				Do("dump", "click Tabs/Language", "toggle French", "dump");
			});
			List<string> lDumps = Dumps(lFirst);
			// At a volume of 0.3 only the low icon shows.
			Assert.Contains("Volume/IcoLow [Image Ico_SoundLow]", lDumps[0]);
			Assert.DoesNotContain("Volume/IcoHigh", lDumps[0]);
			// Toggling French relocalizes the open screen within the same run.
			Assert.Contains("P_SettingScreen(Clone)/Title \"Paramètres\"", lDumps[1]);
			Assert.Contains("P_SettingScreen(Clone)/Back [Button] \"Retour\"", lDumps[1]);

			// Play sets English before booting, so the French labels here can only come from the
			// saved language.
			string lSecond = Play(() => Do("wait 5s", "click Options", "click P_OptionScreen/Buttons/Settings", "dump", "click Tabs/Language", "dump"));
			lDumps = Dumps(lSecond);
			Assert.Contains("GameSettings/Volume [Slider 0.3] \"Volume\"", lDumps[0]);
			Assert.Contains("GameSettings/ToggleMusic [Toggle off] \"Musique\"", lDumps[0]);
			// SFX was never toggled and keeps its default, while notifications, toggled once,
			// comes back on.
			Assert.Contains("GameSettings/ToggleSFX [Toggle on]", lDumps[0]);
			Assert.Contains("GameSettings/ToggleNotifications [Toggle on]", lDumps[0]);
			Assert.Contains("Languages/French [Toggle on]", lDumps[1]);
			Assert.Contains("Languages/English [Toggle off]", lDumps[1]);
		}

		[Fact]
		public void RulesAndLegalShowTheChosenTabsPagesThenGoBack()
		{
			// Five dumps: the rules Game tab, the Round tab, the legal Terms page at the top,
			// after scrolling, and the options screen after leaving legal.
			string lOutput = Play(() =>
			{
				Do("wait 5s", "click Options", "click P_OptionScreen/Buttons/Rules", "dump", "click Tabs/Round", "dump",
					"click P_RulesScreen/Back", "click P_OptionScreen/Buttons/Legal", "click Tabs/Terms", "wait 1s", "dump");
				// Scrolled down past the first two pages (300 high each, the viewport 400): as the scroll view reports it.
				Find<RectTransform>("Pages/Terms/Viewport/Content").anchoredPosition = new Vector2(0f, 650f);
				// Setting the content position directly raises no scroll event, so the screen's
				// handler is called by hand to refresh which pages are shown.
				Find<LegalScreen>("P_LegalScreen").OnScrollValueChanged();
				Do("dump", "click P_LegalScreen/Back", "wait 1s", "dump");
			});

			List<string> lDumps = Dumps(lOutput);
			Assert.Contains("Tabs/Game/Highlight", lDumps[0]);
			// The expected body comes from localization, which is English again once Play has
			// returned.
			Assert.Contains("Pages/Game/Text \"" + LocalizationUtil.LocalizeString(ELocalizationSection.Rules, "RULES_BODY_GAME") + "\"", lDumps[0]);
			Assert.DoesNotContain("Pages/Round/", lDumps[0]);
			Assert.Contains("Tabs/Round/Highlight", lDumps[1]);
			Assert.Contains("Pages/Round/Text", lDumps[1]);
			Assert.DoesNotContain("Pages/Game/", lDumps[1]);
			Assert.DoesNotContain("Tabs/Game/Highlight", lDumps[1]);

			Assert.Contains("Tabs/Terms/Highlight", lDumps[2]);
			// The dump writes newlines as a backslash and n, which the escaped string matches.
			Assert.Contains("Terms/Viewport/Content/Page1 \"Terms of use (1/4)\\nThe game", lDumps[2]);
			Assert.Contains("Terms/Viewport/Content/Page1B ", lDumps[2]);
			Assert.DoesNotContain("Terms/Viewport/Content/Page2", lDumps[2]);
			Assert.DoesNotContain("Pages/Licenses/", lDumps[2]);
			Assert.DoesNotContain("Content/Page1", lDumps[3]);
			Assert.Contains("Terms/Viewport/Content/Page2 ", lDumps[3]);
			Assert.Contains("Terms/Viewport/Content/Page2B ", lDumps[3]);

			// Back from legal returns to the options screen rather than the main menu.
			Assert.DoesNotContain("[LegalScreen]", lDumps[4]);
			Assert.Contains("[OptionsScreen]", lDumps[4]);
		}
	}
}
