/*
 * Tests the success and failure rules of story objectives inside chapter one of Belle's story,
 * which the constructor opens through the StoryTests helpers. Each test builds Objective templates
 * and turns them into live StoryObjective instances, either one at a time through
 * StoryObjectiveManager.CreateObjective or as a set through the manager's chapter and round
 * setters. It then drives shots, punches and loot through the game's own actions, loot calls and
 * Messenger broadcasts. Finally it checks Status, EvaluateObjectiveStatus and the statuses each
 * objective reports through OnCompleted. The "Engine" collection keeps these tests from running in
 * parallel with the other tests that share the static engine.
 */
using System;
using System.Collections.Generic;
using System.IO;
using BelmeZa;
using com.garrarel.coltexpress;
using com.garrarel.coltexpress.templates.Story;
using UnityEngine;
using Xunit;

namespace Tests
{
	/// <summary>
	/// The success and failure rules of the story objectives, each built by StoryObjectiveManager
	/// from its template fields inside Belle's first chapter (Belle against Django and Tuco) and
	/// driven through the game's own shots, loot and messages.
	/// </summary>
	[Collection("Engine")]
	public class StoryObjectiveTests : IDisposable
	{
		/// <summary>
		/// Holds the console writer that was active before the constructor replaced it, so Dispose
		/// can put it back.
		/// </summary>
		private readonly TextWriter m_Output = Console.Out;
		/// <summary>
		/// xUnit builds a new instance for each test, so each test gets its own save folder, and
		/// Dispose deletes it.
		/// </summary>
		private readonly string m_Folder = Path.Combine(Path.GetTempPath(), "objective-tests-" + Guid.NewGuid().ToString("N"));
		/// <summary>
		/// Holds the statuses from every objective made by Activate, in the order their OnCompleted
		/// events fired, so tests can assert both the count and the order.
		/// </summary>
		private readonly List<EObjectiveStatus> m_Reported = new List<EObjectiveStatus>();

		public StoryObjectiveTests()
		{
			// Clears engine state left by an earlier test before booting again.
			EngineLoop.Reset();
			// Sends anything the game saves to the temporary folder.
			Application.persistentDataPath = m_Folder;
			// Discards console output from booting and playing.
			Console.SetOut(new StringWriter());
			// Chapter 1 starts with seed 3. StartChapter fails the constructor if the first
			// round's popup does not show within 60 seconds.
			StoryTests.OpenStory("Belle");
			StoryTests.StartChapter(1, 3);
		}

		public void Dispose()
		{
			Console.SetOut(m_Output);
			EngineLoop.Reset();
			// Restores normal game speed in case the game changed the time scale.
			Time.timeScale = 1f;
			if (Directory.Exists(m_Folder))
			{
				Directory.Delete(m_Folder, true);
			}
		}

		private static PlayerEntity Bandit(ECharacter aCharacter)
		{
			// Looks up the player entity that plays aCharacter in the running game's logic.
			return Game.Instance.Logic.GetPlayerWithCharacter(aCharacter, true);
		}

		private StoryObjective Activate(EStoryObjective aType, ECharacter aTarget, bool aInverse, bool aByDefault, params int[] aInts)
		{
			// Empty text IDs and groupIndex -1 keep the objective ungrouped. The params ints
			// become the template's intTargets in the order given.
			Objective lDefinition = new Objective { descriptionID = string.Empty, failedTextID = string.Empty, objectiveType = (int)aType, targetCharacter = (int)aTarget, groupIndex = -1, inverse = aInverse, succeedByDefault = aByDefault, intTargets = new List<int>(aInts) };
			StoryObjective lObjective = StoryObjectiveManager.CreateObjective(lDefinition);
			// The handler is attached before Activate.
			lObjective.OnCompleted += (aStatus, aObjective) => m_Reported.Add(aStatus);
			lObjective.Activate();
			return lObjective;
		}

		private static void Shoot(ECharacter aTarget, ECharacter aShooter)
		{
			// Runs the shot action directly, with aShooter as the one who fires.
			new CharacterGetShotAction(Bandit(aTarget), aShooter).Execute();
		}

		[Fact]
		public void ShotsFailTheLimitAtItsCountAndAreComparedBetweenBandits()
		{
			// Belle may take at most 2 shots. She must take fewer bullets than Django and must be
			// shot by the Marshal.
			StoryObjective lLimit = Activate(EStoryObjective.GetShotLessThan, ECharacter.Belle, false, false, 2);
			StoryObjective lLessThan = Activate(EStoryObjective.ReceiveLessBulletThanChar, ECharacter.Belle, false, false, (int)ECharacter.Django);
			StoryObjective lFromMarshal = Activate(EStoryObjective.ReceiveBulletFromCharacters, ECharacter.Belle, false, false, (int)ECharacter.Marshal);
			Shoot(ECharacter.Belle, ECharacter.Django);
			// One shot from Django leaves the limit at 1 of 2, so nothing has completed yet.
			Assert.Empty(m_Reported);
			Assert.Equal(1, lLimit.GetWoundCount());
			// Belle has 1 bullet and Django has 0, so she has not taken fewer. These evaluations
			// are not reported: the final m_Reported holds only the two completions from the
			// Marshal's shot.
			Assert.Equal(EObjectiveStatus.Failed, lLessThan.EvaluateObjectiveStatus());
			Shoot(ECharacter.Django, ECharacter.Belle);
			Shoot(ECharacter.Django, ECharacter.Belle);
			// After two shots at Django the count is 1 against 2, which is success.
			Assert.Equal(EObjectiveStatus.Success, lLessThan.EvaluateObjectiveStatus());
			Assert.Equal(EObjectiveStatus.Failed, lFromMarshal.EvaluateObjectiveStatus());

			// The Marshal's shot is Belle's second. It fails the limit and satisfies the Marshal
			// objective, in that reported order.
			Shoot(ECharacter.Belle, ECharacter.Marshal);
			Assert.Equal(EObjectiveStatus.Success, lFromMarshal.Status);
			Assert.Equal(EObjectiveStatus.Failed, lLimit.Status);
			Assert.Equal(new[] { EObjectiveStatus.Failed, EObjectiveStatus.Success }, m_Reported);
		}

		[Fact]
		public void PunchesCountTheRightPuncherAndAnInvertedGoalFailsWhenItHappens()
		{
			// The first objective needs Django to punch Belle first. The inverted one, with
			// succeedByDefault, is already Success before anything happens.
			StoryObjective lFirst = Activate(EStoryObjective.GetPunchedFirstByCharacter, ECharacter.Belle, false, false, (int)ECharacter.Django);
			StoryObjective lAvoid = Activate(EStoryObjective.GetPunchedByCharacter, ECharacter.Belle, true, true, (int)ECharacter.Tuco);
			Assert.Equal(EObjectiveStatus.Success, lAvoid.Status);

			// Tuco punching first fails both objectives from one broadcast.
			Messenger.Broadcast(EventMessages.CharacterGetsPunched, ECharacter.Belle, ECharacter.Tuco);
			Assert.Equal(EObjectiveStatus.Failed, lFirst.Status);
			Assert.Equal(EObjectiveStatus.Failed, lAvoid.Status);
			Assert.Equal(new[] { EObjectiveStatus.Failed, EObjectiveStatus.Failed }, m_Reported);
		}

		[Fact]
		public void LootIsCountedFromActivationAndJudgedOnWhatIsHeld()
		{
			// These ask for 2 loot items gained, Belle holding 1 gem, and a gem comparison against
			// Django.
			StoryObjective lGain = Activate(EStoryObjective.CharacterGetLootAmount, ECharacter.Belle, false, false, 2);
			StoryObjective lHasGem = Activate(EStoryObjective.CharHasLoot, ECharacter.Belle, false, false, (int)ELootType.Gem, 1);
			StoryObjective lMore = Activate(EStoryObjective.GetMoreLootTypeThanChar, ECharacter.Django, false, false, (int)ELootType.Gem);
			Assert.Equal(EObjectiveStatus.Failed, lHasGem.EvaluateObjectiveStatus());

			Bandit(ECharacter.Belle).AddLoot(new LootData(ELootType.Gem, 500, EWagonHeightLayer.Inside));
			// One item of the two needed leaves the gain objective Incomplete.
			Assert.Equal(EObjectiveStatus.Incomplete, lGain.Status);
			Assert.Equal(EObjectiveStatus.Success, lHasGem.EvaluateObjectiveStatus());
			Assert.Equal(EObjectiveStatus.Success, lMore.EvaluateObjectiveStatus());

			Bandit(ECharacter.Django).AddLoot(new LootData(ELootType.Gem, 500, EWagonHeightLayer.Inside));
			// With one gem each, the comparison fails.
			Assert.Equal(EObjectiveStatus.Failed, lMore.EvaluateObjectiveStatus());
			// The second item is a pouch. The gain objective still succeeds, so items of any type
			// count toward it.
			Bandit(ECharacter.Belle).AddLoot(new LootData(ELootType.Pouch, 250, EWagonHeightLayer.Inside));
			Assert.Equal(EObjectiveStatus.Success, lGain.Status);
		}

		[Fact]
		public void PositionsAreJudgedWhereTheBanditStands()
		{
			// Reads Belle's actual wagon so the test does not depend on where the chapter places
			// her.
			int lWagon = Bandit(ECharacter.Belle).Controller.Position.WagonIndex;
			StoryObjective lHere = Activate(EStoryObjective.CharInAnyWagonAtRound, ECharacter.Belle, false, false, -1, lWagon);
			// Any wagon other than Belle's fails the objective. Even lWagon - 1 = -1 differs from
			// her wagon.
			StoryObjective lElsewhere = Activate(EStoryObjective.CharInAnyWagonAtRound, ECharacter.Belle, false, false, -1, lWagon - 1);
			StoryObjective lGroup = Activate(EStoryObjective.CharactersAtPositionAtRound, ECharacter.Belle, false, false, -1, lWagon, 0, (int)ECharacter.Tuco);
			Assert.Equal(EObjectiveStatus.Success, lHere.EvaluateObjectiveStatus());
			Assert.Equal(EObjectiveStatus.Failed, lElsewhere.EvaluateObjectiveStatus());
			// The expected result follows where Tuco actually stands.
			Assert.Equal(Bandit(ECharacter.Tuco).Controller.Position.WagonIndex == lWagon ? EObjectiveStatus.Success : EObjectiveStatus.Failed, lGroup.EvaluateObjectiveStatus());
		}

		/// <summary>
		/// At the chapter's end an objective won from the start, one won mid-game and one judged
		/// then all count, whatever their order in the chapter.
		/// </summary>
		[Fact]
		public void TheChapterIsWonWhenAnEarlierObjectiveWasAlreadyCompleted()
		{
			// The inverted briefcase objective succeeds by default. The gem pick and the 5-shot
			// limit have to be met during play.
			Objective lAvoid = new Objective { descriptionID = string.Empty, failedTextID = string.Empty, objectiveType = (int)EStoryObjective.PickLootOfType, groupIndex = -1, inverse = true, succeedByDefault = true, intTargets = new List<int> { (int)ELootType.Briefcase } };
			Objective lPick = new Objective { descriptionID = string.Empty, failedTextID = string.Empty, objectiveType = (int)EStoryObjective.PickLootOfType, groupIndex = -1, intTargets = new List<int> { (int)ELootType.Gem } };
			Objective lShot = new Objective { descriptionID = string.Empty, failedTextID = string.Empty, objectiveType = (int)EStoryObjective.GetShotLessThan, groupIndex = -1, intTargets = new List<int> { 5 } };
			MonoSingleton<StoryObjectiveManager>.Instance.SetChapterObjectives(new List<Objective> { lAvoid, lPick, lShot });
			// Belle picks up the gem after the chapter objectives are set.
			Bandit(ECharacter.Belle).AddLoot(new LootData(ELootType.Gem, 500, EWagonHeightLayer.Inside));

			List<StoryObjective> lFailed;
			// Validation collects the objectives that were not met into lFailed.
			Assert.True(MonoSingleton<StoryObjectiveManager>.Instance.ValidateChapterObjective(out lFailed));
			Assert.Empty(lFailed);
		}

		/// <summary>
		/// A chapter objective that failed stays unmet when another one is then completed: the
		/// chapter is not won.
		/// </summary>
		[Fact]
		public void AFailedChapterObjectiveKeepsTheChapterFromBeingWon()
		{
			// The 1-shot limit fails on the first shot. The 1-item gain objective succeeds on the
			// pouch.
			Objective lShot = new Objective { descriptionID = string.Empty, failedTextID = string.Empty, objectiveType = (int)EStoryObjective.GetShotLessThan, targetCharacter = (int)ECharacter.Belle, groupIndex = -1, intTargets = new List<int> { 1 } };
			Objective lGain = new Objective { descriptionID = string.Empty, failedTextID = string.Empty, objectiveType = (int)EStoryObjective.CharacterGetLootAmount, targetCharacter = (int)ECharacter.Belle, groupIndex = -1, intTargets = new List<int> { 1 } };
			bool lWon = false;
			// This flag records whether the manager announces that all objectives succeeded. It
			// must stay false.
			MonoSingleton<StoryObjectiveManager>.Instance.OnAllObjectiveSucceed += () => lWon = true;
			MonoSingleton<StoryObjectiveManager>.Instance.SetChapterObjectives(new List<Objective> { lShot, lGain });

			Shoot(ECharacter.Belle, ECharacter.Django);
			Bandit(ECharacter.Belle).AddLoot(new LootData(ELootType.Pouch, 250, EWagonHeightLayer.Inside));
			Assert.False(lWon);
			List<StoryObjective> lFailed;
			Assert.False(MonoSingleton<StoryObjectiveManager>.Instance.ValidateChapterObjective(out lFailed));
			// Only the shot limit remains unmet.
			Assert.Equal(EObjectiveStatus.Failed, Assert.Single(lFailed).Status);
		}

		[Fact]
		public void AGroupFailsWithItsFirstFailingMemberAndTheManagerShowsTheGameOver()
		{
			// Both members share groupIndex 1. This member's failedTextID supplies the game-over
			// text checked at the end.
			Objective lShot = new Objective { descriptionID = string.Empty, objectiveType = (int)EStoryObjective.GetShotLessThan, targetCharacter = (int)ECharacter.Belle, groupIndex = 1, intTargets = new List<int> { 1 }, failedTextID = "STORY_BELLE_1_OBJ2_FAILED" };
			Objective lLoot = new Objective { descriptionID = string.Empty, failedTextID = string.Empty, objectiveType = (int)EStoryObjective.CharacterGetLootAmount, targetCharacter = (int)ECharacter.Belle, groupIndex = 1, intTargets = new List<int> { 1 } };
			MonoSingleton<StoryObjectiveManager>.Instance.SetRoundObjectives(new List<Objective> { lShot, lLoot });
			// The manager wraps the grouped members in an ObjObjectiveGroup, which appears among
			// all objectives.
			StoryObjective lGroup = MonoSingleton<StoryObjectiveManager>.Instance.GetAllObjectives().Find(o => o is ObjObjectiveGroup);
			Assert.NotNull(lGroup);

			Bandit(ECharacter.Belle).AddLoot(new LootData(ELootType.Pouch, 250, EWagonHeightLayer.Inside));
			// Two frames let frame-driven updates run. The group stays Incomplete with only one of
			// its members met.
			EngineLoop.RunFrames(2);
			Assert.Equal(EObjectiveStatus.Incomplete, lGroup.Status);
			Shoot(ECharacter.Belle, ECharacter.Django);
			Assert.Equal(EObjectiveStatus.Failed, lGroup.Status);
			// Waits up to 10 seconds of engine time for the popup.
			Assert.True(EngineLoop.RunUntil(() => StoryTests.Screen<GenericPopupScreen>(EScreen.GenericPopupScreen) != null, 10f), "no game-over popup");
			Assert.Equal("You took too many bullets.", StoryTests.Screen<GenericPopupScreen>(EScreen.GenericPopupScreen).Text);
		}
	}
}
