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
			File.WriteAllText("/tmp/w5/last.txt", m_Captured.ToString());
			EngineLoop.Reset();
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

		private static PlayerEntity Human
		{
			get { return Logic.Players.FirstOrDefault(aPlayer => aPlayer.IsHuman); }
		}

		private static void Do(string aCommand)
		{
			Console.WriteLine("> " + aCommand);
			Host.Program.Execute(aCommand);
		}

		// Boots and starts a classic game as Django against AI players, up to the first round's popup.
		private static void StartClassic(int aPlayers)
		{
			Host.Program.Boot();
			Do("wait 5s");
			Game.Instance.Setup.GameMode = EGameMode.Classic;
			Game.Instance.Setup.IsQuickPlay = true;
			Game.Instance.Setup.NumberOfPlayers = aPlayers;
			Game.Instance.ChangeScreen(EScreen.CharacterSelectionScreen, EScreen.ClassicModeScreen);
			Do("wait 2s");
			Do("click Slots/Django/Portrait");
			Do("click Slots/Django/Select");
			Assert.True(EngineLoop.RunUntil(() => PopupShown, 60f), "no round popup");
			foreach (Camera cam in Camera.allCameras) { if (cam.name == "GameplayCamera") cam.gameObject.tag = "MainCamera"; } // TEMP until slot 4 tags it
		}

		private static bool PopupShown
		{
			get { return Logic != null && Logic.HUDManager != null && Logic.HUDManager.RoundScreen.m_Popup.activeInHierarchy; }
		}

		private static bool HumanMayPlay
		{
			get
			{
				return Logic != null && Human != null && Logic.CurrentPlayer == Human && Logic.CurrentRound.CurrentPhase == ERoundPhase.Scheming
					&& Logic.HUDManager.Players[Human].Cards.IsAllowedToPlay;
			}
		}

		private static GameObject ShownActionButton
		{
			get
			{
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

		private static ActionData CardInHand(EActionType aPreferred)
		{
			ActionData[] cards = Human.Hand.GetCopyOfCards().Where(aCard => aCard.ActionType != EActionType.Bullet).ToArray();
			return cards.FirstOrDefault(aCard => aCard.ActionType == aPreferred) ?? cards.First();
		}

		[Fact]
		public void HumanPlaysCardsAndTargetsThroughTheHud()
		{
			StartClassic(3);
			Do("tap RoundScreen/Popup");

			int played = 0;
			int targeted = 0;
			bool moved = false;
			while (Logic.CurrentRoundIndex == 0)
			{
				Assert.True(EngineLoop.RunUntil(() => Logic.CurrentRoundIndex > 0 || PopupShown || HumanMayPlay || ShownActionButton != null, 120f), "the round stalled");
				if (PopupShown)
				{
					Do("tap RoundScreen/Popup");
				}
				else if (ShownActionButton != null)
				{
					GameObject button = ShownActionButton;
					int from = Human.Controller.Position.WagonIndex;
					Do("click " + UIDump.PathOf(button) + "/Button");
					targeted++;
					if (button.name.StartsWith("P_ActionButton_Move", StringComparison.Ordinal))
					{
						Assert.True(EngineLoop.RunUntil(() => Human.Controller.Position.WagonIndex != from, 10f), "the move button did not move the human");
						moved = true;
					}
					EngineLoop.RunUntil(() => ShownActionButton != button, 10f);
				}
				else if (HumanMayPlay)
				{
					ActionData card = CardInHand(EActionType.Move);
					Do("drag " + card.CardID + " 0 300");
					Assert.DoesNotContain(Human.Hand.GetCopyOfCards(), aCard => aCard.CardID == card.CardID);
					played++;
				}
			}

			Assert.True(played >= 1);
			Assert.True(targeted >= 1);
			Assert.True(moved, "a move card's button did not move the human");
			Assert.Contains("AgentHuman::CardsOnCardSelected", m_Captured.ToString());
		}

		[Fact]
		public void Debug1()
		{
			StartClassic(3);
			Do("tap RoundScreen/Popup");
			Assert.True(EngineLoop.RunUntil(() => HumanMayPlay, 60f));
			foreach (Camera cam in Camera.allCameras) { if (cam.name == "GameplayCamera") cam.gameObject.tag = "MainCamera"; }
			ActionData card = CardInHand(EActionType.Move);
			GameObject v = CardManager.Instance.GetCard(card).Visual;
			var im = allalor.coltexpress.input.InputManager.Instance;
			Console.WriteLine("DBG main=" + (Camera.main ? Camera.main.name + Camera.main.transform.position : "null") + " mask=" + (int)im.m_InteractiveObjectLayer
				+ " active=" + v.activeInHierarchy + " col=" + v.GetComponent<Collider>().enabled + " layer=" + v.layer + " pos=" + v.transform.position
				+ " scr=" + (Camera.main ? Camera.main.WorldToScreenPoint(v.transform.position).ToString() : "") + " path=" + UIDump.PathOf(v));
			Do("drag " + card.CardID + " 0 300");
			Do("wait 3s");
			Do("dump");
		}

		[Fact]
		public void Debug2()
		{
			StartClassic(3);
			float limit = 900f;
			while (limit > 0f && ScreenManager.Instance.GetScreen(EScreenMap.Value[EScreen.ResultScreen].m_Screen) == null)
			{
				bool ok = EngineLoop.RunUntil(() => ScreenManager.Instance.GetScreen(EScreenMap.Value[EScreen.ResultScreen].m_Screen) != null || PopupShown || HumanMayPlay || ShownActionButton != null, 60f);
				limit -= 10f;
				if (!ok) { Do("dump"); break; }
				if (ScreenManager.Instance.GetScreen(EScreenMap.Value[EScreen.ResultScreen].m_Screen) != null) break;
				if (PopupShown) Do("tap RoundScreen/Popup");
				else if (ShownActionButton != null) { GameObject b = ShownActionButton; Do("click " + UIDump.PathOf(b) + "/Button"); EngineLoop.RunUntil(() => ShownActionButton != b, 10f); }
				else if (HumanMayPlay) { ActionData c = Human.Hand.GetCopyOfCards().Where(x => x.ActionType != EActionType.Bullet && x.ActionType != EActionType.Move).FirstOrDefault(); Do(c != null ? "drag " + c.CardID + " 0 300" : "tap DjangoDeck"); }
			}
			Do("wait 20s");
			Do("dump");
			Do("click Buttons/Menu");
			Do("wait 10s");
			Do("dump");
		}

		[Fact]
		public void ACardDraggedTooLittleStaysInHandAndTheDeckDraws()
		{
			StartClassic(3);
			Do("tap RoundScreen/Popup");
			Assert.True(EngineLoop.RunUntil(() => HumanMayPlay, 60f));

			ActionData card = CardInHand(EActionType.Move);
			int inHand = Human.Hand.CardCount;
			Do("drag " + card.CardID + " 0 -300");
			Assert.True(HumanMayPlay);
			Assert.Equal(inHand, Human.Hand.CardCount);

			int inDeck = Human.Deck.CardCount;
			Do("tap " + Human.Data.Character + "Deck");
			EngineLoop.RunSeconds(3f);
			Assert.Equal(inHand + 3, Human.Hand.CardCount);
			Assert.Equal(inDeck - 3, Human.Deck.CardCount);
		}

		[Fact]
		public void PauseResumesAndQuitsToTheMainMenu()
		{
			StartClassic(3);
			Do("tap RoundScreen/Popup");
			Assert.True(EngineLoop.RunUntil(() => HumanMayPlay, 60f));
			Do("click Buttons/Pause");
			Do("wait 1s");
			Assert.Equal(0f, Time.timeScale);
			Do("dump");
			Do("click Buttons/Resume");
			Assert.Equal(1f, Time.timeScale);
			Assert.True(HumanMayPlay);

			Do("key Escape");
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
