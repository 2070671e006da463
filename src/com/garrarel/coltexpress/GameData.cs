/*
 * Holds the running state of one match: the players, turn order, round list and the indices of the
 * current player and round, plus the game mode and story chapter. The current-player, round-start
 * and round index setters keep their values in range: the current player wraps around the player
 * list, the round index is clamped, and setting RoundStartingPlayerIndex also moves the current
 * player to it. ReadBinary and WriteBinary persist the counters, mode and round template names in
 * one fixed order. The player, round and chapter objects are not written by this class.
 */
using System.Collections.Generic;
using System.Linq;
using OptimizedSerialization;
using System.IO;
using System;

namespace com.garrarel.coltexpress
{
	
	public class GameData : IOptzSerializable
	{
		public List <PlayerEntity> Players = new List <PlayerEntity>();
		public List <int> PlayersPlayingOrder = new List<int>(); // Contain PlayersData Index wit their playing order
		public List<PlayerEntity> PlayersOnStanby = new List<PlayerEntity>();
		public List<templates.Character.TCharacter> CharactersInvolved;


		private int StoryModeAttributes; // Not Saved
		/// <summary>
		/// Taken from the static RoundCount when the instance is created, so SetRoundCount only
		/// affects GameData objects built afterwards.
		/// </summary>
		private int m_NumberOfRounds = RoundCount;
		private int m_NumberOfPlayers;
		private int m_StartingPlayerIndex;
		private int m_RoundStartingPlayerIndex;
		private int m_CurrentPlayerIndex;
		private int m_CurrentRoundIndex;
		private EGameMode m_gameMode;
		private int m_currentStepIndex;
		private List<Round> m_Rounds;
		private List<string> m_roundTemplates;
		private templates.Story.TChapter m_CurrentChapter;

		static private int RoundCount = 5;
		static public void SetRoundCount(int numberOfRounds)
		{
			RoundCount = numberOfRounds;
		}

		#region Running state
		public bool IsRunning { get; private set; }

		public int NumberOfRounds
		{
			get { return m_NumberOfRounds; }
			set { m_NumberOfRounds = value; }
		}
		#endregion

		#region public fonctions
		public void StartGame()
		{
			IsRunning = true;
		}

		public void StopGame()
		{
			IsRunning = false;
		}
		#endregion
		#region Players Management
		public int NumberOfPlayers
		{
			get { return m_NumberOfPlayers; }
			set { m_NumberOfPlayers = value; }
		}
		public int StartingPlayerIndex
		{
			get { return (m_StartingPlayerIndex); }
			set { m_StartingPlayerIndex = value; }
		}
		public int RoundStartingPlayerIndex
		{
			get { return (m_RoundStartingPlayerIndex); }
			set
			{
				// Out-of-range values fall back to 0 rather than wrapping, and the upper bound is
				// the setup's NumberOfPlayers, not Players.Count. With 4 players, both 4 and -1
				// give 0.
				if (value < 0)
				{
					m_RoundStartingPlayerIndex = 0;
				}
				else if (value >= BelmeZa.MonoSingleton<Game>.Instance.Setup.NumberOfPlayers)
				{
					m_RoundStartingPlayerIndex = 0;
				}
				else
				{
					m_RoundStartingPlayerIndex = value;
				}
				// Makes the round's starting player current. It goes through the
				// CurrentPlayerIndex setter, so the value is checked again against Players.Count.
				CurrentPlayerIndex = m_RoundStartingPlayerIndex;
			}
		}
		public int CurrentPlayerIndex
		{
			get { return (m_CurrentPlayerIndex); }
			set
			{
				// Wraps both ways so turn code can step by +1 or -1. With 4 players, -1 becomes 3
				// and 4 becomes 0.
				if (value < 0)
				{
					m_CurrentPlayerIndex = (Players.Count - 1);
				}
				else if (value >= Players.Count)
				{
					m_CurrentPlayerIndex = 0;
				}
				else
				{
					m_CurrentPlayerIndex = value;
				}
			}
		}
		
		public EGameMode GameMode
		{
			get { return m_gameMode; }
			set { m_gameMode = value; }
		}

		public PlayerEntity StartingPlayer
		{
			// Null while the player list does not yet reach StartingPlayerIndex.
			get	{ return (Players.Count > StartingPlayerIndex) ? Players[StartingPlayerIndex] : null; }
		}
		public int PlayerCount { get { return Players.Count; } }

		#endregion

		#region Rounds Management
		public int CurrentRoundIndex
		{
			get { return m_CurrentRoundIndex; }
			set
			{
				// Clamps to 0..Rounds.Count. Count itself is allowed as a one-past-the-end value,
				// for which CurrentRound returns null. With 5 rounds, setting 7 stores 5.
				if (value < 0)
				{
					m_CurrentRoundIndex = (0);
				}
				else if (value > Rounds.Count)
				{
					m_CurrentRoundIndex = (Rounds.Count);
				}
				else
				{
					m_CurrentRoundIndex = value;
				}
			}
		}
		public Round CurrentRound
		{
			get
			{
				// Returns null instead of throwing when the index is past the last round or
				// negative.
				if (m_CurrentRoundIndex >= m_Rounds.Count)
				{
					return null;
				}
				if (m_CurrentRoundIndex < 0)
				{
					return null;
				}
				return ((m_Rounds.Count > 0 && m_Rounds.Count > CurrentRoundIndex) ? m_Rounds[m_CurrentRoundIndex] : null); 
			}
		}

		public List <Round> Rounds
		{
			get { return m_Rounds	; }
			set { m_Rounds = value; }
		}
		
		public List<string> RoundTemplates
		{
			get { return m_roundTemplates; }
			set { m_roundTemplates = value; }
		}
		#endregion
		#region Story Mode Management
		public templates.Story.TChapter CurrentChapter
		{
			get { return m_CurrentChapter; }
			set { m_CurrentChapter = value; }
		}

		#endregion

		public void Reset()
		{
			// Clears the counters, mode, characters and running flag. Players, Rounds,
			// RoundTemplates and the round count keep their values.
			m_NumberOfPlayers = 0;
			StoryModeAttributes = 0;
			m_StartingPlayerIndex = 0;
			m_RoundStartingPlayerIndex = 0;
			m_CurrentPlayerIndex = 0;
			m_CurrentRoundIndex = 0;
			m_gameMode = EGameMode.None;
			CharactersInvolved = null;
			IsRunning = false;
		}

		#region IOptzSerializable implementation

		/// <param name="aInput">The data will be read from the stream</param>
		/// <param name="aVersion">The version of data to read.</param>
		public IOptzSerializable ReadBinary(BinaryReader aInput, int aVersion)
		{
			// Values go straight into the backing fields, so the setters' clamping is skipped.
			// They must stay in exactly the order WriteBinary uses.
			OptzSerializer<int>.Read(aInput, out m_NumberOfRounds);
			OptzSerializer<int>.Read(aInput, out m_NumberOfPlayers);
			OptzSerializer<int>.Read(aInput, out m_StartingPlayerIndex);
			OptzSerializer<int>.Read(aInput, out m_RoundStartingPlayerIndex);
			OptzSerializer<int>.Read(aInput, out m_CurrentPlayerIndex);
			OptzSerializer<int>.Read(aInput, out m_CurrentRoundIndex); 
			OptzSerializer<int>.Read(aInput, out m_currentStepIndex);
			SerializationUtil.ReadEnum(aInput, out m_gameMode);
			OptzSerializer<List<string>, string>.Read(aInput, ref m_roundTemplates);
			return this;
		}
	
		/// <param name="aOutput">The data will be written into the stream</param>
		public void WriteBinary(BinaryWriter aOutput)
		{
			// The order must match ReadBinary field for field. Adding a field to one method
			// without the other shifts every later value in the stream.
			OptzSerializer<int>.Write(aOutput, NumberOfRounds);
			OptzSerializer<int>.Write(aOutput, m_NumberOfPlayers);
			OptzSerializer<int>.Write(aOutput, m_StartingPlayerIndex);
			OptzSerializer<int>.Write(aOutput, m_RoundStartingPlayerIndex);
			OptzSerializer<int>.Write(aOutput, m_CurrentPlayerIndex);
			OptzSerializer<int>.Write(aOutput, m_CurrentRoundIndex);
			OptzSerializer<int>.Write(aOutput, m_currentStepIndex);
			SerializationUtil.WriteEnum(aOutput, m_gameMode);
			OptzSerializer<List<string>, string>.Write(aOutput, m_roundTemplates);
		}
		
		public int CurVersion { get { return 1; } }

		#endregion
	}
}
