/*
 * Drives the main menu and the screens it opens with host commands, with no server running. Run
 * gives each test a fresh data folder and a captured console, and boots to the menu. It then
 * passes a function that executes one command, lets a second of engine time pass and returns the
 * UI dump. Its finally restores the console, resets the engine and deletes the folder whatever the
 * test did. Shown checks through the EScreenMap lookup whether a screen is on the screen manager,
 * and the last tests read Game.Instance.Setup to see what the chosen options produced.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using BelmeZa;
using com.garrarel.coltexpress;
using UnityEngine;
using Xunit;

namespace Tests
{
	/// <summary>
	/// The main menu, its top bar, the story, classic mode and custom game screens, driven through the
	/// host's commands as a user would; then the rules behind quick play and the custom game.
	/// </summary>
	[Collection("Engine")]
	public class MainMenuTests
	{
		// Boots to the main menu, runs aBody with the host's commands at hand, and returns the log.
		private static string Run(Action<Func<string, string>> aBody)
		{
			EngineLoop.Reset();
			string lFolder = Path.Combine(Path.GetTempPath(), "main-menu-tests-" + Guid.NewGuid().ToString("N"));
			Application.persistentDataPath = lFolder;
			TextWriter lOut = Console.Out;
			StringWriter lCaptured = new StringWriter();
			Console.SetOut(lCaptured);
			try
			{
				Host.Program.Boot();
				EngineLoop.RunSeconds(3f);
				// Each command is followed by one second of frames, so the returned dump already
				// shows what the command opened.
				aBody(aLine =>
				{
					Host.Program.Execute(aLine);
					EngineLoop.RunSeconds(1f);
					return UIDump.Dump();
				});
			}
			finally
			{
				Console.SetOut(lOut);
				EngineLoop.Reset();
				if (Directory.Exists(lFolder))
				{
					Directory.Delete(lFolder, true);
				}
			}
			// The log is read after the finally, so it covers the boot and every command; callers
			// check it for any logged exception.
			return lCaptured.ToString();
		}

		private static bool Shown(EScreen aScreen)
		{
			// Several screens can be shown at once, such as the top bar over the story screen, so
			// each one is checked on its own.
			return ScreenManager.Instance.ContainsScreen(EScreenMap.Value[aScreen].m_Screen);
		}

		[Fact]
		public void MainMenuEntriesOpenTheirScreens()
		{
			string lLog = Run(aDo =>
			{
				Assert.Contains("P_StoryScreen(Clone)/Back [Button] \"Back\"", aDo("click Buttons/Story"));
				Assert.True(Shown(EScreen.StoryScreen));
				Assert.True(Shown(EScreen.MenuTopScreen));
				aDo("click P_StoryScreen/Back");
				Assert.True(Shown(EScreen.MainMenuScreen));
				Assert.False(Shown(EScreen.StoryScreen));

				aDo("click Buttons/Rules");
				Assert.True(Shown(EScreen.RulesScreen));

				aDo("click Buttons/Online");
				Assert.True(Shown(EScreen.LoginPopup));
				// Not signed in, the Online entry opens the login popup and not the classic mode
				// screen.
				Assert.False(Shown(EScreen.ClassicModeScreen));
			});
			Assert.DoesNotContain("Exception", lLog);
		}

		[Fact]
		public void MenuTopButtonsOpenProfileAndOptionsAndAskForLogin()
		{
			string lLog = Run(aDo =>
			{
				aDo("click P_MenuTopScreen/Chat");
				Assert.True(Shown(EScreen.LoginPopup));
				Assert.False(Shown(EScreen.LobbyScreen));
				string lProfile = aDo("click P_MenuTopScreen/Profile");
				// Splitting yields one piece more than the number of markers, hence the minus one:
				// 18 achievement rows.
				Assert.Equal(18, lProfile.Split("P_ProfileAchievementElement(Clone)/Category").Length - 1);
				Assert.Contains("PlayerDetails/Title/Text \"Offline\"", lProfile);
				aDo("click P_ProfileScreen/Back");
				Assert.False(Shown(EScreen.ProfileScreen));
				aDo("click P_MenuTopScreen/Options");
				Assert.True(Shown(EScreen.OptionScreen));
				Assert.True(Shown(EScreen.MainMenuScreen));
			});
			Assert.DoesNotContain("Exception", lLog);
		}

		[Fact]
		public void ClassicModeKeepsItsSwitchAndQuickPlayGoesToCharacterSelection()
		{
			string lLog = Run(aDo =>
			{
				// The switch starts off; once toggled on, reopening the screen after Back still
				// shows it on.
				Assert.Contains("OnlineSwitch [Toggle off]", aDo("click Buttons/Classic"));
				aDo("toggle OnlineSwitch");
				aDo("click Buttons/ServerBrowser");
				Assert.True(Shown(EScreen.LoginPopup));
				aDo("click P_ClassicModeScreen/Back");
				Assert.True(Shown(EScreen.MainMenuScreen));
				Assert.Contains("OnlineSwitch [Toggle on]", aDo("click Buttons/Classic"));

				// Turned off again, so quick play stays local, as the setup checks below expect.
				aDo("toggle OnlineSwitch");
				aDo("click Buttons/QuickPlay");
				Assert.True(Shown(EScreen.CharacterSelectionScreen));
				Assert.False(Shown(EScreen.MenuTopScreen));
				GameSetup lSetup = Game.Instance.Setup;
				Assert.Equal(EGameMode.Classic, lSetup.GameMode);
				Assert.True(lSetup.IsQuickPlay);
				Assert.False(lSetup.IsOnline);
				Assert.InRange(lSetup.NumberOfPlayers, Game.MIN_PLAYER_COUNT, CustomGameScreen.MAX_PLAYER_COUNT);
			});
			Assert.DoesNotContain("Exception", lLog);
		}

		[Fact]
		public void CustomGameOptionsReachTheSetup()
		{
			string lLog = Run(aDo =>
			{
				aDo("click Buttons/Classic");
				aDo("click Buttons/CustomGame");
				aDo("click Players/Less");
				// Two Less clicks end on 3; four More clicks from there would reach 7, but the
				// count stops at 6.
				Assert.Contains("Players/Count \"3\"", aDo("click Players/Less"));
				for (int i = 0; i < 4; i++)
				{
					aDo("click Players/More");
				}
				Assert.Contains("Players/Count \"6\"", UIDump.Dump());
				aDo("toggle Variants/Dynamite");
				aDo("toggle Variants/Amulet");
				string lDump = aDo("toggle Variants/Flame");
				Assert.Contains("Variants/Dynamite [Toggle on]", lDump);
				// Amulet reads off after one toggle, so it starts on, while Dynamite and Flame
				// start off.
				Assert.Contains("Variants/Amulet [Toggle off]", lDump);
				Assert.Contains("Variants/Flame [Toggle on]", lDump);
				aDo("click Mode/Online");
				Assert.True(Shown(EScreen.LoginPopup));
				// Without an account, the Online mode only opens the login popup and the mode
				// keeps its local value.
				Assert.Contains("Mode/Value \"Local game\"", UIDump.Dump());

				aDo("click P_CustomGameScreen/Play");
				Assert.True(Shown(EScreen.CharacterSelectionScreen));
				GameSetup lSetup = Game.Instance.Setup;
				Assert.Equal(EGameMode.Classic, lSetup.GameMode);
				Assert.False(lSetup.IsQuickPlay);
				Assert.False(lSetup.IsOnline);
				Assert.Equal(6, lSetup.NumberOfPlayers);
				// The variants come out as the toggled-on pair, Dynamite then Flame.
				Assert.Equal(new[] { EGameVariantType.Dynamite, EGameVariantType.Flame }, lSetup.Variant);
			});
			Assert.DoesNotContain("Exception", lLog);
		}

		[Fact]
		public void QuickPlayDrawsOnlyUnlockedVariantsAndAllowedPlayerCounts()
		{
			HashSet<int> lCounts = new HashSet<int>();
			HashSet<EGameVariantType> lVariants = new HashSet<EGameVariantType>();
			Run(aDo =>
			{
				// Doc's and Belle's stories finished: their variants only may be drawn.
				Savegame.Instance.SetGameData("Doc Story", 5);
				Savegame.Instance.SetGameData("Belle Story", 5);
				// Forty draws are expected to show every allowed player count and both variants;
				// each draw goes back to the main menu through ChangeScreen and a second of
				// frames.
				for (int i = 0; i < 40; i++)
				{
					aDo("click Buttons/Classic");
					aDo("click Buttons/QuickPlay");
					GameSetup lSetup = Game.Instance.Setup;
					Assert.True(Shown(EScreen.CharacterSelectionScreen));
					lCounts.Add(lSetup.NumberOfPlayers);
					// A draw holds at most two variants and never the same one twice.
					Assert.True(lSetup.Variant.Count <= 2);
					Assert.Equal(lSetup.Variant.Count, lSetup.Variant.Distinct().Count());
					lVariants.UnionWith(lSetup.Variant);
					Game.Instance.ChangeScreen(EScreen.MainMenuScreen);
					EngineLoop.RunSeconds(1f);
				}
			});
			Assert.Equal(new[] { 3, 4, 5, 6 }, lCounts.OrderBy(aCount => aCount));
			Assert.Equal(new[] { EGameVariantType.UnhookLastWagon, EGameVariantType.VolleyGun }, lVariants.OrderBy(aVariant => aVariant));
		}
	}
}
