/*
 * Fills a player profile panel (name, rank, karma face, stats, avatar, achievement title, favorite
 * and ignore marks) and keeps it current through CDCore dispatches. SetPlayer shows what the
 * Player object holds, zeroes the stats, then broadcasts GET_SAVEDATA and, when the avatar is not
 * cached, GET_AVATAR; OnReport applies the replies only when their player id equals PlayerDowID.
 * Assigning PlayerDowID refreshes the check marks, and the favorite and ignore toggles remove the
 * player from one list before adding to the other. SetOfflinePlayer fills the panel from the local
 * save instead. ScreenMatchMakingInfos only carries game details, a private flag and a password.
 */
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using BelmeZa;
using com.garrarel.coltexpress;

namespace com.garrarel.coltexpress
{
    public class PlayerDetails : UnityBehaviour, ICDReportListener
    {
        private int m_playerDowID;
        /// <summary>
        /// The setter is private, so only SetPlayer assigns it, and each assignment re-reads the
        /// lobby's friend and ignore lists to set the check marks.
        /// </summary>
        public int PlayerDowID
        {
            get { return m_playerDowID; }
            private set
            {
                m_playerDowID = value;
                UpdateCheckMarks();
            }
        }

        /// <summary>
        /// Last player passed to SetPlayer; RESULT_WINNERPOPUP_CLOSE re-applies it and ShowStats
        /// reads its rank_score, so ShowStats needs SetPlayer to have run with a non-null player
        /// first.
        /// </summary>
        private com.zenmerix.Player Player;
        private string m_PlayerLoginWaitingForSaveData;
        /// <summary>
        /// Holds -1 until SetPlayer receives a non-null player, then that player's id.
        /// </summary>
        private int m_CurrentPlayerId = -1;

        public TextMeshProUGUI PlayerName;
        public TextMeshProUGUI PlayerRank;

        public TextMeshProUGUI PlayerTotalLoot;
        public TextMeshProUGUI PlayerBestLooteer;
        public TextMeshProUGUI PlayerGunslinger;
        public TextMeshProUGUI PlayerBulletFired;
        public TextMeshProUGUI PlayerTotalWin;
        public TextMeshProUGUI GamePlayed;

        public TextMeshProUGUI AchievementTitle;
        public GameObject AchievementTitleParent;
        /// <summary>
        /// Indexed by the completion value cast to int; only the element at that index is shown.
        /// </summary>
        public GameObject[] AchievementTitleObj;

        public RawImage Avatar;
        public GameObject AvatarPlaceholder;

        /// <summary>
        /// One face per 20-point karma band; SetKarma shows at most one of indices 0 to 4.
        /// </summary>
        public GameObject[] KarmaIcons;

        public GameObject m_FavoriteIgnoreContainer;
        public GameObject FavoriteCheck;
        public GameObject IgnoreCheck;

        private void Awake()
        {
            // Subscribed here and removed in OnDestroy, so the panel follows changes of the
            // locally selected achievement for its whole life.
            MonoSingleton<AchievementManager>.Instance.OnSelectedAchievementChanged += OnAchievementUpdated;

            RegisterEvents();

            m_CurrentPlayerId = -1;
        }

        private void OnDestroy()
        {
            MonoSingleton<AchievementManager>.Instance.OnSelectedAchievementChanged -= OnAchievementUpdated;

            UnregisterEvents();
        }

        private void RegisterEvents()
        {
            MonoSingleton<CDCore>.Instance.Register(this);
        }

        private void UnregisterEvents()
        {
            // Skips unregistering when the CDCore singleton is no longer instantiated at destroy
            // time.
            if (MonoSingleton<CDCore>.IsInstantiated)
            {
                MonoSingleton<CDCore>.Instance.Unregister(this);
            }
        }

        #region ICDReportabstract members
        public void OnReport(CDDispatch aDispatch)
        {
            switch (aDispatch.m_DispatchID)
            {
                case CDDispatchId.RESULT_WINNERPOPUP_CLOSE:
                    // Refreshes only in online games; re-applying the stored Player clears the
                    // stats and sends a new GET_SAVEDATA request.
                    if (MonoSingleton<Game>.Instance.Setup.IsOnline)
                        this.SetPlayer(Player); //refresh stats
                    break;
                case CDDispatchId.PLAYER_INFO_UPDATE:
                    {
                        // refresh stats when server notify changes on an online player
                        com.zenmerix.Player vPlayerUpdated = (com.zenmerix.Player)aDispatch.m_Params[0];
                        // Param 0 is cast to Player; updates about any other player are ignored by
                        // this id comparison.
                        if (PlayerDowID == vPlayerUpdated.w_w_w_id)
                            SetPlayer(vPlayerUpdated); //refresh stats
                    }
                    break;
                case CDDispatchId.PLAYER_INFO_UPDATE_SMALL:
                    {

                        // This lighter update refreshes games played, karma and stats from the
                        // lobby profile's stored save data without sending a new GET_SAVEDATA
                        // request.
                        com.zenmerix.@async.SmallPlayer vPlayerUpdated = (com.zenmerix.@async.SmallPlayer)aDispatch.m_Params[0];
                        if (PlayerDowID == vPlayerUpdated.w_w_w_id)
                        {
                            if (GamePlayed != null)
                            {
                                GamePlayed.text = vPlayerUpdated.nb_games.ToString();
                            }
                            SetKarma(vPlayerUpdated.karma);
                            ShowStats(MonoSingleton<DoWOnlineManager>.Instance.Lobby.Profiles[PlayerDowID].PlayerSaveData);
                        }
                    }
                    break;
                case CDDispatchId.GET_SAVEDATA:
                    {
                        // Param 0 is the success flag and param 1 the player id; a failed reply
                        // changes nothing, so the zeroed values from ClearStats stay.
                        bool vSuccess = (bool)aDispatch.m_Params[0];
                        if (vSuccess)
                        {
                            int vPlayerID = (int)aDispatch.m_Params[1];
                            if (PlayerDowID == vPlayerID)
                            {
                                ShowStats(MonoSingleton<DoWOnlineManager>.Instance.Lobby.Profiles[PlayerDowID].PlayerSaveData);
                                UpdateAchievementDisplay(MonoSingleton<DoWOnlineManager>.Instance.Lobby.Profiles[PlayerDowID].PlayerSaveData);
                            }
                        }
                    }
                    break;
                case CDDispatchId.GET_AVATAR:
                    {
                        bool vSuccess = (bool)aDispatch.m_Params[0];
                        if (vSuccess)
                        {
                            int vPlayerID = (int)aDispatch.m_Params[1];
                            if (PlayerDowID == vPlayerID)
                            {
                                // Param 2 carries the texture, and the placeholder is hidden only
                                // once it arrives.
                                Texture2D vTexture = (Texture2D)aDispatch.m_Params[2];
                                Avatar.texture = vTexture;
                                AvatarPlaceholder.SetActive(false);
                                Avatar.gameObject.SetActive(true);
                            }
                        }
                    }
                    break;
                default:
                    break;
            }
        }

        #endregion

        public void SetOfflinePlayer()
        {
            // Without a stored login the name label is hidden rather than left empty.
            if (MonoSingleton<Savegame>.Instance.GameDataExist("login"))
            {
                PlayerName.text = MonoSingleton<Savegame>.Instance.GetGameData<string>("login");
            }
            else
            {
                PlayerName.gameObject.SetActive(false);
            }

            // In offline we dont have access to any data in xml : we use the current achievement by default
            if (MonoSingleton<Savegame>.Instance.GameDataExist("CurrentAchivement"))
            {
                // retrieve the current achievement and init with it
                AchievementData vAchievementData = MonoSingleton<AchievementManager>.Instance.GetSelectedAchievementData();

                EAchievementCompletion vAchievementCompletion = vAchievementData.GetCompletion();

                // The completion value picks the colored title object: a completion that casts to
                // 2 shows AchievementTitleObj[2] and hides every other entry.
                int vColor = (int)vAchievementCompletion;
                for (int i = 0; i < AchievementTitleObj.Length; i++)
                {
                    AchievementTitleObj[i].SetActive(i == vColor);
                }
                AchievementTitle.text = LocalizationUtil.LocalizeString(ELocalizationSection.Profile, vAchievementData.m_Name);
            }
            else
            {
                // With no current achievement saved the title parent is hidden, though its text
                // still receives the offline label.
                AchievementTitleParent.SetActive(false);
                AchievementTitle.text = LocalizationUtil.LocalizeString(ELocalizationSection.Profile, "LABEL_PROFILE_OFFLINE");
            }
        }

        public void SetPlayer(com.zenmerix.Player player)
        {
            this.Player = player;
            // Defaults used when player is null: an empty name and karma 0, which SetKarma maps to
            // face 0.
            string playerName = string.Empty;
            float karma = 0.0f;

            if (player != null)
            {
                Debug.Log("PlayerDetails.SetPlayer(" + player.w_w_w_id + ")");
                m_CurrentPlayerId = player.w_w_w_id;
                // The favorite and ignore buttons are hidden when the panel shows the connected
                // player.
                EnableFavoriteIgnoreBtn(player.w_w_w_id != MonoSingleton<DoWOnlineManager>.Instance.Persistence.ConnectedPlayer.w_w_w_id);
                playerName = player.name;

                HackTotalGamePlayedOnline(player);

                karma = player.karma;
                // Assigning here runs UpdateCheckMarks through the property setter, before the
                // save-data request goes out.
                PlayerDowID = player.w_w_w_id;

                // Zeroed first so values from a previously shown player do not remain while
                // GET_SAVEDATA is pending.
                ClearStats();
                // request SaveData. PlayerDetails.ShowStats will be called when receiving GET_SAVEDATA
                MonoSingleton<CDCore>.Instance.BroadcastCommand(CDDispatchId.GET_SAVEDATA, new object[] { player });

                // set the current selected achievement as default showed on the popup : will be overwrite if GET_SAVEDATA is received
                if (PlayerDowID == MonoSingleton<DoWOnlineManager>.Instance.Persistence.ConnectedPlayer.w_w_w_id)
                {
                    OnAchievementUpdated();
                }
                // Runs after PlayerDowID is set, so a GET_AVATAR reply for this player passes the
                // id check in OnReport.
                SetAvatar(player);
            }

            PlayerName.text = playerName;
            SetKarma(karma);
        }

        // Bug with the game played stat : it is not correct on the client backup xml ans so it is not updated
        // Easy fix : for not updating it node per node, we can only fix it on MP based on login and Mp GamePlayed
        private void HackTotalGamePlayedOnline(com.zenmerix.Player player)
        {
            // ignore the current player
            if (player.w_w_w_id != MonoSingleton<DoWOnlineManager>.Instance.Persistence.ConnectedPlayer.w_w_w_id)
                return;

            bool vNeedToSave = false;
            // Raises the saved online games-played count to the largest of itself, the player's
            // nb_games and the saved games won: saved 10, nb_games 12 and won 15 give 15. The
            // count only ever grows and is saved only when it changed.
            int vGamePlayed = MonoSingleton<Savegame>.Instance.GetGameData<int>("ClassicGamesPlayedOnline");
            if (vGamePlayed < player.nb_games)
            {
                vGamePlayed = player.nb_games;
                vNeedToSave = true;
            }

            //current save file has also a game won bug
            int vGameWon = MonoSingleton<Savegame>.Instance.GetGameData<int>("GamesWon");
            if (vGamePlayed < vGameWon)
            {
                vGamePlayed = vGameWon;
                vNeedToSave = true;
            }

            // update if needed
            if (vNeedToSave)
            {
                MonoSingleton<Savegame>.Instance.SetGameData<int>("ClassicGamesPlayedOnline", vGamePlayed, SaveData.ESaveType.Both);
                MonoSingleton<Savegame>.Instance.Save(false);
            }

        }

        private void SetAvatar(com.zenmerix.Player player)
        {
            Debug.Log("PlayerDetails.SetAvatar()");
            if (player != null)
            {
                // Starts with the placeholder showing; the real image replaces it only from a
                // cached ProfileIcon here or from a later GET_AVATAR reply.
                Avatar.gameObject.SetActive(false);
                AvatarPlaceholder.SetActive(true);

                // A missing avatar or an empty image string leaves the placeholder in place.
                if (player.avatar != null && player.avatar.image != string.Empty)
                {
                    // A cached ProfileIcon is used directly; otherwise the request is broadcast
                    // and the answer arrives through OnReport.
                    if (MonoSingleton<DoWOnlineManager>.Instance.Lobby.Profiles[player.w_w_w_id].ProfileIcon == null)
                    {
                        // request Avatar. PlayerDetails.SetAvatar will be called when receiving GET_AVATAR
                        MonoSingleton<CDCore>.Instance.BroadcastCommand(CDDispatchId.GET_AVATAR, new object[] { player });
                    }
                    else
                    {
                        Avatar.texture = MonoSingleton<DoWOnlineManager>.Instance.Lobby.Profiles[player.w_w_w_id].ProfileIcon;
                        AvatarPlaceholder.SetActive(false);
                        Avatar.gameObject.SetActive(true);
                    }
                }
            }
        }

        public void ShowStats(SaveData aSaveData)
        {
            Debug.Log("PlayerDetails.ShowStats()");

            // Each stat is written only when its label exists and the save data holds its key; a
            // missing key keeps the value from ClearStats or an earlier call.
            if (PlayerTotalLoot != null && aSaveData.SavedObjects.ContainsKey("TotalLoot"))
            {
                PlayerTotalLoot.text = string.Format(LocalizationUtil.LocalizeString(ELocalizationSection.Profile, "LABEL_PROFILE_STATS_TOTALLOOT_NUMBER"), MonoSingleton<Savegame>.Instance.Get<int>("TotalLoot", aSaveData).ToString());
            }
            if (PlayerBulletFired != null && aSaveData.SavedObjects.ContainsKey("BulletsFired"))
            {
                PlayerBulletFired.text = MonoSingleton<Savegame>.Instance.Get<int>("BulletsFired", aSaveData).ToString();
            }
            if (PlayerBestLooteer != null && aSaveData.SavedObjects.ContainsKey("BestLooters"))
            {
                PlayerBestLooteer.text = MonoSingleton<Savegame>.Instance.Get<int>("BestLooters", aSaveData).ToString();
            }
            if (PlayerGunslinger != null && aSaveData.SavedObjects.ContainsKey("GunSliver"))
            {
                PlayerGunslinger.text = MonoSingleton<Savegame>.Instance.Get<int>("GunSliver", aSaveData).ToString();
            }
            if (PlayerTotalWin != null && aSaveData.SavedObjects.ContainsKey("GamesWon"))
            {
                PlayerTotalWin.text = MonoSingleton<Savegame>.Instance.Get<int>("GamesWon", aSaveData).ToString();
            }

            // Rank comes from the stored Player rather than aSaveData, so Player must be non-null
            // here; with the "#" format a score of 0 prints as an empty string.
            string rank = string.Format(LocalizationUtil.LocalizeString(ELocalizationSection.Profile, "LABEL_PROFILE_RANKING"), this.Player.rank_score.ToString("#"));
            if (PlayerRank != null)
            {
                PlayerRank.text = rank;
            }

            if (GamePlayed != null && aSaveData.SavedObjects.ContainsKey("ClassicGamesPlayedOnline"))
            {
                GamePlayed.text = MonoSingleton<Savegame>.Instance.Get<int>("ClassicGamesPlayedOnline", aSaveData).ToString();
            }
        }

        public void ClearStats()
        {
            Debug.Log("PlayerDetails.ClearStats()");

            if (PlayerTotalLoot != null)
            {
                // Total loot keeps its localized format filled with 0, whereas rank and games
                // played are blanked instead of zeroed.
                PlayerTotalLoot.text = string.Format(LocalizationUtil.LocalizeString(ELocalizationSection.Profile, "LABEL_PROFILE_STATS_TOTALLOOT_NUMBER"), 0);
            }
            if (PlayerBulletFired != null)
            {
                PlayerBulletFired.text = 0.ToString();
            }
            if (PlayerBestLooteer != null)
            {
                PlayerBestLooteer.text = 0.ToString();
            }
            if (PlayerGunslinger != null)
            {
                PlayerGunslinger.text = 0.ToString();
            }
            if (PlayerTotalWin != null)
            {
                PlayerTotalWin.text = 0.ToString();
            }
            if (PlayerRank != null)
            {
                PlayerRank.text = string.Empty;
            }
            if (GamePlayed != null)
            {
                GamePlayed.text = string.Empty;
            }
        }

        private void SetKarma(float karma)
        {
            // Karma falls into 20-point bands: 0 to 19 gives face 0, 45 gives 2, 100 or more is
            // capped at 4, and a negative value is raised to 0.
            int FaceMood = Mathf.FloorToInt(karma / 20.0f);

            if (FaceMood < 0)
            {
                FaceMood = 0;
            }
            if (FaceMood >= 5)
            {
                FaceMood = 4;
            }
            // Only the matching icon stays active; if KarmaIcons holds fewer entries than the
            // chosen face, none is shown.
            for (int i = 0; i < KarmaIcons.Length; i++)
            {
                KarmaIcons[i].SetActive(i == FaceMood);
            }
        }

        public void OnAddToFavoriteClick()
        {
            // Works as a toggle: a player absent from the friends list, or a null list, is added;
            // one already present is removed.
            List<com.zenmerix.IPlayer> list = MonoSingleton<DoWOnlineManager>.Instance.Lobby.Players.GetFriendsPlayers();
            if (list == null || list.Find((x) => x.w_w_w_id == PlayerDowID) == null)
                AddToFavorite(true);
            else
                AddToFavorite(false);
        }

        public void OnAddToIgnoreClick()
        {
            List<com.zenmerix.IPlayer> list = MonoSingleton<DoWOnlineManager>.Instance.Lobby.Players.GetIgnoredPlayers();
            // Same toggle logic as the favorite click, applied to the ignore list.
            if (list == null || list.Find((x) => x.w_w_w_id == PlayerDowID) == null)
                AddToIgnoreList(true);
            else
                AddToIgnoreList(false);
        }

        private void AddToFavorite(bool active)
        {
            List<com.zenmerix.IPlayer> list = MonoSingleton<DoWOnlineManager>.Instance.Lobby.Players.GetFriendsPlayers();
            bool playerIsFavorite = (list != null) && (list.Find((x) => x.w_w_w_id == PlayerDowID) != null);

            if (active && !playerIsFavorite)
            {
                // Adding a favorite first removes the player from the ignore list so the player
                // does not end up in both; AddToIgnoreList(false) never calls back into this
                // method, so there is no recursion.
                AddToIgnoreList(false);
                MonoSingleton<DoWOnlineManager>.Instance.Lobby.Players.AddToBuddyList(PlayerDowID);
            }
            else if (!active && playerIsFavorite)
            {
                MonoSingleton<DoWOnlineManager>.Instance.Lobby.Players.RemoveFromBuddyList(PlayerDowID);
            }
            // The check mark follows the requested state even when the lists already matched it.
            FavoriteCheck.SetActive(active);
        }

        private void AddToIgnoreList(bool ignore)
        {
            List<com.zenmerix.IPlayer> list = MonoSingleton<DoWOnlineManager>.Instance.Lobby.Players.GetIgnoredPlayers();
            bool playerIsIgnore = (list != null) && (list.Find((x) => x.w_w_w_id == PlayerDowID) != null);

            if (ignore && !playerIsIgnore)
            {
                // Mirror of AddToFavorite: ignoring first removes the favorite, and
                // AddToFavorite(false) never calls back here.
                AddToFavorite(false);
                MonoSingleton<DoWOnlineManager>.Instance.Lobby.Players.AddToIgnoreList(PlayerDowID);
            }
            else if (!ignore && playerIsIgnore)
            {
                MonoSingleton<DoWOnlineManager>.Instance.Lobby.Players.RemoveFromIgnoreList(PlayerDowID);
            }
            IgnoreCheck.SetActive(ignore);
        }

        private void UpdateCheckMarks()
        {
            // Each mark is skipped when its object is unassigned; a null list counts as not
            // containing the player.
            if (IgnoreCheck != null)
            {
                List<com.zenmerix.IPlayer> list = MonoSingleton<DoWOnlineManager>.Instance.Lobby.Players.GetIgnoredPlayers();
                bool playerIsIgnore = (list != null) && (list.Find((x) => x.w_w_w_id == PlayerDowID) != null);
                if (playerIsIgnore)
                {
                    IgnoreCheck.SetActive(true);
                }
                else
                {
                    IgnoreCheck.SetActive(false);
                }
            }
            if (FavoriteCheck != null)
            {
                List<com.zenmerix.IPlayer> list = MonoSingleton<DoWOnlineManager>.Instance.Lobby.Players.GetFriendsPlayers();
                bool playerIsFavorite = (list != null) && (list.Find((x) => x.w_w_w_id == PlayerDowID) != null);
                if (playerIsFavorite)
                {
                    FavoriteCheck.SetActive(true);
                }
                else
                {
                    FavoriteCheck.SetActive(false);
                }
            }
        }

        private void EnableFavoriteIgnoreBtn(bool aEnable)
        {
            if (m_FavoriteIgnoreContainer != null)
            {
                m_FavoriteIgnoreContainer.SetActive(aEnable);
            }
        }

        #region Achievement
        /// <summary>
        /// Reads the local save's game data, so it shows the connected player's selection whichever
        /// player the panel displays.
        /// </summary>
        private void OnAchievementUpdated()
        {
            UpdateAchievementDisplay(MonoSingleton<Savegame>.Instance.m_gameData);
        }

        public void UpdateAchievementDisplay(SaveData aData)
        {
            const int kNotInitialized = -1;

            // The lookup runs before the label check; with no selected achievement vColor stays
            // -1, which matches no index, so every colored title object is hidden.
            SelectedAchievementData vAchievementData = AchievementManager.GetSelectedAchievementData(aData);
            int vColor = kNotInitialized;

            // Without a title label nothing else is updated either, including the parent and the
            // colored objects.
            if (AchievementTitle == null)
                return;


            AchievementTitle.text = string.Empty;
            bool vNeedToBeActivated = (vAchievementData != null);
            if (vNeedToBeActivated)
            {
                AchievementTitle.text = vAchievementData.AchievementName;

                vColor = (int)vAchievementData.Completion;
            }

            // activate only if we have an achievement
            if (AchievementTitleParent != null)
                AchievementTitleParent.SetActive(vNeedToBeActivated);

            // In any case we set the good color
            for (int i = 0; i < AchievementTitleObj.Length; i++)
            {
                AchievementTitleObj[i].SetActive(i == vColor);
            }
        }
        #endregion
    }

    public class ScreenMatchMakingInfos
    {
        public com.zenmerix.IGameDetails Details;
        public bool PrivateGame;
        public string Password;
    }
}
