/*
 * Collects the choices made before a match starts: mode, player count, characters, variants,
 * options, wagons, environment and online session data. Some settings live only in this object.
 * Wagon unlocks, skins and the selected environment are read from and written to the Savegame
 * singleton under string keys built from enum names. Variant changes raise OnVariantChanged and
 * environment changes raise OnEnvironmentChanged, while option changes made through ToggleOptions
 * or ChangeAllOptions are broadcast through CDCore with GAME_OPTION_CHANGE. ResetGameValue returns
 * the per-match fields to their defaults between games.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using com.zenmerix;

namespace com.garrarel.coltexpress
{
	public class GameSetup
	{

		public event Action OnVariantChanged;

		public event Action OnEnvironmentChanged;

		private bool m_isOnline;
		
		#region Properties
		public bool IsServerBrowser { get; set; }   // Refer to the fact that the game has been started from the server broswer

		public bool IsQuickPlay { get; set; }

		public EGameMode GameMode { get; set; }
		public ELaunchMethod LaunchMethod { get; set; }
		public int NumberOfPlayers { get; set; }
		public bool IsOnline { get; set; }
		public ECharacter SelectedCharacter { get; set; }
		public List<ECharacter> Characters { get; set; }
		public Dictionary<ECharacter, com.zenmerix.Player> DowPlayers;
		public Dictionary<int, com.zenmerix.Player> DowPlayersById;
		public Dictionary<ECharacter, int> Skins { get; set; }
		/// <summary>
		/// Builds a fresh list on each call by checking the saved key made of each wagon type's
		/// name plus Unlocked. Only a stored value of exactly 1 counts, which matches what AddWagon
		/// and RemoveWagon write.
		/// </summary>
		public List<EUnlockableWagonType> GetUnlockedWagon()
		{
			List<EUnlockableWagonType> lResult = new List<EUnlockableWagonType>();

			foreach (EUnlockableWagonType lWagonType in Enum.GetValues(typeof(EUnlockableWagonType)))
			{
				int lValue = BelmeZa.MonoSingleton<Savegame>.Instance.GetGameData<int>(lWagonType + "Unlocked");
				if (lValue == 1)
				{
					lResult.Add(lWagonType);
				}
			}
			return lResult;
		}
		public List<EUnlockableWagonType> UnlockWagonInGame { get; set; }
		public List<com.garrarel.coltexpress.templates.Train.TWagon> TrainWagonTemplates;
		public EEnvironment CurrentGameEnvironment { get; set; }
		public EEnvironment SelectedEnvironment
		{
			// Not cached: each read goes to the save data. Each write stores the value with the
			// Server save type and then raises OnEnvironmentChanged, even when the value is
			// unchanged.
			get
			{
				return ((EEnvironment)BelmeZa.MonoSingleton<Savegame>.Instance.GetGameData<int>("SelectedEnv"));
			}
			set
			{
				BelmeZa.MonoSingleton<Savegame>.Instance.SetGameData<int>("SelectedEnv", (int)value, SaveData.ESaveType.Server);
				if (OnEnvironmentChanged != null)
				{
					OnEnvironmentChanged();
				}
			}
		}
		public int CheatNumberOfPlayers { get; set; }
		public List<ERoundStepType> StepTypeAllowed { get; set; }
		public com.garrarel.coltexpress.templates.Story.TStory StoryTemplate { get; set; }
		public int CurrentChapterIndex { get; set; }
		public List<EGameVariantType> Variant { get; set; }
		public com.garrarel.coltexpress.templates.TGameSettings GameSettings;
		public List<EGameOption> Options;
		public int OnlineStartingPlayerId { get; set; }
		public int OnlineFirstPlayerToChooseCharacterId { get; set; }
		public int OnlineLastPlayerToChooseCharacterId
		{
			get
			{
				// Gives the previous player id in a ring from 1 to NumberOfPlayers. With 4
				// players, a first chooser of 3 gives 2, and a first chooser of 1 gives 0, which
				// wraps to 4.
				int playerId = OnlineFirstPlayerToChooseCharacterId - 1;
				if (playerId <= 0)
				{
					playerId = NumberOfPlayers;
				}
				return playerId;
			}
		}
		public string SessionId;
		public int MinKarma { get; set; }
		public int RankCategory { get; set; }		
		#endregion
		#region Public methodes
		
		public GameSetup()
		{
			// Collections are sized by the number of ECharacter values. Options are not loaded
			// from settings here.
			Characters = new List<ECharacter>(Enum.GetValues(typeof(ECharacter)).Length);
			Skins = new Dictionary<ECharacter, int>(Enum.GetValues(typeof(ECharacter)).Length);
			TrainWagonTemplates = new List<com.garrarel.coltexpress.templates.Train.TWagon>();
			Variant = new List<EGameVariantType>();
			Options = new List<EGameOption>();
			UnlockWagonInGame = new List<EUnlockableWagonType>();
			DowPlayers = new Dictionary<ECharacter, com.zenmerix.Player>(Enum.GetValues(typeof(ECharacter)).Length);
			DowPlayersById = new Dictionary<int, com.zenmerix.Player>();
			GameMode = EGameMode.None;
			IsOnline = false;
			StoryTemplate = null;
			LaunchMethod= ELaunchMethod.Main;
			SelectedCharacter = ECharacter.None;
			NumberOfPlayers = 4;
			MinKarma = 0;
			RankCategory = 0;
		}

		/// <summary>
		/// Scans the DowPlayers values in a loop rather than using the DowPlayersById dictionary.
		/// Returns the first player with a matching w_w_w_id, or null if none matches.
		/// </summary>
		public com.zenmerix.Player GetPlayerByWWWID(int wwwId)
		{
			foreach (var player in DowPlayers.Values)
			{
				if (player.w_w_w_id == wwwId)
				{
					return player;
				}
			}
			return null;
		}
		public bool OptionIsActive(EGameOption option)
		{
			// A null Options list counts as no option active.
			if (Options == null)
			{
				return false;
			}

			return (Options.Contains(option));
		}

		public bool VariantIsActive(EGameVariantType variant)
		{
			if (Variant == null)
			{
				return false;
			}

			return (Variant.Contains(variant));
		}

		private void LoadOptions()
		{
			// Rebuilds Options from the stored boolean settings keyed by each option's name,
			// skipping None.
			Options.Clear();
			IEnumerable<EGameOption> gameOptions = Enum.GetValues(typeof(EGameOption)).Cast<EGameOption>();
			foreach (EGameOption option in gameOptions)
			{
				if (option == EGameOption.None) { continue; }
				
				bool optionActive = BelmeZa.MonoSingleton<Savegame>.Instance.GetSetting<bool>(option.ToString());
				if (optionActive)
				{
					Options.Add(option);
				}
			}
		}

		private void SaveOptions()
		{
			IEnumerable<EGameOption> gameOptions = Enum.GetValues(typeof(EGameOption)).Cast<EGameOption>();
			foreach (EGameOption option in gameOptions)
			{
				if (option == EGameOption.None) { continue; }
				// Writes every non-None option, so options absent from the list are stored as
				// false.
				BelmeZa.MonoSingleton<Savegame>.Instance.SetSetting<bool>(option.ToString(), Options.Contains(option));	
			}
		}

		public void ToggleVariant(EGameVariantType aGameVariant)
		{
			if (Variant.Contains(aGameVariant))
			{
				Variant.Remove(aGameVariant);
			}
			else
			{
				Variant.Add(aGameVariant);
				// Unless VariantCheat.NoLimitVariant is set, at most two variants stay active.
				// Adding a third removes the one at index 1, which keeps the first and the newest:
				// [A, B] plus C becomes [A, C].
				if (!VariantCheat.NoLimitVariant && Variant.Count > 2)
				{
					Variant.RemoveAt(1);
				}
			}

			// Raised both when a variant is added and when one is removed.
			if (OnVariantChanged != null)
			{
				OnVariantChanged();
			}
		}

		public void InitOptionKarma()
		{
			// Adds the option without checking for an existing entry, and starts the karma
			// threshold at 0.
			Options.Add(EGameOption.MinimumKarma);
			MinKarma = 0;
		}

		/// <summary>
		/// Manage game option by global options depending on the ptions choosen by the user
		/// </summary>
		/// <param name="option">option user has choosen</param>
		public void ToggleOptions(EGameOption option)
		{
			Debug.Log("GameSetup::ToggleOptions" + option.ToString());
			bool lAddOption = false;
			bool lRemoveOption = false;
			if (option == EGameOption.MinimumKarma) // if option is karma
			{
				// Each press raises the karma threshold by 20 until the next step would pass the
				// limit configured for the connected player's karma, then wraps to 0. With a limit
				// of 50 the cycle is 0, 20, 40, 0. The option is listed only while the threshold
				// is above 0.
				int karmaLimit = BelmeZa.MonoSingleton<ApplicationManager>.Instance.Configuration.GameOptionKarmaConfig.GetMinKarmaByPlayer(BelmeZa.MonoSingleton<DoWOnlineManager>.Instance.Persistence.ConnectedPlayer.karma);
				MinKarma = MinKarma + 20 > karmaLimit ? 0 : MinKarma + 20;
				lAddOption = MinKarma > 0 && !Options.Contains(option);
				lRemoveOption = MinKarma == 0 && Options.Contains(option);
			}

			else if (option == EGameOption.MinimumRank) // if option is rank
			{
				// Cycles the rank category 1, 2, 3, 4 and back to 0. It drops straight to 0 when
				// the player lacks enough ranked games. The option is listed only while the
				// category is above 0.
				RankCategory = BelmeZa.MonoSingleton<DoWOnlineManager>.Instance.PlayerHasEnoughRankedGame ? RankCategory + 1 : 0;
				RankCategory = RankCategory > 4 ? 0 : RankCategory;
				lAddOption = RankCategory > 0 && !Options.Contains(option);
				lRemoveOption = RankCategory == 0 && Options.Contains(option);
			}
			else
			{
				// Any other option is a plain on/off toggle.
				lAddOption = !Options.Contains(option);
				lRemoveOption = !lAddOption;
			}

			// The broadcast payload is the removed list followed by the added list, each holding
			// at most this option. Both lists are empty when a karma or rank step changes the
			// threshold without changing whether the option is listed.
			List<EGameOption> lAdd = new List<EGameOption>();
			List<EGameOption> lRemove = new List<EGameOption>();

			if (lAddOption)
			{
				Options.Add(option);
				lAdd.Add(option);
			}
			else if (lRemoveOption)
			{
				Options.Remove(option);
				lRemove.Add(option);
			}

			// broadcast
			BelmeZa.MonoSingleton<CDCore>.Instance.BroadcastReport(CDDispatchId.GAME_OPTION_CHANGE, new object[] { lRemove, lAdd });
		}

		public void ChangeAllOptions(List<EGameOption> options, bool aBroadcast)
		{
			// Options becomes the caller's list itself, not a copy. The broadcast carries the
			// whole old list and then the whole new list, in the same slots ToggleOptions uses for
			// removed and added options.
			List<EGameOption> lTempOptions = Options;
			Options = options;
			if (aBroadcast)
			{
				BelmeZa.MonoSingleton<CDCore>.Instance.BroadcastReport(CDDispatchId.GAME_OPTION_CHANGE, new object[] { lTempOptions, options });
			}
		}

		public void AddWagon(EUnlockableWagonType aWagon)
		{
			// Stored as 1 here and 0 in RemoveWagon, under the wagon type's name plus Unlocked,
			// with the Server save type.
			BelmeZa.MonoSingleton<Savegame>.Instance.SetGameData<int>(aWagon + "Unlocked", 1, SaveData.ESaveType.Server);
		}
		public void RemoveWagon(EUnlockableWagonType aWagon)
		{
			BelmeZa.MonoSingleton<Savegame>.Instance.SetGameData<int>(aWagon + "Unlocked", 0, SaveData.ESaveType.Server);
		}
		public void SetSkin(ECharacter aCharacter, int aSkin)
		{
			// Skins are kept in save data under the character's name plus Skin. The Skins
			// dictionary is not touched by these methods.
			BelmeZa.MonoSingleton<Savegame>.Instance.SetGameData<int>(aCharacter + "Skin", aSkin, SaveData.ESaveType.Server);
		}
		public int GetSkin(ECharacter aCharacter)
		{
			int lValue = BelmeZa.MonoSingleton<Savegame>.Instance.GetGameData<int>(aCharacter + "Skin");
			return (lValue);
		}


		#endregion
		#region Private Methods

		public void SetRandomUnlockedVariant()
		{
			Variant.Clear();
			
			List<EGameVariantType> unlockedVariants = new List<EGameVariantType>();

			// The order matters: each character's 1-based position in this list is cast to
			// EGameVariantType, so Doc gives variant 1 and Ghost gives variant 6.
			List<ECharacter> checkCharacterList = new List<ECharacter>()
			{
				ECharacter.Doc,
				ECharacter.Belle,
				ECharacter.Django,
				ECharacter.Tuco,
				ECharacter.Cheyenne,
				ECharacter.Ghost
			};

			int charCount = 0;
			foreach(var character in checkCharacterList)
			{
				charCount ++;
				// story mode finished ?
			    int storyFinished = BelmeZa.MonoSingleton<Savegame>.Instance.GetGameData<int>(character + " Story");
			    // A variant counts as unlocked once the saved story progress for its character
			    // reaches 5. The key is the character's name followed by a space and Story.
			    if(storyFinished >= 5)
			    {
					unlockedVariants.Add((EGameVariantType)charCount);
			    }
			}

			// The draw's bound is the unlocked count plus one, capped at 3; with four unlocked
			// variants the bound is 3. A draw of 0 returns early, leaving Variant cleared.
			int numberOfVariants = UnityRandom.Value.NextInt(Mathf.Min(unlockedVariants.Count + 1, 3));
			if(numberOfVariants == 0) { return;}
			if (unlockedVariants.Count > 1)
			{
				// Fisher–Yates shuffle, so the first numberOfVariants entries taken below form a
				// random subset.
				int n = unlockedVariants.Count;
				while (n > 1)
				{
					n--;
					int k = UnityRandom.Value.NextInt(n + 1);
					EGameVariantType value = unlockedVariants[k];
					unlockedVariants[k] = unlockedVariants[n];
					unlockedVariants[n] = value;
				}
			}
			// Variant is replaced by a new list, and OnVariantChanged is not raised.
			Variant = unlockedVariants.GetRange(0, numberOfVariants);
		}

		static public List<T> GetRandomValueListForType<T>(int maxCount, T[] ignoredList = null)
		{
			// First draws how many values to return, with maxCount + 1 as the bound. It then picks
			// that many distinct enum values, removing each pick from the candidates. maxCount
			// must not exceed the number of candidates left after ignoredList is passed to
			// RemoveRange, or the loop runs out of values.
			int lDrawCount = UnityRandom.Value.NextInt(maxCount + 1);
			List<T> lTypes = new List<T>(lDrawCount);
			if(lDrawCount != 0)
			{
				List<T> lListOfValue = System.Enum.GetValues(typeof(T)).OfType<T>().ToList();
				
				if(ignoredList != null)
				{
					lListOfValue.RemoveRange(ignoredList.ToList());
				}
				
				while(lTypes.Count != lDrawCount)
				{
					int lCount = UnityRandom.Value.NextInt(lListOfValue.Count);
					lTypes.Add(lListOfValue[lCount]);
					lListOfValue.Remove(lListOfValue[lCount]);
				}
			}
			
			return (lTypes);
		}
		
		public void ResetGameValue()
		{
			TrainWagonTemplates.Clear();
			Variant.Clear();
			Options.Clear();
			UnlockWagonInGame.Clear();
			// DowPlayers gets a new dictionary instead of being cleared, so code still holding the
			// old one keeps its entries. DowPlayersById is cleared in place.
			DowPlayers = new Dictionary<ECharacter, com.zenmerix.Player>(Enum.GetValues(typeof(ECharacter)).Length);
			DowPlayersById.Clear();
			GameMode = EGameMode.None;
			StoryTemplate = null;
			LaunchMethod = ELaunchMethod.Main;
			SelectedCharacter = ECharacter.None;
			MinKarma = 0;
			RankCategory = 0;
			IsServerBrowser = false;
			// A positive CheatNumberOfPlayers overrides the default of 4 players.
			if (CheatNumberOfPlayers > 0)
			{
				NumberOfPlayers = CheatNumberOfPlayers;
			}
			else
			{
				NumberOfPlayers = 4;
			}
		}
		#endregion
	}
}
