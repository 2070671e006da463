/*
 * Drives one row of a leaderboard scroll list: it fills the rank, name and score text from a
 * player entry, shows an avatar or a placeholder, a status sprite and a medal, and hands a profile
 * to a click callback. SetElement fills the row and, for any player other than the connected one,
 * asks the server for that player's info. The row registers with the CDCore dispatcher in Awake
 * and unregisters on destroy. In OnReport, a player info update for this row's id can trigger an
 * avatar request, and a successful avatar reply for this id swaps the picture. ReturnToPool clears
 * the text, id and callback before the row goes back to the pool.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using TMPro;
using BelmeZa;
using DG.Tweening;
using com.zenmerix;
using com.zenmerix.@async;
using com.garrarel.coltexpress;
using System;
using UnityEngine.UI;
using RentaBex.Common.Plugin.Network;

/// <summary>
/// Data for one row, passed to SetElement; ClickAction becomes the row's selection callback, and
/// DefaultSelectedPlayer makes SetElement run OnClick at once.
/// </summary>
public class LeaderboardScrollListElementInfos
{
    public OnlineLeaderboardData.PlayerLeaderboard PlayerInfos;
    public ELeaderboardMedal Medal;
    public Action<LobbyProfileData> ClickAction;
    public bool FlipOutline;
    public bool DefaultSelectedPlayer;
}

public class LeaderboardScrollListElement : SnapingScrollListItem, ICDReportListener
{
    [SerializeField]
    public TextMeshProUGUI m_PlayerRank;
    [SerializeField]
    public TextMeshProUGUI m_PlayerName;
    [SerializeField]
    public TextMeshProUGUI m_PlayerScore;
    [SerializeField]
    public RawImage m_PlayerAvatar;
    [SerializeField]
    public RawImage m_PlayerNoAvatar;
    [SerializeField]
    public ImageIgloo m_Outline;
    [SerializeField]
    public ImageIgloo m_ConnexionStatus;
    [SerializeField]
    public LeaderboardMedal m_Medal;

    /// <summary>
    /// Server id of the player shown in this row; OnReport compares dispatch parameters against it,
    /// and it is the key into the lobby profile dictionary.
    /// </summary>
    public int m_WwwID
    {
        get;
        private set;
    }

    Status m_Status;
    private LobbyPlayerInfoRequest m_PlayerInfo = null;
    private Action<LobbyProfileData> OnSelect;
    private bool m_IsSelected = false;
    private bool m_DefaultSelectedPlayer = false;

    /// <summary>
    /// Registering here lets the row receive dispatches as soon as it exists, even before
    /// SetElement gives it an id.
    /// </summary>
    private void Awake()
    {
        RegisterEvents();
    }

    public void OnDestroy()
    {
        UnregisterEvents();
        if(m_PlayerAvatar.texture != null)
        {
            m_PlayerAvatar.texture = null;
        }
        OnSelect = null;
        m_PlayerInfo = null;
    }

    private void RegisterEvents()
    {
        CDCore.Instance.Register(this);
    }
    private void UnregisterEvents()
    {
        // Only unregisters while the CDCore singleton is instantiated.
        if (MonoSingleton<CDCore>.IsInstantiated)
        {
            CDCore.Instance.Unregister(this);
        }
    }

    public void OnReport(CDDispatch aDispatch)
    {
        switch (aDispatch.m_DispatchID)
        {
            case CDDispatchId.PLAYER_INFO_UPDATE:
                // The first parameter is the updated Player; the avatar request is broadcast only
                // when it is this row's player, a lobby profile exists for the id, and that
                // profile has no icon yet.
                com.zenmerix.Player _player = (com.zenmerix.Player)aDispatch.m_Params[0];
                if (m_WwwID == _player.w_w_w_id && DoWOnlineManager.Instance.Lobby.Profiles.ContainsKey(m_WwwID)
                    && DoWOnlineManager.Instance.Lobby.Profiles[m_WwwID].ProfileIcon == null)
                {
                    CDCore.Instance.BroadcastCommand(CDDispatchId.GET_AVATAR, _player);
                }
                break;
            
            case CDDispatchId.GET_AVATAR:
                // The GET_AVATAR parameters are a success flag, a player id and a texture; replies
                // for other ids are ignored, so every row can listen to the same broadcast.
                if ((bool)aDispatch.m_Params[0])
                {
                    int _playerId = (int)aDispatch.m_Params[1];
                    if (m_WwwID == _playerId)
                    {
                        Texture2D tex = (Texture2D)aDispatch.m_Params[2];
                        // A successful reply with a null texture shows the placeholder instead of
                        // an empty avatar.
                        if (tex != null)
                        {
                            m_PlayerNoAvatar.gameObject.SetActive(false);
                            m_PlayerAvatar.gameObject.SetActive(true);
                            m_PlayerAvatar.texture = (Texture)tex;
                        }
                        else
                        {
                            m_PlayerNoAvatar.gameObject.SetActive(true);
                            m_PlayerAvatar.gameObject.SetActive(false);
                            m_PlayerAvatar.texture = null;
                        }

                    }
                }

                break;
        }
    }

    public void SetElement(LeaderboardScrollListElementInfos aInfos)
    {
        
        m_PlayerRank.text = aInfos.PlayerInfos.m_Rank.ToString();
        m_PlayerName.text = aInfos.PlayerInfos.m_Name;
        m_PlayerScore.text = aInfos.PlayerInfos.m_Score.ToString();
        m_WwwID = aInfos.PlayerInfos.m_wwwID;
        OnSelect = aInfos.ClickAction;
        m_Outline.FlipHorizontal = aInfos.FlipOutline;
        m_Medal.Init(aInfos.Medal);
        m_DefaultSelectedPlayer = aInfos.DefaultSelectedPlayer;

        // The connected player's own info is not requested.
        if (m_WwwID != DoWOnlineManager.Instance.Persistence.ConnectedPlayer.w_w_w_id)
        {
            DoWOnlineManager.Instance.ServerConnection.AskPlayerInfoRequest(m_WwwID);
        }

        // Calling OnClick here fires the selection callback as soon as the row is filled.
        if (m_DefaultSelectedPlayer )
        {
            OnClick();
        }
    }

    /// <summary>
    /// Performs the same avatar or placeholder swap as the GET_AVATAR branch, using the profile's
    /// icon, and then updates the status sprite.
    /// </summary>
    public void SetIcon(LobbyProfileData aProfile)
    {
        Texture2D tex = aProfile.ProfileIcon;
        if (tex != null)
        {
            m_PlayerNoAvatar.gameObject.SetActive(false);
            m_PlayerAvatar.gameObject.SetActive(true);
            m_PlayerAvatar.texture = (Texture)tex;
        }
        else
        {
            m_PlayerNoAvatar.gameObject.SetActive(true);
            m_PlayerAvatar.gameObject.SetActive(false);
            m_PlayerAvatar.texture = null;
        }

        SetStatus(aProfile.Status);
    }

    private void SetStatus(Status aStatus)
    {
        // The sprite name is this prefix plus a suffix for each status; for example, Busy gives
        // "IMG_UI_Top_Busy". An unknown status logs an error and passes the bare prefix to
        // ChangeSprite.
        string _status = "IMG_UI_Top_";
        switch(aStatus)
        {
            case Status.Online:
                _status += "Conected";
                break;
            case Status.Busy:
                _status += "Busy";
                break;
            case Status.Offline:
                _status += "ConectedNot";
                break;
            default:
                Debug.LogError("Invalid status type: " + aStatus.ToString());
                break;
        }

        m_ConnexionStatus.ChangeSprite(_status);
    }

    public void OnClick()
    {
        Debug.Log("click " + m_WwwID);
        if(OnSelect != null)
        {
            // A player missing from the lobby cache gets a new profile built from the displayed
            // name, with karma and ranking falling back to 0 when no player info is held. A cached
            // profile is passed on as it is.
            if (!DoWOnlineManager.Instance.Lobby.Profiles.ContainsKey(m_WwwID))
            {
                LobbyProfileData lProfile = new LobbyProfileData(m_PlayerName.text, m_WwwID);
                lProfile.Karma = m_PlayerInfo != null ? m_PlayerInfo.player.karma : 0;
                // The "#" custom format rounds to a whole number with no padding, and it yields an
                // empty string for a zero score.
                lProfile.Ranking = string.Format(LocalizationUtil.LocalizeString(ELocalizationSection.Profile, "LABEL_PROFILE_RANKING"), m_PlayerInfo != null ? m_PlayerInfo.player.rank_score.ToString("#") : "0");
                Status connectionStatus = m_Status;
                lProfile.Status = connectionStatus;
                OnSelect(lProfile);
            }
            else
            {
                OnSelect(DoWOnlineManager.Instance.Lobby.Profiles[m_WwwID]);
            }
        }
    }

    public void SetElementSeleted(int aID)
    {
        // True only when aID equals this row's id.
        m_IsSelected = (aID == m_WwwID) ? true : false;
    }

    public override void OnDeselected()
    {
        base.OnDeselected();
    }

    /// <summary>
    /// Resetting the id to -1 and nulling the callback means a click on a pooled row only logs. The
    /// avatar and status sprite are left for the next SetElement or SetIcon to replace.
    /// </summary>
    public override void ReturnToPool()
    {
        Debug.Log("OnSelected");
        m_PlayerRank.text = string.Empty;
        m_PlayerName.text = string.Empty;
        m_PlayerScore.text = string.Empty;
        m_WwwID = -1;
        OnSelect = null;
        base.ReturnToPool();
    }

    public override void OnSelected()
    {
        Debug.Log("OnSelected");
        base.OnSelected();
    }
}
