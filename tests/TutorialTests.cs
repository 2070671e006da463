/*
 * Plays the tutorial through the booted game with simulated clicks, drags and taps, running the
 * engine loop until a condition holds or a time limit fails the test. Each test starts from a
 * reset engine, its own data folder and captured console output, and Dispose undoes all three. The
 * private properties read the tutorial manager's singleton: whether the text box is showing, the
 * step being played and the card that step waits for. PlayOneStep uses them to choose between
 * tapping the text and letting HudTests play with that card first. Tests reach a point with
 * StartTutorial or PlayToTheMoveStep, then check screens, step, hand or pointer.
 */
using System;
using System.IO;
using System.Linq;
using allalor.coltexpress.Tutorial;
using BelmeZa;
using com.garrarel.coltexpress;
using com.garrarel.coltexpress.Tutorial;
using UnityEngine;
using Xunit;

namespace Tests
{
	/// <summary>
	/// The tutorial from the main menu: its texts tapped through, the cards it asks for played
	/// from the hand, up to the result screen and back to the menu.
	/// </summary>
	[Collection("Engine")]
	public class TutorialTests : IDisposable
	{
		/// <summary>
		/// Kept before the constructor redirects the console, so Dispose can restore it.
		/// </summary>
		private readonly TextWriter m_Output = Console.Out;
		private readonly StringWriter m_Captured = new StringWriter();
		private readonly string m_Folder = Path.Combine(Path.GetTempPath(), "tutorial-tests-" + Guid.NewGuid().ToString("N"));

		public TutorialTests()
		{
			EngineLoop.Reset();
			// A GUID-named folder per test, deleted in Dispose, so no test sees another's saved
			// data.
			Application.persistentDataPath = m_Folder;
			Console.SetOut(m_Captured);
		}

		public void Dispose()
		{
			// A step left midway keeps its handler on the action buttons' static event.
			if (MonoSingleton<TutorialManager>.IsInstantiated)
			{
				Tutorials.ClearAllTutorials();
			}
			Console.SetOut(m_Output);
			EngineLoop.Reset();
			// Put back so a changed time scale does not carry into the next test.
			Time.timeScale = 1f;
			// The captured output is written out only when TUTORIAL_LOG names a file.
			if (Environment.GetEnvironmentVariable("TUTORIAL_LOG") != null)
			{
				File.WriteAllText(Environment.GetEnvironmentVariable("TUTORIAL_LOG"), m_Captured.ToString());
			}
			if (Directory.Exists(m_Folder))
			{
				Directory.Delete(m_Folder, true);
			}
		}

		private static TutorialManager Tutorials
		{
			get { return MonoSingleton<TutorialManager>.Instance; }
		}

		private static bool TextShown
		{
			// Before the tutorial screen exists, no text counts as shown.
			get { return Tutorials.TutorialScreen != null && Tutorials.TutorialScreen.TextBoxRectTransform.gameObject.activeSelf; }
		}

		// The step being played, through the tutorial's own index.
		private static TutorialStep CurrentStep
		{
			get
			{
				ScriptedTutorial lTutorial = Tutorials.CurrentTutorial;
				if (lTutorial == null || !lTutorial.TutorialIsOngoing)
					return null;
				int lIndex = (int)typeof(ScriptedTutorial).GetField("m_CurrentStepIndex", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(lTutorial);
				// An index outside the step list, such as -1 or Steps.Count, gives null rather
				// than throwing.
				return lIndex >= 0 && lIndex < lTutorial.Steps.Count ? lTutorial.Steps[lIndex] : null;
			}
		}

		private static EActionType WantedCard
		{
			get
			{
				TutorialStep lStep = CurrentStep;
				CardPlayedDependency lCard = lStep == null ? null : lStep.Dependencies.OfType<CardPlayedDependency>().FirstOrDefault();
				// EActionType.None when there is no step or the step waits for no card.
				return lCard == null ? EActionType.None : lCard.ActionType;
			}
		}

		private static bool ResultShown
		{
			get { return StoryTests.Screen<ResultScreen>(EScreen.ResultScreen) != null; }
		}

		private static void StartTutorial()
		{
			Host.Program.Boot();
			HudTests.Do("wait 5s");
			HudTests.Do("click Buttons/Tutorial");
			Assert.True(EngineLoop.RunUntil(() => TextShown, 60f), "no tutorial text");
		}

		// Taps the texts that wait for a tap, else plays as HudTests does, the wanted card first.
		private static void PlayOneStep(Func<bool> aDone)
		{
			// Waits for any state where there is something to do: finished, a text waiting for a
			// tap, a popup, the human's turn or an action button.
			Assert.True(EngineLoop.RunUntil(() => aDone() || (TextShown && CurrentStep.Dependencies.OfType<TapDependency>().Any())
				|| HudTests.PopupShown || HudTests.HumanMayPlay || HudTests.ShownActionButton != null, 120f), "the tutorial stalled");
			// aDone is checked again so a finished game gets no further click.
			if (!aDone() && TextShown && CurrentStep.Dependencies.OfType<TapDependency>().Any())
				HudTests.Do("click TextBox");
			else
				HudTests.PlayOneStep(aDone, WantedCard);
		}

		[Fact]
		public void TheTutorialIsPlayedThroughToTheMenu()
		{
			StartTutorial();
			Assert.Equal(EStoryType.Tutorial, (EStoryType)Game.Instance.Setup.StoryTemplate.storyType);
			System.Collections.Generic.List<string> lEnded = new System.Collections.Generic.List<string>();
			Tutorials.TutorialEnded += lEnded.Add;
			// One action per pass; the tutorials end in order while the loop runs.
			while (!ResultShown)
			{
				PlayOneStep(() => ResultShown);
			}
			Tutorials.TutorialEnded -= lEnded.Add;
			// Each tutorial ends only once its last step is left.
			Assert.Equal(new[] { "TutorialIntro", "TutorialRound1", "TutorialRound2" }, lEnded);
			HudTests.Do("wait 20s");
			HudTests.Do("click Buttons/Menu");
			Assert.True(EngineLoop.RunUntil(() => StoryTests.Screen<MainMenuScreen>(EScreen.MainMenuScreen) != null, 30f), "not back to the menu");
		}

		[Fact]
		public void TheOptionsScreenStartsTheTutorial()
		{
			Host.Program.Boot();
			HudTests.Do("wait 5s");
			HudTests.Do("click Options");
			HudTests.Do("wait 2s");
			HudTests.Do("click Enable/PNL_BTNTutorial/PNL_Button");
			Assert.True(EngineLoop.RunUntil(() => TextShown, 60f), "no tutorial text");
			Assert.True(Tutorials.IsTutorialActive("TutorialIntro"));
		}

		[Fact]
		public void QuittingFromThePauseMenuReturnsToTheMenu()
		{
			StartTutorial();
			HudTests.Do("click Buttons/Pause");
			HudTests.Do("wait 1s");
			HudTests.Do("click Quit");
			Assert.True(EngineLoop.RunUntil(() => StoryTests.Screen<MainMenuScreen>(EScreen.MainMenuScreen) != null, 30f), "not back to the menu");
			// Quitting must close the tutorial and its screen as well as returning to the menu.
			Assert.False(Tutorials.IsTutorialActive());
			Assert.Null(StoryTests.Screen<TutorialScreenController>(EScreen.TutorialScreen));
		}

		// Plays the tutorial up to the step that asks for the Move card, at the human's turn.
		private static void PlayToTheMoveStep()
		{
			StartTutorial();
			// Both parts are needed, since the Move step can be current before the human may play.
			while (!(WantedCard == EActionType.Move && HudTests.HumanMayPlay))
			{
				PlayOneStep(() => WantedCard == EActionType.Move && HudTests.HumanMayPlay);
			}
		}

		[Fact]
		public void TheStepPointsAtTheHumansCardOfItsType()
		{
			PlayToTheMoveStep();
			TutorialPointerController lPointer = Tutorials.TutorialScreen.LeftPointer;
			Assert.True(lPointer.gameObject.activeInHierarchy);
			// The pointer's private target is read and mapped back to the card it sits on.
			TutorialPointerTarget lTarget = (TutorialPointerTarget)typeof(TutorialPointerController).GetField("m_Target", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(lPointer);
			ActionCard lCard = CardManager.Instance.GetCard(lTarget.gameObject);
			Assert.Equal(ECharacter.Django, lCard.ActionData.Owner);
			Assert.Equal(EActionType.Move, lCard.ActionData.ActionType);
		}

		[Fact]
		public void AStepWaitingForACardRefusesAnotherAndADraw()
		{
			PlayToTheMoveStep();
			TutorialStep lStep = CurrentStep;
			int lInHand = HudTests.Human.Hand.CardCount;
			// A Loot card, the draw button and a deck tap are all tried while the step waits for
			// Move; after two seconds the hand and the step must be unchanged.
			HudTests.Do("drag " + HudTests.Human.Hand.GetCopyOfCards().First(aCard => aCard.ActionType == EActionType.Loot).CardID + " 0 300");
			HudTests.Do("click Buttons/DrawCards");
			HudTests.Do("tap " + HudTests.Human.Data.Character + "Deck");
			EngineLoop.RunSeconds(2f);
			Assert.Equal(lInHand, HudTests.Human.Hand.CardCount);
			Assert.Same(lStep, CurrentStep);
			Assert.True(HudTests.HumanMayPlay);

			HudTests.Do("drag " + HudTests.Human.Hand.GetCopyOfCards().First(aCard => aCard.ActionType == EActionType.Move).CardID + " 0 300");
			Assert.True(EngineLoop.RunUntil(() => CurrentStep != lStep, 5f), "the Move card did not end the step");
			// Exactly one card left the hand, the Move card; the refused draw added none.
			Assert.Equal(lInHand - 1, HudTests.Human.Hand.CardCount);
		}
	}
}
