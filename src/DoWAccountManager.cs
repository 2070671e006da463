using System;
using System.Collections;
using BelmeZa;
using com.garrarel.coltexpress;
using RentaBex.Common.Plugin.Domain.Data;
using RentaBex.Common.Plugin.Network;
using UnityEngine;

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

	/// <summary>
	/// The account service (WWW sends every address to the server of GAME_SERVER_URL).
	/// </summary>
	public string ServiceUrl = "https://accounts.example/account/";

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

	/// <summary>
	/// The public token, which account creation needs, is asked for each time the network comes
	/// back (a server started again knows no earlier one).
	/// </summary>
	protected override void Init()
	{
		MonoSingleton<NetworkChecker>.Instance.OnPingValueChanged += OnPingValueChanged;
	}

	private void OnPingValueChanged(bool aConnected)
	{
		if (aConnected)
		{
			StartCoroutine(Request("token", null, aWww => m_PublicToken = (string)((Hashtable)JSON.JsonDecode(aWww.bytes))["token"], null));
		}
	}

	/// <summary>
	/// Logs in with the login and password that the login popup saved.
	/// </summary>
	public void Connect()
	{
		Connect(MonoSingleton<Savegame>.Instance.GetGameData<string>(SaveGameKey.ONLINE__LOGIN), MonoSingleton<Savegame>.Instance.GetGameData<string>(SaveGameKey.ONLINE__PASSWORD));
	}

	public void Connect(string aLogin, string aPassword)
	{
		WWWForm lForm = new WWWForm();
		lForm.AddField("login", aLogin);
		lForm.AddField("password", aPassword);
		StartCoroutine(Request("login", lForm, aWww =>
		{
			m_UserToken = (string)((Hashtable)JSON.JsonDecode(aWww.bytes))["token"];
			RaiseUserAuthenticated(true);
		}, aError => RaiseUserAuthenticated(false)));
	}

	public void Disconnect()
	{
		if (IsAuthenticate)
		{
			StartCoroutine(Request("logout", TokenForm(), null, null));
		}
		m_UserToken = null;
	}

	public void CreateAccount(string aUserName, string aPassword, string aMail)
	{
		WWWForm lForm = new WWWForm();
		lForm.AddField("public_token", m_PublicToken);
		lForm.AddField("login", aUserName);
		lForm.AddField("password", aPassword);
		lForm.AddField("mail", aMail);
		StartCoroutine(Request("create", lForm, aWww =>
		{
			if (OnAccountCreationDone != null)
			{
				OnAccountCreationDone();
			}
		}, aError =>
		{
			if (OnAccountCreationFailed != null)
			{
				OnAccountCreationFailed(aError);
			}
		}));
	}

	public void GetPlayerGameData()
	{
		StartCoroutine(Request("profile?token=" + m_UserToken, null, aWww =>
		{
			Hashtable lReply = (Hashtable)JSON.JsonDecode(aWww.bytes);
			RaiseProfileGameData(OnGetProfileGameData, true, new SaveData(lReply), (int)lReply["w_w_w_id"]);
		}, aError => RaiseProfileGameData(OnGetProfileGameData, false, new SaveData(), -1)));
	}

	/// <summary>
	/// Another player's profile game data, answered through OnGetPublicProfileGameData.
	/// </summary>
	public void GetPlayerGameData(int aWwwId)
	{
		StartCoroutine(Request("profile?token=" + m_UserToken + "&w_w_w_id=" + aWwwId, null,
			aWww => RaiseProfileGameData(OnGetPublicProfileGameData, true, new SaveData((Hashtable)JSON.JsonDecode(aWww.bytes)), aWwwId),
			aError => RaiseProfileGameData(OnGetPublicProfileGameData, false, new SaveData(), aWwwId)));
	}

	public void SendPlayerGameData(SaveData aData)
	{
		WWWForm lForm = TokenForm();
		lForm.AddField("data", aData.PostData());
		StartCoroutine(Request("profile/save", lForm, aWww => RaisePostProfileGameData(true), aError => RaisePostProfileGameData(false)));
	}

	public void RemovePlayerGameData(string aKeysJson)
	{
		WWWForm lForm = TokenForm();
		lForm.AddField("keys", aKeysJson);
		StartCoroutine(Request("profile/remove", lForm, null, null));
	}

	public void GetAllScoreToLeaderboard()
	{
		GetScoreToLeaderboard("leaderboard");
	}

	public void GetUserScoreToLeaderboard()
	{
		GetScoreToLeaderboard("leaderboard/user");
	}

	public void SendScoreToLeaderboard(int aGamesWon, int aBestLooters, int aGunslingers, int aGamesPlayed)
	{
		WWWForm lForm = TokenForm();
		lForm.AddField("games_won", aGamesWon.ToString());
		lForm.AddField("best_looters", aBestLooters.ToString());
		lForm.AddField("gunslingers", aGunslingers.ToString());
		lForm.AddField("games_played", aGamesPlayed.ToString());
		StartCoroutine(Request("leaderboard/save", lForm, null, null));
	}

	public void SendRandomScoreToLeaderboard()
	{
		SendScoreToLeaderboard(UnityEngine.Random.Range(0, 100), UnityEngine.Random.Range(0, 100), UnityEngine.Random.Range(0, 100), UnityEngine.Random.Range(0, 100));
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
		WWWForm lForm = TokenForm();
		lForm.AddField("achievement", aAchievement);
		StartCoroutine(Request("achievement", lForm, aWww =>
		{
			if (OnAchievementUnlocked != null)
			{
				OnAchievementUnlocked(aAchievement);
			}
		}, aError =>
		{
			if (OnAchievementUnlockFail != null)
			{
				OnAchievementUnlockFail(aAchievement, aError.error_description);
			}
		}));
	}

	private void GetScoreToLeaderboard(string aCall)
	{
		StartCoroutine(Request(aCall + "?token=" + m_UserToken, null, aWww =>
		{
			if (OnGetScoreOnLeaderboard != null)
			{
				OnGetScoreOnLeaderboard(true, JsonUtility.FromJson<OnlineLeaderboardData>(aWww.text));
			}
		}, aError =>
		{
			if (OnGetScoreOnLeaderboard != null)
			{
				OnGetScoreOnLeaderboard(false, null);
			}
		}));
	}

	private WWWForm TokenForm()
	{
		WWWForm lForm = new WWWForm();
		lForm.AddField("token", m_UserToken);
		return lForm;
	}

	/// <summary>
	/// Asks the service (a GET, or a POST of the form) and hands on the answer, or the error it
	/// sent back; with no answer at all the error has status 500, shown as a connection problem.
	/// </summary>
	private IEnumerator Request(string aCall, WWWForm aForm, Action<WWW> aOnDone, Action<DataError> aOnError)
	{
		WWW lWww = aForm == null ? new WWW(ServiceUrl + aCall) : new WWW(ServiceUrl + aCall, aForm);
		yield return lWww;
		if (string.IsNullOrEmpty(lWww.error))
		{
			if (aOnDone != null)
			{
				aOnDone(lWww);
			}
		}
		else
		{
			Debug.Log("DoWAccountManager: " + aCall.Split('?')[0] + " " + lWww.error);
			if (aOnError != null)
			{
				aOnError(lWww.bytes.Length > 0 ? JsonUtility.FromJson<DataError>(lWww.text) : new DataError { status = 500, error_description = lWww.error });
			}
		}
	}

	private void RaiseUserAuthenticated(bool aSuccess)
	{
		if (OnUserAuthenticated != null)
		{
			OnUserAuthenticated(aSuccess);
		}
	}

	private void RaiseProfileGameData(Action<bool, SaveData, int> aEvent, bool aSuccess, SaveData aData, int aWwwId)
	{
		if (aEvent != null)
		{
			aEvent(aSuccess, aData, aWwwId);
		}
	}

	private void RaisePostProfileGameData(bool aSuccess)
	{
		if (OnPostProfileGameData != null)
		{
			OnPostProfileGameData(aSuccess);
		}
	}
}
