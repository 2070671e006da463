using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using BelmeZa;
using com.garrarel.coltexpress;
using com.garrarel.coltexpress.templates.Rounds;
using UnityEngine;
using Xunit;

namespace Tests
{
	/// <summary>
	/// Round events and variants: the round cards each variant plays with, what the variants put
	/// on the train and in the rounds, and what each round event does to the train and the
	/// characters. ROUND_EVENTS_LOG=<file> keeps the logs of the game runs.
	/// </summary>
	[Collection("Engine")]
	public class RoundEventTests : IDisposable
	{
		private readonly string m_Folder = Path.Combine(Path.GetTempPath(), "round-events-" + Guid.NewGuid().ToString("N"));

		public RoundEventTests()
		{
			EngineLoop.Reset();
			Application.persistentDataPath = m_Folder;
		}

		public void Dispose()
		{
			VariantCheat.NoLimitVariant = false;
			EngineLoop.Reset();
			if (Directory.Exists(m_Folder))
			{
				Directory.Delete(m_Folder, true);
			}
		}

		private static GameLogic Logic
		{
			get { return Game.Instance.Logic; }
		}

		private static void KeepLog(string aSuffix, string aLog)
		{
			if (Environment.GetEnvironmentVariable("ROUND_EVENTS_LOG") != null)
			{
				File.WriteAllText(Environment.GetEnvironmentVariable("ROUND_EVENTS_LOG") + aSuffix, aLog);
			}
		}

		/// <summary>
		/// After the boot, waits for the templates and does the host's commands, up to a classic game of
		/// three (Django for the human) set up from the custom game screen with the given variant
		/// toggles, every desperado standing on the train.
		/// </summary>
		private static List<DesperadoController> StartCustomGame(params string[] aVariants)
		{
			Assert.True(EngineLoop.RunUntil(() => MonoSingleton<TemplateManager>.Instance.IsTemplatesLoaded, 30f));
			List<string> lLines = new List<string> { "wait 8s", "click Buttons/Classic", "wait 2s", "click Buttons/CustomGame", "wait 2s", "click Players/Less" };
			lLines.AddRange(aVariants.Select(v => "toggle Variants/" + v));
			lLines.AddRange(new[] { "click Play", "wait 3s", "click Slots/Django/Portrait", "click Slots/Django/Select" });
			lLines.ForEach(l => Host.Program.Execute(l));
			Assert.True(EngineLoop.RunUntil(() => Game.Instance.Logic != null && Logic.Train != null && Logic.Desperados != null && Logic.Desperados.Count == 3
				&& Logic.Desperados.Values.All(d => d.Position != null && !d.Position.IsOnHorse && d.Position.WagonIndex >= 0), 60f));
			return Logic.Desperados.Values.ToList();
		}

		private static ERoundEvent EventOf(TRound aRound)
		{
			return new RoundCard(aRound).EndOfRoundType;
		}

		[Theory]
		[InlineData(3, ERoundCardType.TwoToFour)]
		[InlineData(6, ERoundCardType.FiveToSix)]
		public void EachVariantPlaysWithTheRoundCardsOfItsPlayerCount(int aPlayers, ERoundCardType aType)
		{
			TemplateManager lManager = MonoSingleton<TemplateManager>.Instance;
			lManager.OfflineModePath = Application.streamingAssetsPath + "/SnowstormTemplates";
			ETemplateErrorCode lCode = ETemplateErrorCode.UpdateStarted;
			lManager.OnCheckForUpdateComplete += aCode => lCode = aCode;
			lManager.SetupTemplateManager(true);
			Assert.True(EngineLoop.RunUntil(() => lCode != ETemplateErrorCode.UpdateStarted, 10f));
			Assert.Equal(ETemplateErrorCode.UpdateComplete, lCode);
			RoundCardsMechanics lMechanics = new RoundCardsMechanics();
			lMechanics.Initialize();

			// The unhooked-last-wagon variant brings all of its cards (fewer than the four rounds
			// before the stop), each ending by unhooking the last wagon; no other variant has cards.
			List<TRound> lUnhook = lMechanics.GetRoundPlayerWithVariantType(aPlayers, EGameVariantType.UnhookLastWagon);
			Assert.InRange(lUnhook.Count, 1, 3);
			Assert.All(lUnhook, r => Assert.Equal(ERoundEvent.UnhookLastWagon, EventOf(r)));
			for (EGameVariantType lVariant = EGameVariantType.VolleyGun; lVariant < EGameVariantType.Count; lVariant++)
			{
				Assert.Empty(lMechanics.GetRoundPlayerWithVariantType(aPlayers, lVariant));
			}

			// The other rounds are drawn among the plain cards of the player count, never twice,
			// and the last one is a stop card; events of every kind come up.
			HashSet<ERoundEvent> lEvents = new HashSet<ERoundEvent>();
			for (int lGame = 0; lGame < 40; lGame++)
			{
				List<TRound> lRounds = new List<TRound>(lUnhook);
				while (lRounds.Count < 4)
				{
					lRounds.Add(lMechanics.GetRoundPlayer(aPlayers, false, lRounds));
				}
				TRound lStop = lMechanics.GetRoundPlayer(aPlayers, true, lRounds);
				Assert.Equal(lRounds.Count, lRounds.Distinct().Count());
				Assert.All(lRounds.Skip(lUnhook.Count), r => Assert.Equal(0, r.gameVariantType));
				Assert.All(lRounds, r => Assert.Equal((int)aType, r.type));
				Assert.Equal((int)ERoundCardType.Stop, lStop.type);
				lEvents.UnionWith(lRounds.Skip(lUnhook.Count).Concat(new[] { lStop }).Select(EventOf));
			}
			Assert.Superset(new HashSet<ERoundEvent> { ERoundEvent.None, ERoundEvent.AngryMarshal, ERoundEvent.TakeItAll, ERoundEvent.SwivelArm,
				ERoundEvent.TrainBraking, ERoundEvent.PassengerRebellion, ERoundEvent.HostageTakingOfTheConductor, ERoundEvent.Pickpoketing,
				ERoundEvent.MarshalRevenge }, lEvents);
		}

		/// <summary>
		/// The round popup's title and the HUD's round card show the round template's roundName
		/// through the InGame texts: every round template has one, in every language the game ships.
		/// </summary>
		[Fact]
		public void EveryRoundTemplateNameHasAnInGameTextInEnglishAndFrench()
		{
			Host.Program.Boot();
			Assert.True(EngineLoop.RunUntil(() => MonoSingleton<TemplateManager>.Instance.IsTemplatesLoaded, 30f));
			List<TRound> lRounds = MonoSingleton<TemplateManager>.Instance.GetTemplateList<TRound>();
			Assert.NotEmpty(lRounds);

			List<string> lMissing = new List<string>();
			try
			{
				foreach (ELanguage lLanguage in new[] { ELanguage.English, ELanguage.French })
				{
					LocalizationUtil.SetActiveCultureInfo(lLanguage);
					Assert.Equal(lLanguage.ToShortCode(), frima.common.patterns.Singleton<frima.localization.driver.LocalizationDriver>.Instance.Language);
					lMissing.AddRange(lRounds.Where(aRound => string.IsNullOrEmpty(aRound.roundName) || LocalizationUtil.LocalizeString(ELocalizationSection.InGame, aRound.roundName) == aRound.roundName)
						.Select(aRound => lLanguage + ": " + aRound.Id + " (" + aRound.roundName + ")"));
				}
			}
			finally
			{
				LocalizationUtil.SetActiveCultureInfo(ELanguage.English);
			}
			Assert.Empty(lMissing);
		}

		/// <summary>
		/// A key that one language's section holds and the other's lacks is shown as the key itself.
		/// </summary>
		[Fact]
		public void EveryLocalizationSectionHoldsTheSameKeysInEnglishAndFrench()
		{
			List<string> lUnmatched = new List<string>();
			foreach (ELocalizationSection lSection in Enum.GetValues(typeof(ELocalizationSection)))
			{
				HashSet<string>[] lKeys = new[] { ELanguage.English, ELanguage.French }
					.Select(aLanguage => Resources.Load<frima.localization.driver.LocalizationTable>(LocalizationUtil.LOCALIZATION_RESSOURCES + "/" + aLanguage.ToShortCode() + "/" + lSection.ToSectionString()))
					.Select(aTable => new HashSet<string>(aTable.Entries.Select(aEntry => aEntry.m_Key)))
					.ToArray();
				Assert.NotEmpty(lKeys[0]);
				lUnmatched.AddRange(lKeys[0].Except(lKeys[1]).Select(aKey => "French lacks " + lSection + "/" + aKey));
				lUnmatched.AddRange(lKeys[1].Except(lKeys[0]).Select(aKey => "English lacks " + lSection + "/" + aKey));
			}
			Assert.Empty(lUnmatched);
		}

		[Fact]
		public void TheCustomGameVariantsAndUnlockedWagonsSetUpTheTrainAndTheRounds()
		{
			VariantCheat.NoLimitVariant = true;
			Host.Program.Boot();
			foreach (EUnlockableWagonType lWagon in Enum.GetValues(typeof(EUnlockableWagonType)))
			{
				Game.Instance.Setup.AddWagon(lWagon);
			}
			StartCustomGame("UnhookLastWagon", "VolleyGun", "Dynamite", "NoRoofWagon", "Amulet", "Flame", "GatlingGun");
			Assert.Equal(7, Game.Instance.Setup.Variant.Count);
			Assert.Equal(Enum.GetValues(typeof(EUnlockableWagonType)), Game.Instance.Setup.UnlockWagonInGame.ToArray());

			// The rounds: both unhooking cards, a stop card last; fire at the start of every round,
			// dynamite at the start of two of the first four.
			List<TRound> lRounds = Logic.Rounds.Select(r => r.RoundCard.RoundData).ToList();
			Assert.Equal(5, lRounds.Count);
			Assert.Equal(2, lRounds.Count(r => r.gameVariantType == (int)EGameVariantType.UnhookLastWagon));
			Assert.Equal((int)ERoundCardType.Stop, lRounds[4].type);
			Assert.All(lRounds, r => Assert.Contains("RoundEventFlameReplenish", r.startOfRoundEvents));
			Assert.Equal(2, lRounds.Take(4).Count(r => r.startOfRoundEvents.Contains("RoundEventDynamiteReplenish")));

			// The train: a roofless wagon, a volley gun, an amulet and a gatling gun aboard.
			List<Wagon> lWagons = Logic.Train.Wagons;
			Assert.Contains(lWagons, w => !w.HasRoof);
			Assert.Contains(lWagons, w => w.HasGatlingGun && w.GatlingGun != null);
			Assert.Contains(lWagons, w => w.Data.Loots.Any(l => l.LootType == ELootType.VolleyGun));
			Assert.Contains(lWagons, w => w.Data.Loots.Any(l => l.LootType == ELootType.Amulet && l.LootValue > 0));
		}

		private static bool ResultShown
		{
			get { return ScreenManager.Instance.GetScreen(EScreenMap.Value[EScreen.ResultScreen].m_Screen) != null; }
		}

		/// <summary>
		/// The game goes on with the human's seat given to an AI (the program's own
		/// ReplaceHumanByAI), the round popups tapped from the host, up to the results.
		/// </summary>
		private static void PlayToTheResults()
		{
			Logic.ReplaceHumanByAI(EPlayerIntelligenceLevel.AI_Hard);
			for (float lTime = 0f; lTime < 2000f && !ResultShown; lTime += 0.5f)
			{
				EngineLoop.RunSeconds(0.5f);
				if (Logic != null && Logic.HUDManager != null && Logic.HUDManager.RoundScreen.m_Popup.activeInHierarchy)
				{
					Host.Program.Execute("tap RoundScreen/Popup");
				}
			}
			Assert.True(ResultShown, "no results");
		}

		[Fact]
		public void AGameWithEveryVariantIsPlayedFromTheHostToTheResultsWithItsEvents()
		{
			VariantCheat.NoLimitVariant = true;
			TextWriter lOut = Console.Out;
			StringWriter lCaptured = new StringWriter();
			Console.SetOut(lCaptured);
			try
			{
				Host.Program.Boot();
				RandomUtils.Seed = 7;
				StartCustomGame("UnhookLastWagon", "VolleyGun", "Dynamite", "NoRoofWagon", "Amulet", "Flame", "GatlingGun");
				PlayToTheResults();
				Host.Program.Execute("wait 10s");
				Host.Program.Execute("click Buttons/Menu");
				Assert.True(EngineLoop.RunUntil(() => ScreenManager.Instance.GetScreen(EScreenMap.Value[EScreen.MainMenuScreen].m_Screen) != null, 30f), "not back to the menu");
			}
			finally
			{
				Console.SetOut(lOut);
				KeepLog(".variants", lCaptured.ToString());
			}
			string lLog = lCaptured.ToString();
			Assert.DoesNotContain("Exception", lLog);
			Assert.Equal(5, Regex.Matches(lLog, "Round event StartFire: ").Count);
			Assert.Contains("catches fire (True)", lLog);
			Assert.Equal(2, Regex.Matches(lLog, "Round event SpawnLoot: a Dynamite").Count);
			Assert.Equal(2, Regex.Matches(lLog, "Round event UnhookLastWagon: wagon \\d+ is unhooked").Count);
		}

		[Fact]
		public void QuickPlayDrawsAtMostTwoOfTheVariantsUnlockedByTheStories()
		{
			Host.Program.Boot();
			Savegame.Instance.SetGameData(ECharacter.Doc + " Story", 5);
			Savegame.Instance.SetGameData(ECharacter.Django + " Story", 5);
			Savegame.Instance.SetGameData(ECharacter.Belle + " Story", 4);
			HashSet<EGameVariantType> lSeen = new HashSet<EGameVariantType>();
			for (int i = 0; i < 60; i++)
			{
				Game.Instance.Setup.SetRandomUnlockedVariant();
				Assert.InRange(Game.Instance.Setup.Variant.Count, 0, 2);
				Assert.Equal(Game.Instance.Setup.Variant.Count, Game.Instance.Setup.Variant.Distinct().Count());
				lSeen.UnionWith(Game.Instance.Setup.Variant);
			}
			Assert.Equal(new HashSet<EGameVariantType> { EGameVariantType.UnhookLastWagon, EGameVariantType.Dynamite }, lSeen);
		}

		private static void Place(BaseController aCharacter, int aWagon, EWagonHeightLayer aFloor)
		{
			aCharacter.TeleportDesperadoToPosition(new CharacterPosition(aWagon, aFloor, EWagonDepthLayer.Back));
		}

		private static void RunEvent(ERoundEvent aType, ELootType aLoot = ELootType.None, int aWagon = -1, EWagonHeightLayer aFloor = EWagonHeightLayer.None, params ECharacter[] aTargets)
		{
			GameAction lEvent = GameAction.GetRoundActionOfType(aType);
			ActionData lData = new ActionData();
			lData.TargetLoot = aLoot;
			lData.TargetPosition = new CharacterPosition(aWagon, aFloor, EWagonDepthLayer.Back);
			lData.TargetCharacters.AddRange(aTargets);
			bool lDone = false;
			lEvent.OnSetupEnd += () =>
			{
				lEvent.OnExecuteEnd += a => lDone = true;
				lEvent.ExecuteAction();
			};
			lEvent.SetUpAction(lData);
			Assert.True(EngineLoop.RunUntil(() => lDone, 60f), aType + " never ended");
		}

		private static void Turn(BaseController aCharacter, ECharacterTransformationType aSide)
		{
			bool lDone = false;
			aCharacter.GetRotationCharacterAction(aSide, () => lDone = true).Execute();
			Assert.True(EngineLoop.RunUntil(() => lDone, 10f), aSide + " never ended");
		}

		private static string Where(BaseController aCharacter)
		{
			return aCharacter.Position.WagonIndex + " " + aCharacter.Position.Floor;
		}

		private static int LootsIn(int aWagon, EWagonHeightLayer aFloor, ELootType aType)
		{
			return Logic.Train.Wagons[aWagon].Loots[aFloor][aType].Count;
		}

		[Fact]
		public void EachRoundEventDoesItsWorkOnTheTrainAndTheCharacters()
		{
			TextWriter lOut = Console.Out;
			StringWriter lCaptured = new StringWriter();
			Console.SetOut(lCaptured);
			try
			{
				PlayEachEvent();
			}
			finally
			{
				Console.SetOut(lOut);
				KeepLog(".events", lCaptured.ToString());
			}
		}

		private static void PlayEachEvent()
		{
			Host.Program.Boot();
			List<DesperadoController> d = StartCustomGame();
			MarshalController lMarshal = Logic.Marshal;
			const EWagonHeightLayer In = EWagonHeightLayer.Inside, Roof = EWagonHeightLayer.Roof;
			Assert.Equal(4, Logic.Train.Wagons.Count);
			Func<DesperadoController, int> Shots = c => c.Player.Data.NumberOfTimeShot;

			// The roofs: braking throws them one wagon toward the locomotive, the swivel arm to
			// the last wagon; those inside stay.
			Place(d[0], 2, Roof); Place(d[1], 1, Roof); Place(d[2], 3, In);
			RunEvent(ERoundEvent.TrainBraking);
			Assert.Equal(new[] { "1 Roof", "0 Roof", "3 Inside" }, d.Select(Where));
			Place(d[0], 1, Roof); Place(d[1], 3, Roof); Place(d[2], 2, In);
			RunEvent(ERoundEvent.SwivelArm);
			Assert.Equal(new[] { "3 Roof", "3 Roof", "2 Inside" }, d.Select(Where));

			// The angry marshal shoots the roof of his wagon, then moves one wagon back; the
			// passengers shoot everyone inside.
			Place(lMarshal, 1, In); Place(d[0], 1, Roof); Place(d[1], 2, Roof); Place(d[2], 3, In);
			int[] lShots = d.Select(Shots).ToArray();
			RunEvent(ERoundEvent.AngryMarshal);
			Assert.Equal(new[] { lShots[0] + 1, lShots[1], lShots[2] }, d.Select(Shots));
			Assert.Equal(2, lMarshal.Position.WagonIndex);
			Place(d[0], 1, In); Place(d[1], 3, In); Place(d[2], 2, Roof);
			lShots = d.Select(Shots).ToArray();
			RunEvent(ERoundEvent.PassengerRebellion);
			Assert.Equal(new[] { lShots[0] + 1, lShots[1] + 1, lShots[2] }, d.Select(Shots));
			// The marshal walking in on a bandit who faces left sends him up to the roof, turned to
			// face right; a turn to the left then turns him back.
			Place(lMarshal, 1, In); Place(d[0], 2, In);
			Turn(d[0], ECharacterTransformationType.RotateLeft);
			RunEvent(ERoundEvent.AngryMarshal);
			Assert.Equal("2 Roof", Where(d[0]));
			Turn(d[0], ECharacterTransformationType.RotateLeft);
			Assert.Equal(180f, d[0].CharacterVisual.transform.eulerAngles.y, 1);

			// Take it all: a strongbox more in the marshal's wagon.
			int lBriefcases = LootsIn(2, In, ELootType.Briefcase);
			RunEvent(ERoundEvent.TakeItAll, ELootType.Briefcase);
			Assert.Equal(lBriefcases + 1, LootsIn(2, In, ELootType.Briefcase));

			// The stops: a 250 ransom for those in the locomotive; a pickpocket alone with a purse
			// takes it; on the marshal's roof, the cheapest purse falls.
			Place(lMarshal, 3, In); Place(d[0], 0, In); Place(d[1], 0, Roof); Place(d[2], 1, In);
			int[] lValues = d.Select(c => c.Player.GetTotalLootValue(false)).ToArray();
			RunEvent(ERoundEvent.HostageTakingOfTheConductor, ELootType.Pouch, 0);
			Assert.Equal(new[] { lValues[0] + 250, lValues[1] + 250, lValues[2] }, d.Select(c => c.Player.GetTotalLootValue(false)));
			Logic.Train.Wagons[1].AddLoot(Loot.CreateNewLootObject(new LootData(ELootType.Pouch, 400, In)), Vector3.zero);
			Logic.Train.Wagons[2].AddLoot(Loot.CreateNewLootObject(new LootData(ELootType.Pouch, 400, In)), Vector3.zero);
			Place(d[0], 1, In); Place(d[1], 2, In); Place(d[2], 2, In);
			int lPouches1 = LootsIn(1, In, ELootType.Pouch), lPouches2 = LootsIn(2, In, ELootType.Pouch);
			int[] lCounts = d.Select(c => c.Player.CountLoot(ELootType.Pouch)).ToArray();
			RunEvent(ERoundEvent.Pickpoketing, ELootType.Pouch);
			Assert.Equal(new[] { lCounts[0] + 1, lCounts[1], lCounts[2] }, d.Select(c => c.Player.CountLoot(ELootType.Pouch)));
			Assert.Equal(new[] { lPouches1 - 1, lPouches2 }, new[] { LootsIn(1, In, ELootType.Pouch), LootsIn(2, In, ELootType.Pouch) });
			Place(d[0], 3, Roof); Place(d[1], 2, Roof);
			int lCheapest = d[0].Player.GetLootData(ELootType.Pouch).Min(l => l.LootValue);
			lValues = d.Select(c => c.Player.GetTotalLootValue(false)).ToArray();
			int lRoofPouches = LootsIn(3, Roof, ELootType.Pouch);
			RunEvent(ERoundEvent.MarshalRevenge, ELootType.Pouch);
			Assert.Equal(new[] { lValues[0] - lCheapest, lValues[1], lValues[2] }, d.Select(c => c.Player.GetTotalLootValue(false)));
			Assert.Equal(lRoofPouches + 1, LootsIn(3, Roof, ELootType.Pouch));

			// Charms: one character, all but the charmer, then nobody.
			Func<bool[]> Charmed = () => d.Select(c => c.AttributeSystem.HasAttribute(ECharacterAttribute.Charmed)).ToArray();
			RunEvent(ERoundEvent.CharmCharacter, aTargets: d[1].Character);
			Assert.Equal(new[] { false, true, false }, Charmed());
			RunEvent(ERoundEvent.CharmAllTheCharacters, aTargets: d[0].Character);
			Assert.Equal(new[] { false, true, true }, Charmed());
			RunEvent(ERoundEvent.UncharmAllTheCharacters);
			Assert.Equal(new[] { false, false, false }, Charmed());

			// Fire in the named wagon; loot laid in a random wagon (dynamite always inside).
			RunEvent(ERoundEvent.StartWagonFire, aWagon: 2);
			Assert.Equal(new[] { false, false, true, false }, Logic.Train.Wagons.Select(w => w.IsOnFire));
			Assert.Equal(-1, Logic.Train.GetWagonWithDynamite());
			RunEvent(ERoundEvent.SpawnLoot, ELootType.Dynamite, -1, Roof);
			Assert.InRange(Logic.Train.GetWagonWithDynamite(), 1, 3);
			Assert.Equal(1, LootsIn(Logic.Train.GetWagonWithDynamite(), In, ELootType.Dynamite));

			// Nobody stays under the train.
			Place(d[2], 1, EWagonHeightLayer.Under);
			RunEvent(ERoundEvent.NoManUnder);
			Assert.Equal("1 Inside", Where(d[2]));

			// Unhooking takes the last hooked wagon each time, and always leaves one behind the
			// locomotive; a detach takes the named wagon and all behind it.
			Func<bool[]> Detached = () => Logic.Train.Wagons.Select(w => w.IsDetached).ToArray();
			RunEvent(ERoundEvent.UnhookLastWagon);
			Assert.Equal(new[] { false, false, false, true }, Detached());
			RunEvent(ERoundEvent.UnhookLastWagon);
			RunEvent(ERoundEvent.UnhookLastWagon);
			Assert.Equal(new[] { false, false, true, true }, Detached());
			Logic.Train.Wagons.ForEach(w => w.IsDetached = false);
			RunEvent(ERoundEvent.DetachWagon, aWagon: 2);
			Assert.Equal(new[] { false, false, true, true }, Detached());
		}
	}
}
