using UnityEngine;
using com.garrarel.coltexpress;
using MatchMaking;
using BelmeZa;
using UnityEngine.EventSystems;
using System.Collections.Generic;
using System;
using System.Linq;

public class OnlineCheats
{
	private const string MATCH_MAKING_FILTER_KEY = "MatchMakingFilter";
	private const string NUMBER_OF_PLAYERS_KEY = "NumberOfPlayers";
	private const string NUMBER_OF_ROUND_KEY = "NumberOfRound";
	private const string ACTIVATE_RATED_GAME_KEY = "ActivateRatedGame";
	private const string DEACTIVATE_TIMEOUT_KEY = "DeactivateTimeout";
	private const string UNIT_TEST_KEY = "UnitTest";

	private const string ALLOWED_STEP_TYPE_KEY = "AllowedStep";
	private const string ALLOWED_STEP_TYPES_BY_NAMES_KEY = "AllowedStepByNames";

	private const string FORCE_SEED_KEY = "Seed";

	public static bool m_DeactivateTimeOut = false;
	public static bool m_ForceSeed = false;
	public static bool m_forceRated = false;

	[Cheat("Online", "Match Making Filter", false)]
	private static void MatchMakingFilter(string filter)
	{
		MatchMakingManager.MatchMakingFilter(filter);
	}

	[Cheat("Online", "Number of players", false)]
	private static void MatchMakingSlots(int numSlots)
	{
		Game.Instance.Setup.CheatNumberOfPlayers = numSlots;

	}

	[Cheat("Online", "Number of Round", false)]
	private static void NumberOfRound(int numRound)
	{
		GameData.SetRoundCount(numRound);
	}

	[Cheat("Online", "Activate rated game", false)]
	private static void ActivateRatedGame(bool rated)
	{
		m_forceRated = rated;
	}

	[Cheat("Online", "Deactivate TimeOut", false)]
	private static void DeactivateTimeOut(bool deactivate)
	{
		m_DeactivateTimeOut = deactivate;
	}

	[Cheat("Online", "Set seed", false)]
	private static void SetSeedCheat(int seed)
	{

		if (seed == -1)
		{
			m_ForceSeed = false;
		}
		else
		{
			m_ForceSeed = true;
		}
		RandomUtils.Seed = seed;
	}

	[Cheat("Online", "Set seed", true)]
	private static bool SetSeedValidation()
	{
		return !Game.Instance.Setup.IsOnline;
	}

	[Cheat("Online", "Allowed Step Types", false)]
	private static void AllowedStepsCheat(string aAllowedSteps)
	{
		String[] allowedSteps = aAllowedSteps.Split(',');

		List<ERoundStepType> roundSteps = new List<ERoundStepType>();
		foreach (string step in allowedSteps)
		{
			roundSteps.Add((ERoundStepType)Int32.Parse(step));
		}

		Game.Instance.Setup.StepTypeAllowed = roundSteps;
	}

	[Cheat("Online", "Allowed Step Types By Names", false)]
	private static void AllowedStepsByNameCheat(string aAllowedSteps)
	{
		String[] allowedSteps = aAllowedSteps.Split(',');

		List<ERoundStepType> roundSteps = new List<ERoundStepType>();
		foreach (string step in allowedSteps)
		{
			string stepTrimmed = step.Trim();
			List<ERoundStepType> allRoundTypes = Enum.GetValues(typeof(ERoundStepType)).OfType<ERoundStepType>().ToList();
			string[] type_names = Enum.GetNames(typeof(ERoundStepType));
			for (int i = 0; i < type_names.Length; i++)
			{
				if (type_names[i] == stepTrimmed)
				{
					roundSteps.Add(allRoundTypes[i]);
					break;
				}
			}
		}

		Game.Instance.Setup.StepTypeAllowed = roundSteps;
	}

	[Cheat("Online", "Allowed Step Types", true)]
	private static bool AllowedStepsValidation()
	{
		return !Game.Instance.GameIsRunning;
	}



	public static void SetCheatOnlineFromFile()
	{
		#if DEVELOPMENT_MODE
		RData cheats = RDatabaseManager.Instance.GetTable("Cheats");

		if (cheats != null)
		{
			string strMatchMakingFilter = cheats.GetField(0, MATCH_MAKING_FILTER_KEY);

			if (!string.IsNullOrEmpty(strMatchMakingFilter))
			{
				MatchMakingManager.MatchMakingFilter(strMatchMakingFilter);
			}

			string strNumberOfPlayers = cheats.GetField(0, NUMBER_OF_PLAYERS_KEY);

			if (!string.IsNullOrEmpty(strNumberOfPlayers))
			{
				int slots = cheats.GetInt(0, NUMBER_OF_PLAYERS_KEY);
				Game.Instance.Setup.CheatNumberOfPlayers = slots;
			}

			string strNumberOfRound = cheats.GetField(0, NUMBER_OF_ROUND_KEY);

			if (!string.IsNullOrEmpty(strNumberOfRound))
			{
				int rounds = cheats.GetInt(0, NUMBER_OF_ROUND_KEY);
				GameData.SetRoundCount(rounds);
			}

			string strActivateRated = cheats.GetField(0, ACTIVATE_RATED_GAME_KEY);

			if (!string.IsNullOrEmpty(strActivateRated))
			{
				bool rated = cheats.GetBool(0, ACTIVATE_RATED_GAME_KEY);
				m_forceRated = rated;
			}

			string strDeactivateTimeOut = cheats.GetField(0, DEACTIVATE_TIMEOUT_KEY);

			if (!string.IsNullOrEmpty(strDeactivateTimeOut))
			{
				bool deactivate = cheats.GetBool(0, DEACTIVATE_TIMEOUT_KEY);
				m_DeactivateTimeOut = deactivate;
			}

			string strUnitTest = cheats.GetField(0, UNIT_TEST_KEY);
			if (!string.IsNullOrEmpty(strUnitTest))
			{
				bool unitTest = cheats.GetBool(0, UNIT_TEST_KEY);
				Game.m_isUnitTest = unitTest;
			}

			// Allowed Steps
			string strAllowedSteps = cheats.GetField(0, ALLOWED_STEP_TYPE_KEY);
			if (!string.IsNullOrEmpty(strAllowedSteps))
			{
				// Decode RData format from string      
				string[] aAllowedSteps = cheats.GetArray(0, ALLOWED_STEP_TYPE_KEY);

				List<ERoundStepType> roundSteps = new List<ERoundStepType>();
				foreach (string step in aAllowedSteps)
				{
					roundSteps.Add((ERoundStepType)Int32.Parse(step));
				}

				Game.Instance.Setup.StepTypeAllowed = roundSteps;
			}

			// Allowed Steps By names
			strAllowedSteps = cheats.GetField(0, ALLOWED_STEP_TYPES_BY_NAMES_KEY);
			if (!string.IsNullOrEmpty(strAllowedSteps))
			{
				// Decode RData format from string      
				string[] aAllowedSteps = cheats.GetArray(0, ALLOWED_STEP_TYPES_BY_NAMES_KEY);

				List<ERoundStepType> roundSteps = new List<ERoundStepType>();
				foreach (string step in aAllowedSteps)
				{
					if (step != null)
					{
						string stepTrimmed = step.Trim();
						List<ERoundStepType> allRoundTypes = Enum.GetValues(typeof(ERoundStepType)).OfType<ERoundStepType>().ToList();
						string[] type_names = Enum.GetNames(typeof(ERoundStepType));
						for (int i = 0; i < type_names.Length; i++)
						{
							if (type_names[i] == stepTrimmed)
							{
								roundSteps.Add(allRoundTypes[i]);
								break;
							}
						}
					}
				}

				Game.Instance.Setup.StepTypeAllowed = roundSteps;
			}

			// Seed
			string strForceSeed = cheats.GetField(0, FORCE_SEED_KEY);
			if (!string.IsNullOrEmpty(strForceSeed))
			{
				m_ForceSeed = true;
				int seed = cheats.GetInt(0, FORCE_SEED_KEY);
				RandomUtils.Seed = seed;
			}
		}
		#endif
	}
}
