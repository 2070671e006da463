/*
 * Drives a leaderboard screen that asks the account manager for every score, waits behind a
 * message popup with a countdown timeout, and then shows either the general ranking or the
 * friends-only ranking in a scroll list. Once data arrives, medal rank cutoffs are computed first,
 * and both the user panel and every list row depend on them for their medals. A single shared
 * generic popup is reused to show waiting, failure and empty-list messages; the list builder hides
 * it once rows are shown. Favorite-list events from the profile panel keep the friend ID list
 * current and can rebuild the friends view.
 */
using RentaBex.Common.Plugin.Network;
using com.zenmerix;
using com.garrarel.coltexpress;
using BelmeZa;
using System.Collections.Generic;
using UnityEngine;

public class LeaderboardScreenController : UIScreen
{
    public BasicScrollList m_ScrollList;
    public LeaderboardUserProfile m_User;
    public LobbyProfile m_Profile;

    [Header("Tabs")]
    public ImageIgloo[] m_TitleImagePanel;

    [Header("Debug")]
    public bool m_ActiveDebug;
    public GameObject m_BtnPut;
    public GameObject m_BtnPutR;
    public GameObject m_BtnGetU;
    public GameObject m_BtnGetA;

    /// <summary>
    /// Friend IDs; SortFriends reorders this to leaderboard order and drops any ID that has no
    /// leaderboard entry.
    /// </summary>
    private List<int> m_FriendsID;
    /// <summary>
    /// Set asynchronously by the ShowScreen callbacks, so it stays null until the popup is ready;
    /// the message helpers open a new popup while it is null.
    /// </summary>
    private GenericPopupScreen m_InfosPopup;

    private OnlineLeaderboardData m_LeaderboardData;

    /// <summary>
    /// Tab currently shown; the tab click handlers compare against it so that clicking the active
    /// tab does nothing.
    /// </summary>
    private ELeaderboardPanel m_Panel;

    /// <summary>
    /// Medal cutoffs are cumulative ranks: a rank at or below gold is gold, at or below silver is
    /// silver, at or below copper is copper.
    /// </summary>
    private int m_MinCopperMedalRank;
    private int m_MinSilverMedalRank;
    private int m_MinGoldMedalRank;
    /// <summary>
    /// Scores held by the players at the three cutoff ranks, used as the next-medal target for the
    /// user.
    /// </summary>
    private int m_MinCopperMedalScore;
    private int m_MinSilverMedalScore;
    private int m_MinGoldMedalScore;

    /// <summary>
    /// True while a score request is pending; Update counts m_TimeOutDelay down only while this is
    /// set.
    /// </summary>
    private bool m_IsProcessServer;
    private float m_TimeOutDelay;

    /// <summary>
    /// When the player is offline this returns before subscribing to the profile events, so no data
    /// is requested and no favorite handlers are attached.
    /// </summary>
    private void Awake()
    {
        ShowEditorDebug();

        if (MonoSingleton<DoWOnlineManager>.Instance.PlayerIsConnected)
        {
            GetLeaderboardData();
        }
        else
        {
            return;
        }

        m_Profile.AddToFavoriteListEvent += AddFavorite;
        m_Profile.AddToIgnoreListEvent += AddIgnore;
        m_Profile.RemoveFromFavoriteListEvent += RemoveFavorite;
        m_Profile.RemoveFromIgnoreListEvent += RemoveIgnore;
    }

    private void Start()
    {
        ClassicModeScreenController classicMode = ScreenManager.Instance.GetScreen(EScreenMap.GetValue(EScreen.ClassicModeScreen).m_Screen) as ClassicModeScreenController;
        if (classicMode != null)
        {
            classicMode.SetCamera(false);
        }
    }

    /// <summary>
    /// If no reply arrives before the configured delay runs out, the flag is cleared and an error
    /// popup is shown whose OK button leaves the screen. The reply handler stays subscribed, so a
    /// late reply is still processed.
    /// </summary>
    private void Update()
    {
        if (m_IsProcessServer)
        {
            m_TimeOutDelay -= Time.deltaTime;
            if (m_TimeOutDelay <= 0.0f)
            {
                m_IsProcessServer = false;

                DisplayInfoPopup_WithBtn(
                LocalizationUtil.LocalizeString(ELocalizationSection.MainMenuPopUps, "LABEL_MAIN_POPUP_LOGIN_OOPS"),
                LocalizationUtil.LocalizeString(ELocalizationSection.MainMenuPopUps, "LABEL_MAIN_POPUP_LEADERBOARD_NOT_ACCES"),
                OnBackButtonClicked);
            }
        }

    }

    private void OnDestroy()
    {
        // Unsubscribing is harmless when Awake returned early and never subscribed.
        MonoSingleton<DoWAccountManager>.Instance.OnGetScoreOnLeaderboard -= OnGetScoreOnLeaderboard;

        if (m_Profile != null)
        {
            m_Profile.AddToFavoriteListEvent -= AddFavorite;
            m_Profile.AddToIgnoreListEvent -= AddIgnore;
            m_Profile.RemoveFromFavoriteListEvent -= RemoveFavorite;
            m_Profile.RemoveFromIgnoreListEvent -= RemoveIgnore;
        }
    }

    /// <summary>
    /// Opens a popup without buttons, fills the friend list, starts the timeout, then subscribes
    /// before sending the request so the reply cannot be missed.
    /// </summary>
    private void GetLeaderboardData()
    {
        DisplayInfoPopup_WithoutBtn(LocalizationUtil.LocalizeString(ELocalizationSection.Leaderboard, "LABEL_LEADER_HEADER"), LocalizationUtil.LocalizeString(ELocalizationSection.MainMenuPopUps, "LABEL_MAIN_POPUP_WAIT_DESC"));

        m_FriendsID = new List<int>();

        UpdateFriends();

        m_IsProcessServer = true;

        m_TimeOutDelay = BelmeZa.MonoSingleton<ApplicationManager>.Instance.Configuration.Leaderboard.m_TimeOutLeaderbaord;

        MonoSingleton<DoWAccountManager>.Instance.OnGetScoreOnLeaderboard += OnGetScoreOnLeaderboard;
        MonoSingleton<DoWAccountManager>.Instance.GetAllScoreToLeaderboard();
    }

    /// <summary>
    /// With 4 or fewer nonzero scores the cutoffs are fixed at ranks 1, 2 and 3. Otherwise each
    /// tier size is its configured percentage of the nonzero-score count plus one, truncated, and
    /// the tiers stack. Example: 20 players at 10, 20 and 30 percent gives gold 3, silver 5 and
    /// copper 7, so the cutoffs are ranks 3, 8 and 15.
    /// </summary>
    private void SetMedalConfig()
    {
        if (m_LeaderboardData.GetLeaderboard_WithoutZeroScore().m_Count <= 4)
        {
            m_MinGoldMedalRank = 1;
            m_MinSilverMedalRank = 2;
            m_MinCopperMedalRank = 3;
        }
        else
        {
            int leaderBoardSize = m_LeaderboardData.GetLeaderboard_WithoutZeroScore().m_Count;

            // Truncating x + 1 equals truncating x and then adding 1 for nonnegative x, so the
            // differing parentheses on the gold line give the same result.
            int copperMedalSize = (int)(leaderBoardSize * (BelmeZa.MonoSingleton<ApplicationManager>.Instance.Configuration.Leaderboard.m_PercentCopperMedal / 100.0f) + 1);
            int silverMedalSize = (int)(leaderBoardSize * (BelmeZa.MonoSingleton<ApplicationManager>.Instance.Configuration.Leaderboard.m_PercentSilverMedal / 100.0f) + 1);
            int goldMedalSize = (int)(leaderBoardSize * (BelmeZa.MonoSingleton<ApplicationManager>.Instance.Configuration.Leaderboard.m_PercentGoldMedal / 100.0f)) + 1;

            m_MinGoldMedalRank = goldMedalSize;
            m_MinSilverMedalRank = goldMedalSize + silverMedalSize;
            m_MinCopperMedalRank = goldMedalSize + silverMedalSize + copperMedalSize;
        }

        // These lookups use the cutoff ranks, so they must run after the ranks are set.
        m_MinCopperMedalScore = m_LeaderboardData.GetPlayerByRank(m_MinCopperMedalRank).m_Score;
        m_MinSilverMedalScore = m_LeaderboardData.GetPlayerByRank(m_MinSilverMedalRank).m_Score;
        m_MinGoldMedalScore = m_LeaderboardData.GetPlayerByRank(m_MinGoldMedalRank).m_Score;
    }

    /// <summary>
    /// The next-medal score is the score at the next tier's cutoff rank. A gold user gets 0 because
    /// there is no higher tier.
    /// </summary>
    private void InitUser()
    {
        LeaderboardUserProfileInfos infos = new LeaderboardUserProfileInfos();

        infos.UserData = m_LeaderboardData.GetPlayer(MonoSingleton<DoWOnlineManager>.Instance.Persistence.ConnectedPlayer.w_w_w_id);

        infos.Medal = ComputeMedal(MonoSingleton<DoWOnlineManager>.Instance.Persistence.ConnectedPlayer.w_w_w_id);

        if (infos.Medal == ELeaderboardMedal.None)
        {
            infos.NextMedalScore = m_MinCopperMedalScore;
        }
        if (infos.Medal == ELeaderboardMedal.Copper)
        {
            infos.NextMedalScore = m_MinSilverMedalScore;
        }
        if (infos.Medal == ELeaderboardMedal.Silver)
        {
            infos.NextMedalScore = m_MinGoldMedalScore;
        }
        if (infos.Medal == ELeaderboardMedal.Gold)
        {
            infos.NextMedalScore = 0;
        }

        m_User.SetInfos(infos);
    }

    /// <summary>
    /// Unsubscribes first so the handler runs once per request. On success, medal cutoffs must be
    /// computed before InitUser and the list, because both call ComputeMedal.
    /// </summary>
    private void OnGetScoreOnLeaderboard(bool aSucess, OnlineLeaderboardData aLeaderboardData)
    {
        MonoSingleton<DoWAccountManager>.Instance.OnGetScoreOnLeaderboard -= OnGetScoreOnLeaderboard;

        m_IsProcessServer = false;

        if (aSucess)
        {
            m_LeaderboardData = aLeaderboardData;
            SetMedalConfig();
            InitUser();
            DisplayGeneralLeaderboard();
        }
        else
        {
            // The waiting popup is reused and changed into an error whose OK button leaves the
            // screen.
            ChangeInfoPopupMessage(
            LocalizationUtil.LocalizeString(ELocalizationSection.MainMenuPopUps, "LABEL_MAIN_POPUP_LOGIN_OOPS"),
            LocalizationUtil.LocalizeString(ELocalizationSection.MainMenuPopUps, "LABEL_MAIN_POPUP_LEADERBOARD_NOT_ACCES"),
            OnBackButtonClicked);
        }


    }

    /// <summary>
    /// Checks the tiers from best to worst because the cutoffs are cumulative. Example with cutoffs
    /// 3, 8 and 15: rank 5 fails the gold check, passes silver, and gives Silver. A negative rank
    /// or a rank above 15 gives None.
    /// </summary>
    private ELeaderboardMedal ComputeMedal(int aID)
    {
        if (m_LeaderboardData.GetPlayer(aID).m_Rank < 0)
        {
            return ELeaderboardMedal.None;
        }
        if (m_LeaderboardData.GetPlayer(aID).m_Rank <= m_MinGoldMedalRank)
        {
            return ELeaderboardMedal.Gold;
        }
        if (m_LeaderboardData.GetPlayer(aID).m_Rank <= m_MinSilverMedalRank)
        {
            return ELeaderboardMedal.Silver;
        }
        if (m_LeaderboardData.GetPlayer(aID).m_Rank <= m_MinCopperMedalRank)
        {
            return ELeaderboardMedal.Copper;
        }

        return ELeaderboardMedal.None;
    }

    /// <summary>
    /// Falls back to the error popup when there is no data or the leaderboard is empty.
    /// </summary>
    private void DisplayGeneralLeaderboard()
    {
        if (m_LeaderboardData != null && m_LeaderboardData.m_Count > 0)
        {
            SetTabs(ELeaderboardPanel.All);

            InitList(true);
        }
        else
        {
            ChangeInfoPopupMessage(
            LocalizationUtil.LocalizeString(ELocalizationSection.MainMenuPopUps, "LABEL_MAIN_POPUP_LOGIN_OOPS"),
            LocalizationUtil.LocalizeString(ELocalizationSection.MainMenuPopUps, "LABEL_MAIN_POPUP_LEADERBOARD_NOT_ACCES"),
            OnBackButtonClicked);
        }

    }

    /// <summary>
    /// Reloads the friend IDs from the lobby before building the view.
    /// </summary>
    private void DisplayFriendsLeaderboard()
    {
        if (m_LeaderboardData != null && m_LeaderboardData.m_Count > 0)
        {
            UpdateFriends();

            // The tab is set before InitList, so m_Panel is already Favorites if InitList then
            // shows an empty-friends popup.
            SetTabs(ELeaderboardPanel.Favorites);

            InitList(false);
        }
        else
        {
            ChangeInfoPopupMessage(
            LocalizationUtil.LocalizeString(ELocalizationSection.MainMenuPopUps, "LABEL_MAIN_POPUP_LOGIN_OOPS"),
            LocalizationUtil.LocalizeString(ELocalizationSection.MainMenuPopUps, "LABEL_MAIN_POPUP_LEADERBOARD_NOT_ACCES"),
            OnBackButtonClicked);
        }
    }

    /// <summary>
    /// Builds the rows for one tab. It only hides the shared popup when rows were built; the early
    /// returns leave the popup showing a message instead.
    /// </summary>
    private void InitList(bool aAllPlayer)
    {
        m_ScrollList.ClearList();

        if (aAllPlayer)
        {
            // Scans at most the configured number of leading entries. Entries with a score of 0 or
            // less are skipped, so fewer rows than that limit can appear.
            int pMaxPlayer = Mathf.Min(BelmeZa.MonoSingleton<ApplicationManager>.Instance.Configuration.Leaderboard.m_NbGeneralPlayer, m_LeaderboardData.m_Count);
            for (int i = 0; i < pMaxPlayer; i++)
            {
                if (m_LeaderboardData.m_Players[i].m_Score > 0)
                {
                    GameObject pEntry = m_ScrollList.AddElement(false);
                    LeaderboardScrollListElementInfos pPlayerInfos = new LeaderboardScrollListElementInfos();

                    pPlayerInfos.PlayerInfos = m_LeaderboardData.m_Players[i];
                    pPlayerInfos.ClickAction += OnSelectPlayer;
                    // Row styling and default selection use the leaderboard index i, not the row
                    // count, so skipped entries still shift the alternation. The default selection
                    // applies only to index 0.
                    pPlayerInfos.FlipOutline = (i % 2 == 0) ? false : true;
                    pPlayerInfos.Medal = ComputeMedal(m_LeaderboardData.m_Players[i].m_wwwID);

                    pPlayerInfos.DefaultSelectedPlayer = (i <= 0) ? true : false;

                    pEntry.GetComponent<LeaderboardScrollListElement>().SetElement(pPlayerInfos);

                    // Each row is passed to the lobby, which supplies that player's details.
                    MonoSingleton<DoWOnlineManager>.Instance.Lobby.AskPlayerInfo(pEntry.GetComponent<LeaderboardScrollListElement>(), pPlayerInfos.PlayerInfos.m_wwwID, pPlayerInfos.PlayerInfos.m_Name);
                }
            }

            if (m_LeaderboardData.m_Players.Count > 0)
            {
                // The profile panel starts on the first leaderboard entry, whether or not that
                // entry got a row.
                m_Profile.m_PlayerID = m_LeaderboardData.m_Players[0].m_wwwID;
            }

           m_ScrollList.m_ScrollRect.verticalScrollbar.gameObject.SetActive(false);
        }
        else
        {
            // Sorting first makes the friend rows follow leaderboard order.
            SortFriends();

            int pNbFriends = m_FriendsID.Count;
            if (pNbFriends <= 0)
            {
                ChangeInfoPopupMessage(
                LocalizationUtil.LocalizeString(ELocalizationSection.MainMenuPopUps, "LABEL_MAIN_POPUP_LOGIN_OOPS"),
                LocalizationUtil.LocalizeString(ELocalizationSection.MainMenuPopUps, "LABEL_MAIN_POPUP_NEED_FRIENDS"),
                OnClickGeneralLeaderboard);

                return;
            }

            List<OnlineLeaderboardData.PlayerLeaderboard> lListFriends = new List<OnlineLeaderboardData.PlayerLeaderboard>();

            for (int i = 0; i < pNbFriends; i++)
            {
                OnlineLeaderboardData.PlayerLeaderboard pPlayer = m_LeaderboardData.GetPlayer(m_FriendsID[i]);
                // An ID of -1 marks a lookup that found no leaderboard entry, and those players
                // are left out.
                if (pPlayer.m_wwwID != -1)
                {
                    lListFriends.Add(pPlayer);
                }
            }

            if (lListFriends.Count > 0)
            {
                for (int i = 0; i < lListFriends.Count; i++)
                {
                    GameObject pEntry = m_ScrollList.AddElement(false);
                    LeaderboardScrollListElementInfos pPlayerInfos = new LeaderboardScrollListElementInfos();

                    pPlayerInfos.PlayerInfos = lListFriends[i];
                    pPlayerInfos.ClickAction += OnSelectPlayer;
                    pPlayerInfos.FlipOutline = (i % 2 == 0) ? false : true;
                    pPlayerInfos.Medal = ComputeMedal(lListFriends[i].m_wwwID);
                    pPlayerInfos.DefaultSelectedPlayer = (i <= 0) ? true : false;

                    pEntry.GetComponent<LeaderboardScrollListElement>().SetElement(pPlayerInfos);

                    MonoSingleton<DoWOnlineManager>.Instance.Lobby.AskPlayerInfo(pEntry.GetComponent<LeaderboardScrollListElement>(), pPlayerInfos.PlayerInfos.m_wwwID, pPlayerInfos.PlayerInfos.m_Name);

                }

                m_Profile.m_PlayerID = lListFriends[0].m_wwwID;
            }
            else
            {
                m_ScrollList.ClearList();
                ChangeInfoPopupMessage(
                LocalizationUtil.LocalizeString(ELocalizationSection.MainMenuPopUps, "LABEL_MAIN_POPUP_LOGIN_OOPS"),
                LocalizationUtil.LocalizeString(ELocalizationSection.MainMenuPopUps, "LABEL_MAIN_POPUP_FRIENDS_NO_SCORE"),
                OnClickGeneralLeaderboard);

                return;
            }

            // The scrollbar stays visible for friends; pNbFriends is already known to be positive
            // here.
            m_ScrollList.m_ScrollRect.verticalScrollbar.gameObject.SetActive(pNbFriends > 0);
        }

        m_ScrollList.m_ScrollRect.horizontal = false;
        // Scrolling is enabled only when there are more than five rows.
        m_ScrollList.m_ScrollRect.vertical = (m_ScrollList.Items.Count > 5);

        MonoSingleton<Game>.Instance.HideScreen(EScreen.GenericPopupScreen, m_InfosPopup);
    }

    /// <summary>
    /// Replaces the whole list with the lobby's current friends, discarding any earlier changes
    /// made to it.
    /// </summary>
    private void UpdateFriends()
    {
        m_FriendsID.Clear();

        List<IPlayer> pListPlayer = MonoSingleton<DoWOnlineManager>.Instance.Lobby.Players.GetFriendsPlayers();
        for (int i = 0; i < pListPlayer.Count; i++)
        {
            m_FriendsID.Add(pListPlayer[i].w_w_w_id);
        }
    }

    /// <summary>
    /// Guards against adding an ID twice. The friends view is not rebuilt here.
    /// </summary>
    private void AddFavorite(IPlayer aPlayer)
    {
        if (!m_FriendsID.Contains(aPlayer.w_w_w_id))
        {
            m_FriendsID.Add(aPlayer.w_w_w_id);
        }
    }

    /// <summary>
    /// Rebuilds the friends view only when it is the tab currently shown, so the removed friend's
    /// row disappears at once.
    /// </summary>
    private void RemoveFavorite(IPlayer aPlayer)
    {
        if (m_FriendsID.Contains(aPlayer.w_w_w_id))
        {
            m_FriendsID.Remove(aPlayer.w_w_w_id);

            if (m_Panel == ELeaderboardPanel.Favorites)
            {
                DisplayFriendsLeaderboard();
            }
        }
    }

    private void AddIgnore(IPlayer aPlayer)
    {

    }

    private void RemoveIgnore(IPlayer aPlayer)
    {

    }

    /// <summary>
    /// Nested scan over leaderboard entries and friend IDs, O(players × friends). Any friend
    /// missing from the leaderboard is dropped from m_FriendsID.
    /// </summary>
    private void SortFriends()
    {
        List<int> pNewList = new List<int>();
        for (int i = 0; i < m_LeaderboardData.m_Count; i++)
        {
            for (int j = 0; j < m_FriendsID.Count; j++)
            {
                if (m_FriendsID[j] == m_LeaderboardData.m_Players[i].m_wwwID)
                {
                    pNewList.Add(m_FriendsID[j]);
                }
            }
        }

        m_FriendsID.Clear();
        m_FriendsID.AddRange(pNewList);
        pNewList.Clear();
    }

    /// <summary>
    /// m_TitleImagePanel is indexed by each enum value cast to int, so it needs an element for
    /// every ELeaderboardPanel value.
    /// </summary>
    private void SetTabs(ELeaderboardPanel aPanel)
    {
        m_Panel = aPanel;

        foreach (ELeaderboardPanel pPanel in System.Enum.GetValues(typeof(ELeaderboardPanel)))
        {
            m_TitleImagePanel[(int)pPanel].gameObject.SetActive(false);
        }
        m_TitleImagePanel[(int)aPanel].gameObject.SetActive(true);
    }

    public void OnClickGeneralLeaderboard()
    {
        if (m_Panel != ELeaderboardPanel.All)
        {
            DisplayGeneralLeaderboard();
        }
    }

    public void OnClickFriendsLeaderboard()
    {
        if (m_Panel != ELeaderboardPanel.Favorites)
        {
            DisplayFriendsLeaderboard();
        }
    }

    /// <summary>
    /// Restores the camera that Start turned off before hiding this screen.
    /// </summary>
    public void OnBackButtonClicked()
    {
        ClassicModeScreenController classicMode = ScreenManager.Instance.GetScreen(EScreenMap.GetValue(EScreen.ClassicModeScreen).m_Screen) as ClassicModeScreenController;
        if (classicMode != null)
        {
            classicMode.SetCamera(true);
        }

        MonoSingleton<Game>.Instance.HideScreen(EScreen.LeaderboardScreen);
    }

    /// <summary>
    /// Shows the chosen profile and tells every row which player ID is now selected, so each row
    /// can update its own highlight.
    /// </summary>
    private void OnSelectPlayer(LobbyProfileData aProfileData)
    {
        m_Profile.SetPlayerInfo(aProfileData);

        for (int i = 0; i < m_ScrollList.Items.Count; i++)
        {
            m_ScrollList.Items[i].GetComponent<LeaderboardScrollListElement>().SetElementSeleted(aProfileData.Player_WWW_ID);
        }
    }

    /// <summary>
    /// Sends a fixed test score through the account manager.
    /// </summary>
    public void OnDebugPut()
    {
        MonoSingleton<DoWAccountManager>.Instance.SendScoreToLeaderboard(1, 2, 3, 4);
    }

    public void OnDebugPutRandom()
    {
        MonoSingleton<DoWAccountManager>.Instance.SendRandomScoreToLeaderboard();
    }

    public void OnDebugGetUser()
    {
        MonoSingleton<DoWAccountManager>.Instance.GetUserScoreToLeaderboard();
    }

    public void OnDebugGetAll()
    {
        // The reply arrives through OnGetScoreOnLeaderboard only while that handler is subscribed.
        MonoSingleton<DoWAccountManager>.Instance.GetAllScoreToLeaderboard();
    }

    /// <summary>
    /// With both buttons hidden, this waiting popup can only be changed or closed by code.
    /// </summary>
    private void DisplayInfoPopup_WithoutBtn(string aTitle, string aDesc)
    {
        GenericPopupScreenInfos pInfos = new GenericPopupScreenInfos();
        pInfos.Title = aTitle;
        pInfos.Desc = aDesc;
        pInfos.DisplayCamcelBtn = false;
        pInfos.DisplayOkBtn = false;

        MonoSingleton<Game>.Instance.ShowScreen(EScreen.GenericPopupScreen, pInfos, (screen) =>
        {
            m_InfosPopup = (GenericPopupScreen)screen;
        });
    }

    /// <summary>
    /// Reuses the open popup when there is one. Otherwise it opens a new one, leaving the OK button
    /// at the popup info's default.
    /// </summary>
    private void DisplayInfoPopup_WithBtn(string aTitle, string aDesc)
    {
        if (m_InfosPopup != null)
        {
            ChangeInfoPopupMessage(aTitle, aDesc);
        }
        else
        {
            GenericPopupScreenInfos pInfos = new GenericPopupScreenInfos();
            pInfos.Title = aTitle;
            pInfos.Desc = aDesc;
            pInfos.DisplayCamcelBtn = false;

            MonoSingleton<Game>.Instance.ShowScreen(EScreen.GenericPopupScreen, pInfos, (screen) =>
            {
                m_InfosPopup = (GenericPopupScreen)screen;
            });
        }
    }

    private void DisplayInfoPopup_WithBtn(string aTitle, string aDesc, System.Action aCallBackOk)
    {
        if (m_InfosPopup != null)
        {
            ChangeInfoPopupMessage(aTitle, aDesc, aCallBackOk);
        }
        else
        {
            GenericPopupScreenInfos pInfos = new GenericPopupScreenInfos();
            pInfos.Title = aTitle;
            pInfos.Desc = aDesc;
            pInfos.DisplayCamcelBtn = false;

            // The OK callback is attached inside the ready callback, because the popup instance
            // does not exist until then.
            MonoSingleton<Game>.Instance.ShowScreen(EScreen.GenericPopupScreen, pInfos, (screen) =>
            {
                m_InfosPopup = (GenericPopupScreen)screen;

                if (aCallBackOk != null)
                {
                    m_InfosPopup.OnOkClick += aCallBackOk;
                }
            });
        }
    }

    private void OnInfosPopupReady(UIScreen aScreen)
    {
        m_InfosPopup = (GenericPopupScreen)aScreen;
    }

    /// <summary>
    /// Turns the existing popup into a message with only an OK button, or opens one if none is
    /// ready yet.
    /// </summary>
    private void ChangeInfoPopupMessage(string aTitle, string aDesc)
    {
        if (m_InfosPopup != null)
        {
            m_InfosPopup.Title = aTitle;
            m_InfosPopup.Text = aDesc;
            m_InfosPopup.BtnOk.gameObject.SetActive(true);
            m_InfosPopup.BtnCancel.gameObject.SetActive(false);
        }
        else
        {
            DisplayInfoPopup_WithBtn(aTitle, aDesc);
        }
    }

    private void ChangeInfoPopupMessage(string aTitle, string aDesc, System.Action aCallBackOk)
    {
        if (m_InfosPopup != null)
        {
            m_InfosPopup.Title = aTitle;
            m_InfosPopup.Text = aDesc;
            m_InfosPopup.BtnOk.gameObject.SetActive(true);
            m_InfosPopup.BtnCancel.gameObject.SetActive(false);

            // Adds the callback to OnOkClick alongside any handlers attached earlier to the same
            // popup.
            m_InfosPopup.OnOkClick += aCallBackOk;
        }
        else
        {
            DisplayInfoPopup_WithBtn(aTitle, aDesc, aCallBackOk);
        }
    }

    /// <summary>
    /// Hides all four debug buttons.
    /// </summary>
    private void ShowEditorDebug()
    {
        m_BtnPut.SetActive(false);
        m_BtnPutR.SetActive(false);
        m_BtnGetU.SetActive(false);
        m_BtnGetA.SetActive(false);
    }
}
