/*
 * Each test boots the game on a freshly reset engine loop, with its own temporary save folder and
 * a console capture. It then drives AchievementManager either through a played game or through
 * direct Complete calls. It reads back both the tiers and the counts that Savegame stores. The
 * constructor sets up that state and Dispose undoes it, so tests in the Engine collection don't
 * share saves or output.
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
	/// Achievements: counted from a classic game's events, shown by the in-game popup, saved and
	/// listed with their completion on the profile screen after a restart; and the rules they count by.
	/// </summary>
	[Collection("Engine")]
	public class AchievementTests : IDisposable
	{
		/// <summary>
		/// Kept so that Dispose can put the real console back after the constructor redirects
		/// output into m_Captured.
		/// </summary>
		private readonly TextWriter m_Output = Console.Out;
		private readonly StringWriter m_Captured = new StringWriter();
		/// <summary>
		/// A new GUID for each test instance gives each test its own save folder, which Dispose
		/// deletes with everything in it.
		/// </summary>
		private readonly string m_Folder = Path.Combine(Path.GetTempPath(), "achievement-tests-" + Guid.NewGuid().ToString("N"));

		public AchievementTests()
		{
			EngineLoop.Reset();
			Application.persistentDataPath = m_Folder;
			Console.SetOut(m_Captured);
		}

		public void Dispose()
		{
			Console.SetOut(m_Output);
			EngineLoop.Reset();
			Time.timeScale = 1f;
			// When ACHIEVEMENT_LOG names a file, the test's whole captured output is written there
			// before the folder is removed; otherwise the output is dropped.
			if (Environment.GetEnvironmentVariable("ACHIEVEMENT_LOG") != null)
			{
				File.WriteAllText(Environment.GetEnvironmentVariable("ACHIEVEMENT_LOG"), m_Captured.ToString());
			}
			if (Directory.Exists(m_Folder))
			{
				Directory.Delete(m_Folder, true);
			}
		}

		private static AchievementManager Achievements
		{
			get { return MonoSingleton<AchievementManager>.Instance; }
		}

		private static bool ResultShown
		{
			// The result screen appearing marks the end of the game; the first test uses it both
			// to stop a step and to fail when the game ends before the achievement.
			get { return StoryTests.Screen<ResultScreen>(EScreen.ResultScreen) != null; }
		}

		[Fact]
		public void AClassicGameMovesAnAchievementOnItsPopupShowsItAndTheProfileListsItAfterARestart()
		{
			Host.Program.Boot();
			HudTests.Do("wait 5s");
			// Setting the seed after boot and before the setup makes each run deal and play the
			// same game, so the loop below meets the same wagon crossing.
			RandomUtils.Seed = 4324;
			Game.Instance.Setup.GameMode = EGameMode.Classic;
			Game.Instance.Setup.IsQuickPlay = true;
			Game.Instance.Setup.NumberOfPlayers = 3;
			Game.Instance.ChangeScreen(EScreen.CharacterSelectionScreen, EScreen.ClassicModeScreen);
			HudTests.Do("wait 2s");
			HudTests.Do("click Slots/Django/Portrait");
			HudTests.Do("click Slots/Django/Select");
			List<AchievementData> lShown = new List<AchievementData>();
			// Every completion raised while the game plays is collected; the handler is removed
			// once the wanted one arrives.
			Achievements.OnAchievementCompleted += lShown.Add;
			// One step per pass, with EActionType.Move passed as the action. The check comes
			// before the step, so a game that ends without the achievement fails on the next pass
			// instead of looping.
			while (!lShown.Any(aData => aData.m_Achievement == EAchievement.Frequent_Traveller))
			{
				Assert.False(ResultShown, "no wagon crossed in a whole game");
				HudTests.PlayOneStep(() => ResultShown, EActionType.Move);
			}
			Achievements.OnAchievementCompleted -= lShown.Add;
			AchievementData lTraveller = Achievements.GetAchievementData(EAchievement.Frequent_Traveller);
			Assert.Equal(EAchievementCompletion.Bronze, lTraveller.GetCompletion());
			// The saved count is stored under the achievement's name followed by Count, and must
			// already match the in-memory count.
			Assert.Equal(lTraveller.m_CurrentCount, MonoSingleton<Savegame>.Instance.GetGameData<int>("Frequent_TravellerCount"));

			// The popup takes it from the queue on its next frame.
			EngineLoop.RunSeconds(0.5f);
			AchievementHUDController lPopup = StoryTests.Screen<UIScreen>(EScreen.AchievementScreen).GetComponentInChildren<AchievementHUDController>();
			Assert.Equal("Frequent Traveller", lPopup.AchievementTitleText.text);
			Assert.True(lPopup.TrophyBronze.activeSelf);

			// Quit from the pause menu (the game is saved), then a restart of the program.
			EngineLoop.RunUntil(() => Game.Instance.Logic.HUDManager != null && !HudTests.PopupShown, 10f);
			HudTests.Do("click Buttons/Pause");
			HudTests.Do("wait 1s");
			HudTests.Do("click Quit");
			// RunUntil gives false if the menu does not show within 30 seconds, which fails the
			// test with this message.
			Assert.True(EngineLoop.RunUntil(() => StoryTests.Screen<MainMenuScreen>(EScreen.MainMenuScreen) != null, 30f), "not back to the menu");
			EngineLoop.Reset();
			Host.Program.Boot();
			HudTests.Do("wait 5s");
			HudTests.Do("click Profile");
			HudTests.Do("wait 2s");
			// Rows are picked by the enum's number, so this relies on the profile listing its rows
			// in EAchievement order.
			ProfileAchievementElement lRow = StoryTests.Screen<ProfileScreen>(EScreen.ProfileScreen).GetComponentsInChildren<ProfileAchievementElement>()[(int)EAchievement.Frequent_Traveller];
			Assert.Equal("FREQUENT TRAVELLER", lRow.m_TextName[0].text);
			// The category text is the count followed by "/ 20"; a count of 4 would read "4/ 20".
			Assert.Equal(lTraveller.m_CurrentCount + "/ 20", lRow.m_TextCategory[0].text);
			Assert.Equal("IMG_UI_Illus_Leaderboards_Bronze", lRow.m_Image.SpriteName);
		}

		[Fact]
		public void CountsReachTheirTiersOnlyAtTheirThresholdsAndStopAtGold()
		{
			Host.Program.Boot();
			EngineLoop.RunSeconds(5f);
			// The mode is set because Complete counts only achievements of the current mode, as
			// the last test shows.
			Game.Instance.Setup.GameMode = EGameMode.Classic;
			List<EAchievementCompletion> lRaised = new List<EAchievementCompletion>();
			Achievements.OnAchievementCompleted += aData => lRaised.Add(aData.GetCompletion());

			// Quick Shooter: bronze at 1, silver at 5, gold at 15.
			for (int i = 0; i < 4; i++)
				Achievements.Complete(EAchievement.Quick_Shooter);
			// Of four calls, only the first, which reaches bronze, raises an event; calls two to
			// four stay below silver's 5.
			Assert.Equal(new[] { EAchievementCompletion.Bronze }, lRaised);
			Assert.Equal(EAchievementCompletion.Bronze, Achievements.GetAchievementCompletion(EAchievement.Quick_Shooter));
			for (int i = 0; i < 20; i++)
				Achievements.Complete(EAchievement.Quick_Shooter);
			// Of twenty more calls, the fifth overall raises silver, the fifteenth raises gold,
			// and the last nine raise nothing.
			Assert.Equal(new[] { EAchievementCompletion.Bronze, EAchievementCompletion.Silver, EAchievementCompletion.Gold }, lRaised);
			// The stored count stops at 15, not 24, once gold is reached.
			Assert.Equal(15, MonoSingleton<Savegame>.Instance.GetGameData<int>("Quick_ShooterCount"));

			// Frequent Traveller: one below its bronze count stays at none.
			Achievements.Complete(EAchievement.Frequent_Traveller);
			Achievements.Complete(EAchievement.Frequent_Traveller);
			Assert.Equal(EAchievementCompletion.None, Achievements.GetAchievementCompletion(EAchievement.Frequent_Traveller));
			Assert.Equal(2, MonoSingleton<Savegame>.Instance.GetGameData<int>("Frequent_TravellerCount"));
			// No event was raised for Frequent Traveller, so the list still holds only the three
			// Quick Shooter tiers.
			Assert.Equal(3, lRaised.Count);
		}

		[Fact]
		public void AnAchievementOfTheOtherModeIsNotCountedUnlessTheModeIsNotChecked()
		{
			Host.Program.Boot();
			EngineLoop.RunSeconds(5f);
			Game.Instance.Setup.GameMode = EGameMode.Classic;
			// Story Teller is not counted while the mode is Classic, so its count stays 0.
			Achievements.Complete(EAchievement.Story_Teller);
			Assert.Equal(0, Achievements.GetAchievementData(EAchievement.Story_Teller).m_CurrentCount);
			// Passing false skips the mode check, and one completion is then enough for bronze.
			Achievements.Complete(EAchievement.Story_Teller, false);
			Assert.Equal(EAchievementCompletion.Bronze, Achievements.GetAchievementCompletion(EAchievement.Story_Teller));
		}
	}
}
