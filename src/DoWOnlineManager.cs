using System;
using System.Collections;
using BelmeZa;
using com.garrarel.coltexpress;
using com.zenmerix.@async;
using RentaBex.Common.Plugin.Manager.Event;
using RentaBex.PlayReal.Plugin.Manager.Persistence;
using RentaBex.PlayReal.Plugin.Network;
using UnityEngine;

/// <summary>
/// Owner of the online side: the server connection, what is kept of the session, the login
/// logic and, once logged in, the lobby. It also runs the queued online notifications each
/// frame, so their listeners run on the main loop.
/// </summary>
public class DoWOnlineManager : MonoSingleton<DoWOnlineManager>
{
	public event Action DisconnectedFromServerEvent;

	public string ServerHost = "127.0.0.1";
	public int ServerPort = 4000;
	public int RankedGamesRequired = 10;

	public ServerConnection ServerConnection { get; private set; }
	public Persistence Persistence { get; private set; }
	public MainMenuLogic Menu { get; private set; }
	public Lobby Lobby { get; private set; }

	public bool IsConnectedToServer
	{
		get { return ServerConnection != null && ServerConnection.ConnectionState >= ConnectionState.Connected; }
	}

	public bool PlayerIsConnected
	{
		get { return Menu != null && Menu.IsAuthenticated && Persistence.ConnectedPlayer != null; }
	}

	public bool PlayerHasEnoughRankedGame
	{
		get { return Persistence.ConnectedPlayer != null && Persistence.ConnectedPlayer.nb_games >= RankedGamesRequired; }
	}

	protected override void Init()
	{
		DontDestroyOnLoad(gameObject);
		ServerHost = Environment.GetEnvironmentVariable("GAME_SERVER_HOST") ?? ServerHost;
		int lPort;
		if (int.TryParse(Environment.GetEnvironmentVariable("GAME_SERVER_PORT"), out lPort))
		{
			ServerPort = lPort;
		}
		Persistence = new Persistence();
		ServerConnection = new ServerConnection(ServerHost, ServerPort);
		Menu = new MainMenuLogic(ServerConnection, Persistence);
		Lobby = new Lobby(ServerConnection, Persistence);
		Menu.Init();
		Menu.AuthenticatedEvent += Menu_AuthenticatedEvent;
		Menu.DisconnectedFromServerEvent += Menu_DisconnectedFromServerEvent;
		MonoSingleton<CDCore>.Instance.SetCommandHandler(CDDispatchId.GET_AVATAR, OnGetAvatarCommand);
		MonoSingleton<CDCore>.Instance.SetCommandHandler(CDDispatchId.GET_SAVEDATA, OnGetSaveDataCommand);
	}

	private void Update()
	{
		EventManager.Instance.ProcessEvents();
	}

	/// <summary>
	/// Answers with a GET_AVATAR report: whether an avatar came, the player's id and the texture.
	/// </summary>
	public void FetchPlayerAvatar(com.zenmerix.Player aPlayer)
	{
		if (aPlayer.avatar == null || string.IsNullOrEmpty(aPlayer.avatar.image))
		{
			MonoSingleton<CDCore>.Instance.BroadcastReport(CDDispatchId.GET_AVATAR, false, aPlayer.w_w_w_id, null);
			return;
		}
		StartCoroutine(LoadAvatar(aPlayer));
	}

	/// <summary>
	/// Tells the player the connection to the server was lost; aOnClosed runs when it is closed.
	/// </summary>
	public void ShowReconnectionPopup(Action aOnClosed)
	{
		GenericPopupScreenInfos lInfos = new GenericPopupScreenInfos();
		lInfos.Title = LocalizationUtil.LocalizeString(ELocalizationSection.MainMenuPopUps, "LABEL_MAIN_POPUP_LOGIN_OOPS");
		lInfos.Desc = LocalizationUtil.LocalizeString(ELocalizationSection.Online, "ERROR_DISCONNECT");
		lInfos.OKCallback = aOnClosed;
		lInfos.DisplayCamcelBtn = false;
		MonoSingleton<Game>.Instance.ShowScreen(EScreen.GenericPopupScreen, lInfos);
	}

	private IEnumerator LoadAvatar(com.zenmerix.Player aPlayer)
	{
		WWW lWww = new WWW(aPlayer.avatar.image);
		yield return lWww;
		bool lLoaded = string.IsNullOrEmpty(lWww.error);
		MonoSingleton<CDCore>.Instance.BroadcastReport(CDDispatchId.GET_AVATAR, lLoaded, aPlayer.w_w_w_id, lLoaded ? lWww.texture : null);
	}

	private void OnGetAvatarCommand(CDDispatch aDispatch)
	{
		FetchPlayerAvatar((com.zenmerix.Player)aDispatch.m_Params[0]);
	}

	/// <summary>
	/// Loads the player's profile game data into his lobby profile and answers with a GET_SAVEDATA
	/// report: whether it came and the player's id.
	/// </summary>
	private void OnGetSaveDataCommand(CDDispatch aDispatch)
	{
		com.zenmerix.Player lPlayer = (com.zenmerix.Player)aDispatch.m_Params[0];
		if (!Lobby.Profiles.ContainsKey(lPlayer.w_w_w_id))
		{
			Lobby.AddPlayerProfile(lPlayer);
		}
		Action<bool, SaveData, int> lOnData = null;
		lOnData = (aSuccess, aData, aWwwId) =>
		{
			if (aWwwId != lPlayer.w_w_w_id)
			{
				return;
			}
			MonoSingleton<DoWAccountManager>.Instance.OnGetPublicProfileGameData -= lOnData;
			Lobby.DoWAccountManager_OnGetProfileGameData(aSuccess, aData, aWwwId);
			MonoSingleton<CDCore>.Instance.BroadcastReport(CDDispatchId.GET_SAVEDATA, aSuccess, aWwwId);
		};
		MonoSingleton<DoWAccountManager>.Instance.OnGetPublicProfileGameData += lOnData;
		MonoSingleton<DoWAccountManager>.Instance.GetPlayerGameData(lPlayer.w_w_w_id);
	}

	private void Menu_AuthenticatedEvent(AsyncConnectedRequest aRequest)
	{
		Lobby.Init();
	}

	private void Menu_DisconnectedFromServerEvent()
	{
		if (DisconnectedFromServerEvent != null)
		{
			DisconnectedFromServerEvent();
		}
	}
}
