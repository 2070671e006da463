using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using BelmeZa;
using com.garrarel.coltexpress;
using com.garrarel.coltexpress.templates.Story;
using UnityEngine;
using Xunit;

namespace Tests
{
	/// <summary>
	/// Story mode from the story screen: a chapter started from its button, played by the AI in
	/// the human's seat up to the story result screen, and its progression read back after a restart.
	/// </summary>
	[Collection("Engine")]
	public class StoryTests : IDisposable
	{
		private readonly TextWriter m_Output = Console.Out;
		private readonly StringWriter m_Captured = new StringWriter();
		private readonly string m_Folder = Path.Combine(Path.GetTempPath(), "story-tests-" + Guid.NewGuid().ToString("N"));

		public StoryTests()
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
			if (Environment.GetEnvironmentVariable("STORY_LOG") != null)
			{
				File.WriteAllText(Environment.GetEnvironmentVariable("STORY_LOG"), m_Captured.ToString());
			}
			if (Directory.Exists(m_Folder))
			{
				Directory.Delete(m_Folder, true);
			}
		}

		private static GameLogic Logic
		{
			get { return Game.Instance.Logic; }
		}

		internal static T Screen<T>(EScreen aScreen) where T : UIScreen
		{
			return ScreenManager.Instance.GetScreen(EScreenMap.Value[aScreen].m_Screen) as T;
		}

		/// <summary>
		/// Boots and opens the story screen on aBandit's story, as a user clicks it.
		/// </summary>
		internal static StoryScreen OpenStory(string aBandit)
		{
			Host.Program.Boot();
			Host.Program.Execute("wait 5s");
			Host.Program.Execute("click Buttons/Story");
			Assert.True(EngineLoop.RunUntil(() => Screen<StoryScreen>(EScreen.StoryScreen) != null, 10f), "no story screen");
			Host.Program.Execute("click Bandits/" + aBandit);
			return Screen<StoryScreen>(EScreen.StoryScreen);
		}

		/// <summary>
		/// Starts chapter aChapter (1-based) from its button, with the given seed, and waits for
		/// its first round's popup.
		/// </summary>
		internal static void StartChapter(int aChapter, int aSeed)
		{
			Host.Program.Execute("click Chapters/Chapter" + aChapter);
			RandomUtils.Seed = aSeed;
			Assert.True(EngineLoop.RunUntil(() => Logic != null && Logic.HUDManager != null && Logic.HUDManager.RoundScreen.m_Popup.activeInHierarchy, 60f), "the chapter did not start");
		}

		/// <summary>
		/// The human's seat is given to an AI (the program's own ReplaceHumanByAI) and the round
		/// popups are tapped until aDone holds.
		/// </summary>
		internal static bool PlayUntil(Func<bool> aDone, float aMaxSeconds)
		{
			Logic.ReplaceHumanByAI(EPlayerIntelligenceLevel.AI_Hard);
			for (float lTime = 0f; lTime < aMaxSeconds && !aDone(); lTime += 0.5f)
			{
				EngineLoop.RunSeconds(0.5f);
				if (Logic != null && Logic.HUDManager != null && Logic.HUDManager.RoundScreen.m_Popup.activeInHierarchy)
				{
					Host.Program.Execute("tap RoundScreen/Popup");
				}
			}
			return aDone();
		}

		[Fact]
		public void AChapterIsPlayedToTheStoryResultAndTheNextChapterOpensAfterARestart()
		{
			StoryScreen lStory = OpenStory("Belle");
			Assert.True(lStory.m_ChapterButtons[0].interactable);
			Assert.False(lStory.m_ChapterButtons[1].interactable);
			StartChapter(1, 3);
			Assert.Equal(EGameMode.Story, Game.Instance.Setup.GameMode);
			Assert.Equal(ECharacter.Belle, Game.Instance.Setup.SelectedCharacter);
			Assert.Equal(2, MonoSingleton<StoryObjectiveManager>.Instance.GetAllObjectives().Count);

			Assert.True(PlayUntil(() => Screen<ResultScreenStory>(EScreen.ResultScreenStory) != null, 1500f), "no story result: " + string.Join(", ", MonoSingleton<StoryObjectiveManager>.Instance.GetAllObjectives().Select(o => o.ID + " " + o.Status)));
			EngineLoop.RunSeconds(2f);
			string lObjectives = Screen<ResultScreenStory>(EScreen.ResultScreenStory).GetComponentInChildren<PauseObjective>().m_Objectives.text;
			Assert.Contains("[done] Keep a purse to the end of the ride", lObjectives);
			Assert.Contains("[done] Get shot fewer than 4 times", lObjectives);
			Assert.Equal(1, MonoSingleton<Savegame>.Instance.GetGameData<int>("Belle Story"));

			Host.Program.Execute("click Buttons/Menu");
			Assert.True(EngineLoop.RunUntil(() => Screen<MainMenuScreen>(EScreen.MainMenuScreen) != null, 30f), "not back to the menu");

			// A restart of the program: the saved story opens its second chapter.
			EngineLoop.Reset();
			lStory = OpenStory("Belle");
			Assert.True(lStory.m_ChapterButtons[1].interactable);
			Assert.False(lStory.m_ChapterButtons[2].interactable);
		}

		/// <summary>
		/// Ghost's fourth chapter: Tuco is not aboard at the start and rides in on his horse in the
		/// second round; the chapter is played to its end (the result or the game-over popup).
		/// </summary>
		[Fact]
		public void ABanditOnStandbyRidesInOnHisHorseInTheRoundHisSetupNames()
		{
			Host.Program.Boot();
			MonoSingleton<Savegame>.Instance.SetGameData<int>("Ghost Story", 3);
			StoryScreen lStory = OpenStory("Ghost");
			Assert.True(lStory.m_ChapterButtons[3].interactable);
			StartChapter(4, 3);
			Assert.DoesNotContain(Logic.Players, p => p.Data.Character == ECharacter.Tuco);
			Assert.Contains(Logic.StandbyPlayers, p => p.Data.Character == ECharacter.Tuco);

			Assert.True(PlayUntil(() => Logic.CurrentRoundIndex >= 1 && Logic.Players.Any(p => p.Data.Character == ECharacter.Tuco), 600f), "Tuco never came");
			Assert.NotNull(Logic.GetPlayerWithCharacter(ECharacter.Tuco, false).Controller.Position);
			Assert.True(PlayUntil(() => Screen<ResultScreenStory>(EScreen.ResultScreenStory) != null || Screen<GenericPopupScreen>(EScreen.GenericPopupScreen) != null, 1500f), "the chapter did not end");
			Assert.DoesNotContain("Exception", m_Captured.ToString());
		}

		/// <summary>
		/// Cheyenne's fourth chapter sets two deputies aboard, beside the Marshal, where the chapter
		/// places them.
		/// </summary>
		[Fact]
		public void DeputiesStandWhereTheChapterPlacesThem()
		{
			Host.Program.Boot();
			MonoSingleton<Savegame>.Instance.SetGameData<int>("Cheyenne Story", 3);
			OpenStory("Cheyenne");
			StartChapter(4, 3);
			Assert.Equal(2, Logic.Deputies.Count);
			Assert.Equal(new[] { 1, 2 }, Logic.Deputies.Select(d => d.Position.WagonIndex).OrderBy(i => i).ToArray());
			Assert.NotNull(Logic.Marshal);
			Assert.True(MonoSingleton<StoryObjectiveManager>.Instance.HasObjective(EStoryObjective.KillXDeputies));
		}
	}
}
