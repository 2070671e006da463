using System;
using BelmeZa;
using com.garrarel.coltexpress;
using RentaBex.Common.Plugin.Domain.Data;
using RentaBex.Common.Plugin.Network;

/// <summary>
/// Client of the account web service: account creation and login, the profile game data saved
/// online, the leaderboards and the achievements. Every answer comes back through the events.
/// </summary>
public class DoWAccountManager : MonoSingleton<DoWAccountManager>
{
	public event Action<bool> OnUserAuthenticated;
	public event Action OnAccountCreationDone;
	public event Action<DataError> OnAccountCreationFailed;
	public event Action<string> OnErrorEvent;
	public event Action<bool, SaveData, int> OnGetProfileGameData;
	public event Action<bool, SaveData, int> OnGetPublicProfileGameData;
	public event Action<bool> OnPostProfileGameData;
	public event Action<bool, OnlineLeaderboardData> OnGetScoreOnLeaderboard;
	public event Action<string> OnAchievementUnlocked;
	public event Action<string, string> OnAchievementUnlockFail;

	private string m_PublicToken;
	private string m_UserToken;

	public bool IsAuthenticate
	{
		get { return !string.IsNullOrEmpty(m_UserToken); }
	}

	public bool PublicTokenValid()
	{
		return !string.IsNullOrEmpty(m_PublicToken);
	}

	public void Connect()
	{
		throw new NotImplementedException();
	}

	public void Disconnect()
	{
		m_UserToken = null;
	}

	public void CreateAccount(string aUserName, string aPassword, string aMail)
	{
		throw new NotImplementedException();
	}

	public void GetPlayerGameData()
	{
		throw new NotImplementedException();
	}

	public void GetPlayerGameData(int aWwwId)
	{
		throw new NotImplementedException();
	}

	public void SendPlayerGameData(SaveData aData)
	{
		throw new NotImplementedException();
	}

	public void RemovePlayerGameData(string aKeysJson)
	{
		throw new NotImplementedException();
	}

	public void GetAllScoreToLeaderboard()
	{
		throw new NotImplementedException();
	}

	public void GetUserScoreToLeaderboard()
	{
		throw new NotImplementedException();
	}

	public void SendScoreToLeaderboard(int aGamesWon, int aBestLooters, int aGunslingers, int aGamesPlayed)
	{
		throw new NotImplementedException();
	}

	public void SendRandomScoreToLeaderboard()
	{
		throw new NotImplementedException();
	}

	/// <summary>
	/// Without a signed-in account the unlock fails at once; the achievement stays local until a
	/// later send.
	/// </summary>
	public void UnlockAchievement(string aAchievement)
	{
		if (!IsAuthenticate)
		{
			if (OnAchievementUnlockFail != null)
			{
				OnAchievementUnlockFail(aAchievement, "not signed in");
			}
			return;
		}
		throw new NotImplementedException();
	}
}
