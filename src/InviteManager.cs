/*
 * Queues incoming game invitations and shows them one at a time as a popup. AddInvitation appends
 * to a pending list. ShowInvitation takes the head of that list and records it in a dictionary
 * keyed by game id so that repeats are dropped. It then runs an online version check, after which
 * ValidateInvitation either rejects the invitation or opens a popup whose buttons accept or reject
 * it. Rejecting resets the current invitation and calls ShowInvitation again to move on, while
 * accepting clears the whole queue; both outcomes go out through the SendAcceptInvitation and
 * SendRejectInvitation events. ShowInvitationRejectedPopup handles another player declining or
 * leaving a game, purging that game's pending entries and closing its popup if it is open.
 */
using System.Collections.Generic;
using System;
using UnityEngine;
using BelmeZa;
using com.zenmerix;
using com.garrarel.coltexpress;

public class InviteManager
{
    public enum EInvitationRejectReason
    {
        Decline,

        LeaveLobby
    }

    /// <summary>
    /// Seconds handed to the invitation popup as its Time value.
    /// </summary>
    private const int TIME_BEFORE_AUTO_REJECT = 15;

    public List<GameDetailsWithSender> m_Invitations; // Invitations waiting to be answered
    public Dictionary<long, GameDetailsWithSender> m_InvitationsAnswered; // Invitations already answered

    /// <summary>
    /// The invitation whose popup is open; while m_InvitationShowed is true, ShowInvitation returns
    /// early, so only one popup is up at a time.
    /// </summary>
    GameDetailsWithSender m_currentlyShowInvitation;
    bool m_InvitationShowed;

    /// <summary>
    /// Replaced by each AddInvitation with the caller's latest list and read by IsInvitationValid.
    /// </summary>
    List<IPlayer> m_IgnoreList;

    public InviteManager()
    {
        m_Invitations = new List<GameDetailsWithSender>();
        m_InvitationsAnswered = new Dictionary<long, GameDetailsWithSender>();
        ResetCurrentInviteValue();
    }

    public void AddInvitation(IPlayer aSender, IGameDetails aGameDetails, List<IPlayer> aInvitedPlayers, List<IPlayer> aIgnoreList)
    {
        // Overwrites any earlier list, so the ignore list in effect is the one passed with the
        // most recent invitation.
        m_IgnoreList = aIgnoreList;

        var gameDetailsWithSender = new GameDetailsWithSender();
        gameDetailsWithSender.m_Details = aGameDetails;
        gameDetailsWithSender.m_Sender = aSender;
        gameDetailsWithSender.m_InvitedPlayers = aInvitedPlayers;

        m_Invitations.Add(gameDetailsWithSender);
    }

    /// <summary>
    /// Hides at most one blocking popup per call, checked in the order error, generic, login,
    /// register, and does so even when nothing is queued; then it handles at most one queued
    /// invitation.
    /// </summary>
    public void ShowInvitation()
    {
        // Can't show invitation if error or generic popup screen
        if (ScreenManager.Instance.GetScreen(EScreenMap.Value[EScreen.ErrorPopupScreen].m_Screen) != null)
        {
            ScreenManager.Instance.HideScreen(EScreenMap.Value[EScreen.ErrorPopupScreen].m_Screen);
        }
        else if (ScreenManager.Instance.GetScreen(EScreenMap.Value[EScreen.GenericPopupScreen].m_Screen) != null)
        {
            ScreenManager.Instance.HideScreen(EScreenMap.Value[EScreen.GenericPopupScreen].m_Screen);
        }
        else if (ScreenManager.Instance.GetScreen(EScreenMap.Value[EScreen.LoginPopup].m_Screen) != null)
        {
            ScreenManager.Instance.HideScreen(EScreenMap.Value[EScreen.LoginPopup].m_Screen);
        }
        else if (ScreenManager.Instance.GetScreen(EScreenMap.Value[EScreen.RegisterPopup].m_Screen) != null)
        {
            ScreenManager.Instance.HideScreen(EScreenMap.Value[EScreen.RegisterPopup].m_Screen);
        }

        if (m_InvitationShowed || m_Invitations.Count == 0)
        {
            return;
        }

        // Invitation already answered
        if (m_InvitationsAnswered.ContainsKey(m_Invitations[0].m_Details.game_id))
        {
            m_Invitations.RemoveAt(0);
            return;
        }

        m_InvitationShowed = true;
        // Marked answered before the user responds, so a second invitation to the same game that
        // arrives meanwhile is discarded.
        m_InvitationsAnswered[m_Invitations[0].m_Details.game_id] = m_Invitations[0];

        var gameDetails = m_InvitationsAnswered[m_Invitations[0].m_Details.game_id];

        // Remove from list
        m_Invitations.RemoveAt(0);

        if (gameDetails == null)
        {
            Debug.LogError("Game_InvitationArrivedEvent: aGameDetails is null!!");
            return;
        }

        m_currentlyShowInvitation = gameDetails;

        // inform player that a new version is available and prevent them from joining if the AppVersion doesn't match
        Game.Instance.OnlineVersionChecker.HasLatestVersion((success, result) =>
        {
            ValidateInvitation(success, result, gameDetails);
        });
    }

    private void ValidateInvitation(bool versionCheckSuccessful, bool hasLatestVersion, GameDetailsWithSender gameDetails)
    {
        // Rejects only when the check succeeded and reported an old version; a failed check still
        // lets the invitation through.
        if (versionCheckSuccessful && !hasLatestVersion)
        {
            Game.Instance.ShowNeedToUpdatePopup();

            // reject the invitation
            RejectInvitation(gameDetails);
        }
        else
        {
            if (IsInvitationValid(gameDetails.m_Details))
            {
                InvitationPopupScreenInfos invitationInfos = new InvitationPopupScreenInfos();
                // Both lambdas capture this gameDetails, so the popup answers its own invitation
                // even after the queue has moved on.
                invitationInfos.CancelCallback = () => RejectInvitation(gameDetails);
                invitationInfos.OKCallback = () => AcceptInvitation(gameDetails);
                invitationInfos.Title = LocalizationUtil.LocalizeString(ELocalizationSection.MainMenuPopUps, "LABEL_MAIN_POPUP_INVITE_HEADER");
                invitationInfos.Desc = string.Format(LocalizationUtil.LocalizeString(ELocalizationSection.MainMenuPopUps, "LABEL_MAIN_POPUP_INVITE_DESC"), gameDetails.m_Sender.name);
                invitationInfos.Time = TIME_BEFORE_AUTO_REJECT;

                Game.Instance.ShowScreen(EScreen.InvitationPopup, invitationInfos);
            }
            else // One or more player are on the ingore list
            {
                RejectInvitation(gameDetails);
            }
        }
    }

    /// <summary>
    /// For a game this client never answered, the popup is shown only when that game is the current
    /// one in persistence; otherwise the method returns silently.
    /// </summary>
    public void ShowInvitationRejectedPopup(IPlayer aPlayer, long gameId, EInvitationRejectReason aReason)
    {
        if (!m_InvitationsAnswered.ContainsKey(gameId))
        {
            DoWOnlineManager lDoWOnlineManager = DoWOnlineManager.Instance;
            if (lDoWOnlineManager.Persistence == null)
            {
                return;
            }
            if (lDoWOnlineManager.Persistence.CurrentGameDetails == null)
            {
                return;
            }
            if (lDoWOnlineManager.Persistence.CurrentGameDetails.game_id != gameId)
            {
                return;
            }
        }
        // Decline picks the declined text; any other reason, that is LeaveLobby, picks the
        // quit-lobby text.
        string lTextLabelKey = aReason == EInvitationRejectReason.Decline ? "LABEL_MAIN_POPUP_ERROR_DECLINED" : "LABEL_MAIN_POPUP_INVITE_QUIT_LOBBY_DESC";

        var genericPopup = ScreenManager.Instance.GetScreen(EScreenMap.Value[EScreen.GenericPopupScreen].m_Screen) as GenericPopupScreen;
        if (genericPopup != null)
        {
            ScreenManager.Instance.HideScreen(genericPopup);
        }

        GenericPopupScreenInfos infos = new GenericPopupScreenInfos();
        infos.Title = LocalizationUtil.LocalizeString(ELocalizationSection.MainMenuPopUps, "LABEL_MAIN_POPUP_LOGIN_OOPS");
        infos.Desc = string.Format(LocalizationUtil.LocalizeString(ELocalizationSection.MainMenuPopUps, lTextLabelKey), aPlayer.name);
        infos.DisplayCamcelBtn = false;

        // remove invitations from this list
        for (int lIndex = m_Invitations.Count - 1; lIndex >= 0; --lIndex)
        {
            if (m_Invitations[lIndex].m_Details.game_id == gameId)
            {
                m_Invitations.RemoveAt(lIndex);
            }
        }

        // If the rejected game is the invitation on screen, its popup is closed and the next
        // queued invitation is tried.
        if (m_InvitationShowed && m_currentlyShowInvitation.m_Details.game_id == gameId)
        {
            ResetCurrentInviteValue();

            Game.Instance.HideScreen(EScreen.InvitationPopup);

            ShowInvitation();
        }

        // Shown after ShowInvitation, which hides any generic popup first.
        Game.Instance.ShowScreen(EScreen.GenericPopupScreen, infos);

        UIScreen matchMakingScreen = ScreenManager.Instance.GetScreen(EScreenMap.Value[EScreen.MatchMakingScreen].m_Screen);

        // When the matchmaking screen is open for this same game, it is sent back to the menu.
        if ((matchMakingScreen != null) &&
        (DoWOnlineManager.Instance.Persistence.CurrentGameDetails.game_id == gameId))
        {
            (matchMakingScreen as Screen_Matchmaking).GoBackToMenu();
        }
    }

    /// <summary>
    /// Notifies listeners, then drops the current invitation and every other pending one.
    /// </summary>
    private void AcceptInvitation(GameDetailsWithSender aDetails)
    {
        if (SendAcceptInvitation != null)
        {
            SendAcceptInvitation(aDetails.m_Details, aDetails.m_InvitedPlayers);
        }

        ResetCurrentInviteValue();
        m_Invitations.Clear();
    }

    public event Action<IGameDetails, List<IPlayer>> SendAcceptInvitation;

    /// <summary>
    /// Also called by ValidateInvitation for an outdated version or an ignored player, and by the
    /// popup's cancel callback.
    /// </summary>
    public void RejectInvitation(GameDetailsWithSender aDetails)
    {
        if (SendRejectInvitation != null)
        {
            SendRejectInvitation(aDetails.m_Details, aDetails.m_InvitedPlayers);
        }

        ResetCurrentInviteValue();
        // Because the current-invitation flag was just reset, ShowInvitation can open the next
        // queued invitation.
        ShowInvitation(); // Launch another invitation is some one else has invite you
    }

    public event Action<IGameDetails, List<IPlayer>> SendRejectInvitation;

    private void ResetCurrentInviteValue()
    {
        m_InvitationShowed = false;
        m_currentlyShowInvitation = null;
    }

    /// <summary>
    /// Linear scan that returns false at the first game player whose w_w_w_id matches any
    /// ignore-list entry; for players [A, B] with B on the list, A passes and B returns false.
    /// </summary>
    private bool IsInvitationValid(IGameDetails aGameDetails)
    {
        int i = 0;
        while (i < aGameDetails.players.Count)
        {
            if (m_IgnoreList.Find(F => F.w_w_w_id == aGameDetails.players[i].w_w_w_id) != null)
            {
                return false;
            }

            ++i;
        }

        return true;
    }
}

/// <summary>
/// Bundles the game details with the sender and the invited players; the two lists are passed back
/// through the accept and reject events.
/// </summary>
public class GameDetailsWithSender
{
    public IGameDetails m_Details;
    public IPlayer m_Sender;
    public List<IPlayer> m_InvitedPlayers;
}
