/*
 * Each test boots the game, starts a seeded classic game as Django, and plays the human's side
 * through host commands such as tap, click, drag and key. Along the way it polls game state
 * through the static helpers PopupShown, HumanMayPlay and ShownActionButton. PlayOneStep is the
 * loop body for both full-game tests: it waits until there is something to do, then closes the
 * popup, clicks a button, plays a card or taps the deck, in that order of preference. Do echoes
 * each command into the captured output, which the tests later search. DebugToolsTests uses Do as
 * well.
 */
using System;
using System.IO;
using System.Linq;
using BelmeZa;
using com.garrarel.coltexpress;
using UnityEngine;
using Xunit;

namespace Tests
{
	/// <summary>
	/// The human's side of a classic game, driven from the host as a user would: the round popup
	/// tapped, cards dragged up from the hand, the deck tapped, action buttons clicked, the pause menu.
	/// </summary>
	[Collection("Engine")]
	public class HudTests : IDisposable
	{
		private readonly TextWriter m_Output = Console.Out;
		/// <summary>
		/// Receives the console during each test; the assertions search it for echoed commands and
		/// for the program's own log lines.
		/// </summary>
		private readonly StringWriter m_Captured = new StringWriter();
		private readonly string m_Folder = Path.Combine(Path.GetTempPath(), "hud-tests-" + Guid.NewGuid().ToString("N"));

		public HudTests()
		{
			EngineLoop.Reset();
			Application.persistentDataPath = m_Folder;
			Console.SetOut(m_Captured);
		}

		public void Dispose()
		{
			Console.SetOut(m_Output);
			EngineLoop.Reset();
			// Time.timeScale is static and the pause test leaves it at 0, so it is put back here.
			Time.timeScale = 1f;
			if (Directory.Exists(m_Folder))
			{
				Directory.Delete(m_Folder, true);
			}
		}

		private static GameLogic Logic
		{
			get { return Game.Instance.Logic; }
		}

		internal static PlayerEntity Human
		{
			// This is null when no player is human.
			get { return Logic.Players.FirstOrDefault(aPlayer => aPlayer.IsHuman); }
		}

		internal static void Do(string aCommand)
		{
			// The echo lets tests cut the captured output at a given "> dump" or find a clicked
			// path.
			Console.WriteLine("> " + aCommand);
			Host.Program.Execute(aCommand);
		}

		// Boots and starts a classic game as Django against AI players; closes the first round's popup.
		private static void StartClassic(int aPlayers)
		{
			Host.Program.Boot();
			Do("wait 5s");
			// The seed depends on the player count, so each game is repeatable.
			RandomUtils.Seed = 4323 + aPlayers;
			Game.Instance.Setup.GameMode = EGameMode.Classic;
			Game.Instance.Setup.IsQuickPlay = true;
			Game.Instance.Setup.NumberOfPlayers = aPlayers;
			Game.Instance.ChangeScreen(EScreen.CharacterSelectionScreen, EScreen.ClassicModeScreen);
			Do("wait 2s");
			Do("click Slots/Django/Portrait");
			Do("click Slots/Django/Select");
			// The test fails if no round popup appears within 60 virtual seconds.
			Assert.True(EngineLoop.RunUntil(() => PopupShown, 60f), "no round popup");
			Do("tap RoundScreen/Popup");
		}

		internal static bool PopupShown
		{
			// Logic and HUDManager are null-checked because the property is polled before the game
			// exists; RoundScreen itself is not checked.
			get { return Logic != null && Logic.HUDManager != null && Logic.HUDManager.RoundScreen.m_Popup.activeInHierarchy; }
		}

		internal static bool HumanMayPlay
		{
			get
			{
				// This is true only on the human's own turn, in the scheming phase, with the HUD
				// card area allowing play.
				return Logic != null && Logic.HUDManager != null && Logic.CurrentRound != null && Human != null && Logic.CurrentPlayer == Human
					&& Logic.CurrentRound.CurrentPhase == ERoundPhase.Scheming && Logic.HUDManager.Players[Human].Cards.IsAllowedToPlay;
			}
		}

		internal static GameObject ShownActionButton
		{
			get
			{
				// Returns the first active child under "Action Buttons", or null when there is no
				// such root or no active child.
				GameObject root = GameObject.Find("Action Buttons");
				if (root == null)
				{
					return null;
				}
				foreach (Transform button in root.transform)
				{
					if (button.gameObject.activeSelf)
					{
						return button.gameObject;
					}
				}
				return null;
			}
		}

		// A target button is named by the target's icon on it (several buttons of one kind may be shown).
		internal static string ClickPath(GameObject aButton)
		{
			Transform button = aButton.transform.Find("Button");
			// The first active child of "Button" is the target's icon; without one, the path of
			// the Button itself is used.
			Transform icon = button.Cast<Transform>().FirstOrDefault(aChild => aChild.gameObject.activeSelf);
			string path = UIDump.PathOf(icon != null ? icon.gameObject : button.gameObject);
			// Alike arrows (several roof-move targets) share a path: "path#n" names the n-th.
			GameObject[] alike = aButton.transform.parent.Cast<Transform>().Where(aOther => aOther.gameObject.activeSelf && aOther.name == aButton.name)
				.Select(aOther => aOther.gameObject).ToArray();
			// With three active buttons of the same name, the second gives path + "#2"; a button
			// with no namesake gets the plain path.
			return alike.Length > 1 ? path + "#" + (Array.IndexOf(alike, aButton) + 1) : path;
		}

		private static ActionData CardInHand(EActionType aPreferred)
		{
			ActionData[] cards = Human.Hand.GetCopyOfCards().Where(aCard => aCard.ActionType != EActionType.Bullet).ToArray();
			// Bullet cards are skipped; First throws if every card left in the hand is a bullet.
			return cards.FirstOrDefault(aCard => aCard.ActionType == aPreferred) ?? cards.First();
		}

		private static string Wagons()
		{
			// Gives text such as "Django:2,Belle:1,Marshal:3", compared before and after an arrow
			// click.
			return string.Join(",", Logic.Desperados.Values.Where(aBandit => aBandit.Position != null).Select(aBandit => aBandit.Character + ":" + aBandit.Position.WagonIndex))
				+ (Logic.Marshal != null ? ",Marshal:" + Logic.Marshal.Position.WagonIndex : string.Empty);
		}

		private static bool ResultShown
		{
			get { return ScreenManager.Instance.GetScreen(EScreenMap.Value[EScreen.ResultScreen].m_Screen) != null; }
		}

		// One step of the human's side as a user plays it: closes the round popup, clicks the shown
		// action button (by its target's icon), or plays a card (the preferred kind, else any; with
		// none, taps the deck). Returns the button clicked, if any.
		internal static GameObject PlayOneStep(Func<bool> aDone, EActionType aPreferred)
		{
			// Waits up to 120 virtual seconds for anything to do; the checks below then take the
			// cases in this order: done, popup, button, card.
			Assert.True(EngineLoop.RunUntil(() => aDone() || PopupShown || HumanMayPlay || ShownActionButton != null, 120f), "the game stalled");
			if (aDone())
			{
				return null;
			}
			if (PopupShown)
			{
				Do("tap RoundScreen/Popup");
			}
			else if (ShownActionButton != null)
			{
				GameObject button = ShownActionButton;
				Do("click " + ClickPath(button));
				return button;
			}
			else
			{
				// OrderBy is stable, so preferred cards come first and otherwise the hand order is
				// kept.
				ActionData card = Human.Hand.GetCopyOfCards().Where(aCard => aCard.ActionType != EActionType.Bullet)
					.OrderBy(aCard => aCard.ActionType == aPreferred ? 0 : 1).FirstOrDefault();
				// Dragging up 300 plays the card; with no playable card, tapping the deck draws
				// instead.
				Do(card != null ? "drag " + card.CardID + " 0 300" : "tap " + Human.Data.Character + "Deck");
			}
			return null;
		}

		[Theory]
		[InlineData(3)]
		[InlineData(6)]
		public void HumanPlaysCardsAndTargetsThroughTheHud(int aPlayers)
		{
			StartClassic(aPlayers);
			int moves = 0;
			// The loop plays through the first round only, until the round index moves past 0.
			while (Logic.CurrentRoundIndex == 0)
			{
				string before = Wagons();
				GameObject button = PlayOneStep(() => Logic.CurrentRoundIndex > 0, EActionType.Move);
				// An arrow moves the human, a bandit he punched, or the marshal.
				if (button != null && button.name.StartsWith("P_ActionButton_Move", StringComparison.Ordinal))
				{
					// After a move arrow, some bandit or the marshal must change wagon within 5
					// seconds.
					Assert.True(EngineLoop.RunUntil(() => Wagons() != before, 5f), "the arrow moved nobody");
					moves++;
				}
			}

			Assert.True(moves >= 1, "no arrow was shown");
			string output = m_Captured.ToString();
			Assert.Contains("AgentHuman::CardsOnCardSelected", output);
			Assert.Contains("> click Action Buttons/P_ActionButton_Move", output);
		}

		[Fact]
		public void TheResultScreenLeadsBackToTheMainMenu()
		{
			StartClassic(3);
			EActionType[] kinds = { EActionType.Move, EActionType.Loot, EActionType.Climb, EActionType.Shoot, EActionType.Punch, EActionType.MoveSheriff };
			for (int step = 0; !ResultShown; step++)
			{
				// The preferred kind cycles with the step count; for example, step 7 prefers Loot,
				// since 7 % 6 = 1.
				PlayOneStep(() => ResultShown, kinds[step % kinds.Length]);
			}
			Do("wait 20s");
			Do("dump");
			Do("click Buttons/Menu");
			Do("wait 10s");
			Do("dump");

			string output = m_Captured.ToString();
			// The first dump shows the result screen, and the last one, found with LastIndexOf,
			// shows the menu.
			string results = output.Substring(output.IndexOf("> dump", StringComparison.Ordinal));
			Assert.Contains("[ResultScreen]", results);
			Assert.Contains("Slots/Slot3/PlayerRect(Clone)/Name", results);
			string menu = output.Substring(output.LastIndexOf("> dump", StringComparison.Ordinal));
			Assert.Contains("[MainMenuScreen]", menu);
			Assert.DoesNotContain("[ResultScreen]", menu);
			Assert.DoesNotContain("[HUDManager]", menu);
		}

		[Fact]
		public void ACardDraggedTooLittleStaysInHandAndTheDeckDraws()
		{
			StartClassic(3);
			Assert.True(EngineLoop.RunUntil(() => HumanMayPlay, 60f));

			ActionData card = CardInHand(EActionType.Move);
			int inHand = Human.Hand.CardCount;
			// A downward drag does not play the card: the hand keeps its count and the human may
			// still play.
			Do("drag " + card.CardID + " 0 -300");
			Assert.True(HumanMayPlay);
			Assert.Equal(inHand, Human.Hand.CardCount);

			int inDeck = Human.Deck.CardCount;
			Do("tap " + Human.Data.Character + "Deck");
			// A deck tap draws three cards, moving them from deck to hand.
			EngineLoop.RunSeconds(3f);
			Assert.Equal(inHand + 3, Human.Hand.CardCount);
			Assert.Equal(inDeck - 3, Human.Deck.CardCount);
		}

		[Fact]
		public void PauseResumesAndQuitsToTheMainMenu()
		{
			StartClassic(3);
			Assert.True(EngineLoop.RunUntil(() => HumanMayPlay, 60f));
			Do("click Buttons/Pause");
			Do("wait 1s");
			Assert.Equal(0f, Time.timeScale);
			Do("dump");
			Do("click Buttons/Resume");
			Do("wait 1s");
			Assert.Equal(1f, Time.timeScale);
			Assert.True(HumanMayPlay);

			Do("key Escape");
			// Escape pauses at once: the time scale is 0 without any wait.
			Assert.Equal(0f, Time.timeScale);
			Do("click Buttons/Quit");
			Do("wait 10s");
			Do("dump");

			string output = m_Captured.ToString();
			string firstDump = output.Substring(output.IndexOf("> dump", StringComparison.Ordinal));
			Assert.Contains("[Screen_PauseMenu]", firstDump);
			string lastDump = output.Substring(output.LastIndexOf("> dump", StringComparison.Ordinal));
			Assert.Contains("[MainMenuScreen]", lastDump);
			Assert.DoesNotContain("[HUDManager]", lastDump);
		}
	}
}
