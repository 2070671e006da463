/*
 * Captures and restores game state as a GameSnapshot, and saves or loads replays as binary files
 * under the app's persistent data folder. Most copying goes through CopyFrom, which serializes an
 * IOptzSerializable into a MemoryStream and reads the bytes back into a second object.
 * TakeGameSnapshot copies wagons, players, played cards, game data and replay data, plus character
 * positions and the random seed, and keeps the result as LastSnapshot. RestoreFromGameSnapshot
 * writes them back and rebuilds loot objects and desperado placement in the scene.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using BelmeZa;
using FrimaTools;
using OptimizedSerialization;
using UnityEngine;

namespace com.garrarel.coltexpress
{
	public class ReplaySnapshot
	{
		private const string REPLAY_FOLDER = "/ColtExpressReplay/";
		#region Properties

		public GameSnapshot LastSnapshot { get; private set; }

		public GameLogic GameLogic
		{
			get { return MonoSingleton<Game>.Instance.Logic; }
		}

		public GameData Data { get; set; }

		public static string ReplayFolder
		{
			get { return Application.persistentDataPath + REPLAY_FOLDER; }
		}

		#endregion

		/// <summary>
		/// Returns only the file names, the part after the last '/', or an empty list when the
		/// folder does not exist.
		/// </summary>
		public static List<string> GetSavedReplayList()
		{
			var list = new List<string>();
			string folderName = Application.persistentDataPath + REPLAY_FOLDER;
			if (!Directory.Exists(folderName))
			{
				return list;
			}
			string[] dirFiles = Directory.GetFiles(folderName);
			foreach (string dirFile in dirFiles)
			{
				list.Add(dirFile.Split('/').Last());
			}
			return list;
		}

		/// <summary>
		/// Errors while copying or writing are logged and swallowed, so a failed save raises
		/// nothing to the caller.
		/// </summary>
		public void SaveReplay(GameSnapshot beginOfGameSnapshot)
		{
			Debug.Log("ReplaySnapshot.SaveReplay()");

			try
			{
				// The replayer's data is serialized into a new ReplayData rather than attached
				// directly.
				var replayData = new ReplayData();
				CopyFrom(GameLogic.GameReplayer.Data, replayData);
				beginOfGameSnapshot.ReplayData = replayData;

				string folder = ReplayFolder;
				if (!Directory.Exists(folder))
				{
					Directory.CreateDirectory(folder);
				}
				System.DateTime date = System.DateTime.Now;
							// The name is built from the local time down to the second, plus the
							// connected player's id (0 offline). Two saves in the same second by
							// the same player target the same file, and File.Create overwrites it.
							var connectedPlayer = MonoSingleton<DoWOnlineManager>.Instance.Persistence.ConnectedPlayer;
							// Date and time fields are not zero-padded, so minute 7 appears as
							// "7".
							string fileName = folder + "Replay_" + date.Day + "-" + date.Month + "-" + date.Year + "_" + date.Hour + "h" + date.Minute + "." + date.Second + "." + (connectedPlayer != null ? connectedPlayer.w_w_w_id : 0);

				using (FileStream fs = File.Create(fileName))
				{
					using (var writer = new BinaryWriter(fs))
					{
						beginOfGameSnapshot.WriteBinary(writer);
					}
				}
			}
			catch (Exception e)
			{
				Debug.LogError("Unable to save replay : " + e.Message);
			}
		}

		/// <summary>
		/// The name is relative to ReplayFolder, as returned by GetSavedReplayList; unlike
		/// SaveReplay, a missing or unreadable file throws to the caller.
		/// </summary>
		public GameSnapshot Load(string name)
		{
			string fileName = ReplayFolder + name;
			var gameSnapshot = new GameSnapshot();

			using (FileStream fs = File.OpenRead(fileName))
			{
				using (var reader = new BinaryReader(fs))
				{
					gameSnapshot.ReadBinary(reader, 1);
				}
			}

			return gameSnapshot;
		}

		public GameSnapshot TakeGameSnapshot()
		{
			var gameSnapshot = new GameSnapshot();

			// One stream backs both writer and reader; the static CopyFrom rewinds it after each
			// copy so every object reuses it from position 0.
			using (var memoryStream = new MemoryStream())
			{
				using (var writer = new BinaryWriter(memoryStream))
				{
					using (var reader = new BinaryReader(memoryStream))
					{
						var trainData = new List<WagonData>();
						for (int i = 0; i < GameLogic.Train.Wagons.Count; i++)
						{
							var wagon = new WagonData();
							CopyFrom(GameLogic.Train.Wagons[i].Data, wagon, writer, reader);
							trainData.Add(wagon);
						}
						gameSnapshot.Train = trainData;

						var playersData = new List<PlayerData>();
						for (int i = 0; i < GameLogic.PlayerCount; i++)
						{
							var player = new PlayerData();
							CopyFrom(GameLogic.GetPlayerAtIndex(i).Data, player, writer, reader);
							playersData.Add(player);
						}
						gameSnapshot.PlayersData = playersData;

						var playedCard = new CommonDeck();
						CopyFrom(GameLogic.CardPlayed, playedCard, writer, reader);
						gameSnapshot.PlayedCards = playedCard;

						var gameData = new GameData();
						CopyFrom(Data, gameData, writer, reader);
						gameSnapshot.GameData = gameData;

						gameSnapshot.ReplayData = new ReplayData();
						CopyFrom(GameLogic.GameReplayer.Data, gameSnapshot.ReplayData, writer, reader);
					}
				}
			}

			var charactersPos = new Dictionary<ECharacter, CharacterPosition>();
			foreach (BaseController character in GameLogic.Characters)
			{
				// Positions are copied through the CharacterPosition constructor; a null position
				// stays null.
				charactersPos[character.Character] = character.Position == null ? character.Position : new CharacterPosition(character.Position);
			}
			gameSnapshot.CharactersPosition = charactersPos;

			// Storing the seed lets a restore put the random generator back where it was.
			gameSnapshot.GameSeed = RandomUtils.Seed;

			LastSnapshot = gameSnapshot;

			return gameSnapshot;
		}

		public void RestoreLastSnapshot()
		{
			if (LastSnapshot == null)
			{
				return;
			}

			RestoreFromGameSnapshot(LastSnapshot);
		}

		/// <summary>
		/// Order matters: every loot object is first pulled into the pool tLoots and each desperado
		/// is taken off its wagon. Players are then restored and claim their loot from the pool,
		/// wagons take theirs next, and whatever is left in the pool is destroyed.
		/// </summary>
		public void RestoreFromGameSnapshot(GameSnapshot snapshot)
		{
			var tLoots = new List<Loot>();
			foreach (Wagon wagon in GameLogic.Train.Wagons)
			{
				tLoots.AddRange(wagon.RemoveAllLoots());
			}
			foreach (DesperadoController desperado in GameLogic.Desperados.Values)
			{
				Loot[] loots = desperado.GetAllLoots();
				foreach (Loot loot in loots)
				{
					desperado.Player.RemoveLoot(loot.LootData);
				}
				tLoots.AddRange(loots);
				GameLogic.Train.Wagons[desperado.Position.WagonIndex].RemoveDesperadoFromWagon(desperado.gameObject, desperado.Position.Floor, desperado.Position.Depth, true, true);

				// snapshot.CharactersPosition must hold every desperado's character, or the
				// indexer throws.
				desperado.Position = snapshot.CharactersPosition[desperado.Character];
			}

			using (var memoryStream = new MemoryStream())
			{
				using (var writer = new BinaryWriter(memoryStream))
				{
					using (var reader = new BinaryReader(memoryStream))
					{
						// Players and wagons are matched to snapshot entries by index, so counts
						// and order must equal those at capture time.
						for (int i = 0; i < GameLogic.PlayerCount; i++)
						{
							PlayerEntity player = GameLogic.GetPlayerAtIndex(i);

							DesperadoController character = GameLogic.Desperados[player.Data.Character];

							GameLogic.Train.Wagons[snapshot.CharactersPosition[character.Character].WagonIndex].AddDesperadoToWagon(character.gameObject,
							                                                                                                         snapshot.CharactersPosition[character.Character].Floor, snapshot.CharactersPosition[character.Character].Depth,
							                                                                                                         0, true, null);

							CopyFrom(snapshot.PlayersData[i], player.Data, writer, reader);
							
							foreach (LootData lootData in player.Data.Loots)
							{
								// The objects carry the player's copied LootData, which the
								// desperado's GetLootObject matches with ==, as does the pool.
								Loot loot = tLoots.Find(x => x.LootData == lootData);
								// Loot with no matching object in the pool gets a new object; a
								// match is removed from the pool so no other owner can take it.
								if (loot == null)
								{
									loot = Loot.CreateNewLootObject(lootData);
								}
								else
								{
									tLoots.Remove(loot);
								}
								loot.transform.SetParent(character.LootContainer);
								loot.transform.localPosition = Vector3.zero;
								// Carried loot is parked inactive at the origin of the character's
								// LootContainer.
								loot.gameObject.SetActive(false);
							}
						}

						for (int i = 0; i < GameLogic.Train.Wagons.Count; i++)
						{
							CopyFrom(snapshot.Train[i], GameLogic.Train.Wagons[i].Data, writer, reader);

							// The copied loot list is emptied before loot objects are attached
							// with AddLoot below.
							GameLogic.Train.Wagons[i].Data.Loots.Clear();
							for (int j = 0; j < snapshot.Train[i].Loots.Count; j++)
							{
								Loot loot = tLoots.Find(x => x.LootData == snapshot.Train[i].Loots[j]);
								if (loot == null)
								{
									loot = Loot.CreateNewLootObject(snapshot.Train[i].Loots[j]);
								}
								else
								{
									tLoots.Remove(loot);
								}
								// Wagon loot is made active, unlike carried loot, which stays
								// hidden.
								loot.gameObject.SetActive(true);
								GameLogic.Train.Wagons[i].AddLoot(loot, Vector3.zero, true);
							}
						}

						CopyFrom(snapshot.PlayedCards, GameLogic.CardPlayed, writer, reader);

						CopyFrom(snapshot.GameData, Data, writer, reader);

						CopyFrom(snapshot.ReplayData, GameLogic.GameReplayer.Data, writer, reader);

						RandomUtils.Seed = snapshot.GameSeed;
					}
				}
			}

			// Loot objects that no player or wagon claimed are destroyed.
			for (int i = tLoots.Count - 1; i >= 0; i--)
			{
				UnityEngine.Object.Destroy(tLoots[i].gameObject);
			}

			GameLogic.HUDManager.Refresh();
		}

		/// <summary>
		/// Writes from, flushes so all bytes reach the stream, rewinds, reads into to, and rewinds
		/// again for the next copy; the caller owns the shared stream.
		/// </summary>
		private static void CopyFrom(IOptzSerializable from, IOptzSerializable to, BinaryWriter writer, BinaryReader reader)
		{
			from.WriteBinary(writer);
			writer.Flush();
			writer.BaseStream.Position = 0;
			to.ReadBinary(reader, 1);
			reader.BaseStream.Position = 0;
		}

		/// <summary>
		/// Same round trip with its own stream, for single copies such as the one in SaveReplay.
		/// </summary>
		private void CopyFrom(IOptzSerializable from, IOptzSerializable to)
		{
			using (var memoryStream = new MemoryStream())
			{
				using (var writer = new BinaryWriter(memoryStream))
				{
					using (var reader = new BinaryReader(memoryStream))
					{
						from.WriteBinary(writer);
						writer.Flush();
						writer.BaseStream.Position = 0;
						to.ReadBinary(reader, 1);
						reader.BaseStream.Position = 0;
					}
				}
			}
		}
	}
}
