/*
 * Runs the end-of-game result sequence from a list of player entities. It waits for the
 * achievement screen to load, computes loot and total scores, records achievements and saved
 * profile stats, then animates players into ranked slots from last place to first. When every
 * player is in place, a second pass walks up from the bottom and applies the best-shot award. Each
 * awarded player is re-sorted and slid upward with DOTween sequences, and a final sort by total
 * score opens the winner popup. The callback chain advances the shared m_scores order and
 * m_currentPlayerIndex, and PlayerSlots indices are kept matching positions in m_scores.
 */
namespace com.garrarel.coltexpress {
    using UnityEngine;
    using System.Collections.Generic;

    using DG.Tweening;

    using BelmeZa;
    using System.Linq;
    using com.zenmerix;
    using System;
    using RentaBex.Common.Plugin.Utils;
    
    public class ResultScreen : UIScreen {
        /// <summary>
        /// Uniform scale applied to the rect that moves up, held during its slide and returned to 1
        /// at the end.
        /// </summary>
        public float scaleMutiplier = 1.2f;
        /// <summary>
        /// Duration of every slide in seconds; a move across several slots still uses this single
        /// duration.
        /// </summary>
        public float TimeToMoveOneSlot = 0.5f;
        /// <summary>
        /// Seconds spent scaling up at the start of a move and back down at its end. The scale-down
        /// is inserted at TimeToMoveOneSlot minus this value so both finish together.
        /// </summary>
        public float TimeScaleChange = 0.05f;

        /// <summary>
        /// Prefab path instantiated once per player in CreatePlayerRect.
        /// </summary>
        private const string PLAYER_RECT_PATH = "Screens/Menu/GameResult/PlayerRect";


        /// <summary>
        /// Slot index is the display rank, with slot 0 at the top.
        /// </summary>
        public List<PlayerSlot> PlayerSlots;
        public GameObject PlayerRect;
        public PopupWinner WinnerPopup;

        public GameObject PanelLocal;
        public GameObject PanelOnline;

        public CanvasGroup PlayButton;
        public CanvasGroup MenuRightBtn;
        public CanvasGroup MenuCenterBtn;

        /// <summary>
        /// Filled from the online winner's public profile data and handed to WinnerPopup; it stays
        /// empty if no matching response arrives.
        /// </summary>
        public string m_WinnerSelectedAchievement = string.Empty;
        public EAchievementCompletion m_WinnerSelectedAchievementCompletion = EAchievementCompletion.None;
        public PlayerDetails PlayerDetails;
        
        /// <summary>
        /// Reordered in place by each SortPlayers call; list order is the current rank order.
        /// </summary>
        private List<PlayerScore> m_scores = null;
        /// <summary>
        /// Player step in progress; it counts down from the last rank in both the entry pass and
        /// the best-shot pass.
        /// </summary>
        private int m_currentPlayerIndex;
        /// <summary>
        /// Position cycled by DisplayNextPlayerDetail; each pass resets it alongside
        /// m_currentPlayerIndex.
        /// </summary>
        private int m_DisplayedPlayerDetailIndex;
        /// <summary>
        /// Online id of the winner, used to filter public profile responses.
        /// </summary>
        private int m_WinnerId;
        private List<PlayerEntity> m_players;

        /// <summary>
        /// Expects a List&lt;PlayerEntity&gt;. On null or empty input it logs and returns before
        /// subscribing, so nothing is ever presented.
        /// </summary>
        public override void InitInfos(object aInfos) {
            base.InitInfos(aInfos);

            List<PlayerEntity> p_list = aInfos as List<PlayerEntity>;
            if (p_list == null) {
                Debug.LogError("ResultScreen::InitInfos - Cannot retrieve player list");
                return;
            }
            else if (p_list.Count == 0) {
                Debug.LogError("ResultScreen::InitInfos - No player in player list");
                return;
            }

            m_players = p_list;
            // Subscribing before requesting the achievement screen lets its load event reach
            // OnScreenLoaded.
            ScreenManager.OnScreenLoaded += OnScreenLoaded;
            MonoSingleton<Game>.Instance.ShowScreen(EScreen.AchievementScreen);
        }

        private void OnScreenLoaded(RData aData, UIScreen aScreen) {
            // Ignores loads of other screens. Unsubscribing on the match means presentation runs
            // only once.
            if (aData != EScreenMap.Value[EScreen.AchievementScreen].m_Screen) {
                return;
            }
            ScreenManager.OnScreenLoaded -= OnScreenLoaded;
            PresentPlayers(m_players);
        }
        
        #region Method
        /// <summary>
        /// Moves the rect at playerIndex up to newPosIndex and shifts every rect in between down
        /// one slot. For example, with playerIndex 3 and newPosIndex 1, rect 3 slides to slot 1's
        /// position, rect 2 to slot 3's position and rect 1 to slot 2's position, all starting
        /// together.
        /// </summary>
        public void MoveToPosition(int playerIndex, int newPosIndex) {
            Debug.Log("ResultScreen.MoveToPosition(playerIndex=" + playerIndex + ", newPosIndex=" + newPosIndex + ")");
            // When the player is already in place, the pass continues immediately and the glow
            // still plays.
            if (playerIndex == newPosIndex) {
                OnMoveToNewPos();
                OnAnimFinish(this.PlayerSlots[playerIndex].Player, newPosIndex);
                return;
            }

            // Both positions are read before any rect is removed from its slot.
            Vector3 p_startingPos = this.PlayerSlots[playerIndex].Player.transform.position;
            Vector3 p_endingPos = this.PlayerSlots[newPosIndex].Player.transform.position;

            // The slot stays empty until AddPlayerToSlot runs at the end of this rect's animation.
            ResultPlayerRect p_movedRect = this.PlayerSlots[playerIndex].RemovePlayer();
            // The new index is passed on before the slide starts.
            p_movedRect.UpdateToIndex(newPosIndex);

            Sequence p_sequence = AnimateToPosition(p_movedRect, newPosIndex, p_endingPos, this.TimeToMoveOneSlot, true);
            // Appended after the slot-assignment callback, so the glow plays once the rect sits in
            // its new slot.
            p_sequence.AppendCallback(delegate() {
                OnAnimFinish(p_movedRect, newPosIndex);
            });

            if (newPosIndex == 0) {
                p_movedRect.FXTrail.SetActive(true);
            }

            // Walks from the slot just above the start up to the target. The two position
            // variables shift each step, so each displaced rect takes the previous rect's old
            // position.
            for (int i = playerIndex - 1; i >= newPosIndex; i--) {
                p_endingPos = p_startingPos;
                p_startingPos = this.PlayerSlots[i].Player.transform.position;

                ResultPlayerRect p_playerRect = this.PlayerSlots[i].RemovePlayer();
                p_playerRect.UpdateToIndex(i + 1);
                // Inserting at time 0 makes displaced rects slide at the same time as the mover.
                // Because they are nested in the same sequence, OnComplete waits for all of them.
                p_sequence.Insert(0, AnimateToPosition(p_playerRect, i + 1, p_endingPos, this.TimeToMoveOneSlot, false));
            }

            // Continues the best-shot pass at the same index, which now holds a displaced player.
            p_sequence.OnComplete(OnMoveToNewPos);
            
            // Draws the mover above the rects it passes.
            p_movedRect.transform.SetAsLastSibling();
        }


        private void OnAnimFinish(ResultPlayerRect player, int index) {
            Debug.Log("ResultScreen.OnAnimFinish(index=" + index + ")");
            // Hides the trail that MoveToPosition shows for moves to slot 0.
            player.FXTrail.SetActive(false);

            // Deactivating before activating makes the glow object re-enable even if it was
            // already active.
            if (index == 0) {
                player.FX_GlowFirst.SetActive(false);
                player.FX_GlowFirst.SetActive(true);
            }
            else {
                player.FX_GlowOthers.SetActive(false);
                player.FX_GlowOthers.SetActive(true);
            }
        }

        /// <summary>
        /// Builds a sequence that moves the rect to pos over duration. When scale is set, it joins
        /// a scale-up at the start and inserts a scale-down timed to end with the move. A final
        /// callback places the rect in slot newIndex.
        /// </summary>
        private Sequence AnimateToPosition(ResultPlayerRect rect, int newIndex, Vector3 pos, float duration, bool scale) {
            Debug.Log("ResultScreen.AnimateToPosition(newIndex=" + newIndex + ")");
            Sequence p_sequence = DOTween.Sequence();
            p_sequence.Append(rect.transform.DOMove(pos, duration));

            if(scale) {
                p_sequence.Join(rect.transform.DOScale(new Vector3(scaleMutiplier, scaleMutiplier, scaleMutiplier), this.TimeScaleChange));
                p_sequence.Insert(duration - this.TimeScaleChange, rect.transform.DOScale(Vector3.one, this.TimeScaleChange));
            }
            
            // Adding at the end the player in the slot
            p_sequence.AppendCallback(delegate() {
                AddPlayerToSlot(newIndex, rect);
            });

            return p_sequence;
        }

        private void AddPlayerToSlot(int slot, ResultPlayerRect player) {
            Debug.Log("ResultScreen.AddPlayerToSlot(slot=" + slot + ")");
            // An occupied slot is only warned about; its reference is overwritten.
            if (this.PlayerSlots[slot].HasPlayer) {
                Debug.LogWarning("Slot already has a player in the giving slot. Replacing it");
            }

            this.PlayerSlots[slot].SetPlayer(player);
        }

        /// <summary>
        /// Wraps the index around the player count. With 4 players, index 0 and increment -1 gives
        /// 3, and index 3 and increment +1 gives 0. With one player it does nothing.
        /// </summary>
        public void DisplayNextPlayerDetail(int aIncrement) {
            if (MonoSingleton<Game>.Instance.Setup.NumberOfPlayers > 1) {
                m_DisplayedPlayerDetailIndex += aIncrement;
                if (m_DisplayedPlayerDetailIndex < 0) {
                    m_DisplayedPlayerDetailIndex = MonoSingleton<Game>.Instance.Setup.NumberOfPlayers - 1;
                }
                if (m_DisplayedPlayerDetailIndex >= MonoSingleton<Game>.Instance.Setup.NumberOfPlayers) {
                    m_DisplayedPlayerDetailIndex = 0;
                }
                // Reads the player from the rect currently in that slot.
                SetPlayerDetails(PlayerSlots[m_DisplayedPlayerDetailIndex].m_playerRect.m_player);
            }
        }

        /// <summary>
        /// Passed to each rect as its callback in CreatePlayerRect.
        /// </summary>
        public void ChangePlayerDetail(Player aPlayer) {
            SetPlayerDetails(aPlayer);
        }
        #endregion

        #region Step 1 - Display Dummies rect as cute as possible

        /// <summary>
        /// ComputeScores must run before CheckAchievement and UpdateSaveProfileScore, since both
        /// read m_scores and sort it with best-shot totals.
        /// </summary>
        public void PresentPlayers(List<PlayerEntity> players) {
            Debug.Log("ResultScreen.PresentPlayers()");

            UpdateUI();

            ComputeScores(players);
            
            CheckAchievement();  // AchievementManager Call in Result screen should be set before saving the game
            UpdateSaveProfileScore();
            
            // Subscribed before GetPlayerGameData is requested, so the winner's response can be
            // handled.
            MonoSingleton<DoWAccountManager>.Instance.OnGetPublicProfileGameData += DoWAccountManager_OnGetPublicProfileGameData;

            if (MonoSingleton<Game>.Instance.Setup.IsOnline) {
                // m_scores[0] here is the total-score leader, because UpdateSaveProfileScore just
                // sorted with includeBestShot true.
                m_WinnerId = MonoSingleton<Game>.Instance.Setup.DowPlayers[m_scores[0].Player.Data.Character].w_w_w_id;
                MonoSingleton<DoWAccountManager>.Instance.GetPlayerGameData(m_WinnerId);
                WinnerPopup.Setup(MonoSingleton<Game>.Instance.Setup.DowPlayers[m_scores[0].Player.Data.Character]);
            }

            // Re-sorts without best-shot totals so the entry pass shows players in loot order; no
            // player has IsUsingTotalScore set yet.
            SortPlayers(false);

            // Presentation starts from the last rank and works upward.
            m_currentPlayerIndex = this.m_scores.Count - 1;
            m_DisplayedPlayerDetailIndex = m_currentPlayerIndex;
            PresentCurrentPlayer();

            if (MonoSingleton<Game>.Instance.Setup.IsOnline && MonoSingleton<DoWOnlineManager>.Instance.Lobby.Gameplay.IsLocalPlayer) {
                // Scores are reported as pairs of local id and total score.
                List<Tuple<int, int>> p_scores = this.m_scores.ConvertAll<Tuple<int, int>>(delegate(PlayerScore ow) {
                    return new Tuple<int, int>(ow.Player.PlayerLocalId, ow.TotalScore);
                });
                MonoSingleton<DoWOnlineManager>.Instance.Lobby.Gameplay.GameOver(p_scores);
            }
            
            if (MonoSingleton<Game>.Instance.Setup.IsOnline && MonoSingleton<DoWOnlineManager>.Instance.Lobby.Gameplay.Persistence.ConnectedPlayer != null) {
				this.PlayerDetails.SetPlayer(MonoSingleton<DoWOnlineManager>.Instance.Lobby.Gameplay.Persistence.ConnectedPlayer);
			}
        }

        /// <summary>
        /// Switches between the local and online panels. Online mode shows only the center menu
        /// button; local mode shows Play and the right menu button.
        /// </summary>
        private void UpdateUI() {
            Debug.Log("ResultScreen.UpdateUI()");
            bool isOnline = MonoSingleton<Game>.Instance.Setup.IsOnline;

            PanelLocal.SetActive(!isOnline);
            PanelOnline.SetActive(isOnline);

            PlayButton.gameObject.SetActive(!isOnline);
            MenuCenterBtn.gameObject.SetActive(isOnline);
            MenuRightBtn.gameObject.SetActive(!isOnline);
        }

        private void PresentCurrentPlayer() {
            Debug.Log("ResultScreen.PresentCurrentPlayer()");

            // Each call creates a new rect for the player at the current rank.
            ResultPlayerRect p_currentPlayer = CreatePlayerRect(this.m_scores[m_currentPlayerIndex]);

            if (this.PlayerSlots.Count <= this.m_currentPlayerIndex) {
                Debug.LogError("PresentCurrentPlayer - No slot for player");
            }
            this.PlayerSlots[this.m_currentPlayerIndex].SetPlayer(p_currentPlayer);

            p_currentPlayer.OnAnimationCompleted += OnSlotAnimationCompleted;
            // The slot index and the best-looter flag select the entry animation.
            p_currentPlayer.PlayAnim(this.m_currentPlayerIndex, this.m_scores[this.m_currentPlayerIndex].IsBestLooter);
            
            MonoSingleton<SoundManager>.Instance.PlaySound("SFX_Result_Character_in", null);     
        }

        /// <summary>
        /// After the rect at index 0 finishes, the index resets to the bottom and the best-shot
        /// pass begins; otherwise the next higher rank is presented.
        /// </summary>
        private void OnSlotAnimationCompleted() {
            Debug.Log("ResultScreen.OnSlotAnimationCompleted()");
            // Clearing the delegate
            PlayerSlots[m_currentPlayerIndex].Player.OnAnimationCompleted -= OnSlotAnimationCompleted;

            this.m_currentPlayerIndex--;

            // If there is no more player to show the next step can occur
            if (this.m_currentPlayerIndex < 0) {
                this.m_currentPlayerIndex = this.m_scores.Count - 1;
                m_DisplayedPlayerDetailIndex = m_currentPlayerIndex;
                TryAwardBestShotToCurrent();
            }
            else {
                PresentCurrentPlayer();
            }
        }
        
        /// <summary>
        /// Create a ResultPlayerRect based on the givinh PlayerScore
        /// </summary>
        private ResultPlayerRect CreatePlayerRect(PlayerScore score) {
            Debug.Log("ResultScreen.CreatePlayerRect(PlayerLocalId=" + score.Player.PlayerLocalId + ")");
            // Instantiates a fresh copy of the prefab and hands it ChangePlayerDetail as its
            // callback.
            GameObject dummyGO = UnityEngine.Object.Instantiate(RData.FromPath(PLAYER_RECT_PATH, typeof(GameObject)).target) as GameObject;
            ResultPlayerRect dummy = dummyGO.GetComponent<ResultPlayerRect>();
            dummy.SetPlayer(score.Player, score.LootScore, score.TotalScore, ChangePlayerDetail);
            return dummy;
        }
        #endregion

        #region Step 2 - Award best shoot   

        /// <summary>
        /// Award best shot to the current player or move on to the next one
        /// </summary>
        private void TryAwardBestShotToCurrent() {
            Debug.Log("ResultScreen.TryAwardBestShotToCurrent()");
            // Stops the chain when the index is out of range.
            if (m_currentPlayerIndex < 0 || m_currentPlayerIndex >= m_scores.Count) {
                Debug.Log("TryAwardBestShotToCurrent() - m_currentPlayerIndex=" + m_currentPlayerIndex);
                return;
            }

            // Skips players without the award and players already awarded. When a moved player's
            // old index is rechecked, it holds the displaced player, or the same player if no move
            // happened, and that player is then skipped.
            if (!this.m_scores[this.m_currentPlayerIndex].IsBestShooter || this.m_scores[this.m_currentPlayerIndex].IsUsingTotalScore) {
                TryAwardBestShotToNext();
            }
            else {
                // Set before the animation so the next SortPlayers ranks this player by total
                // score and a later check at this index skips them.
                this.m_scores[this.m_currentPlayerIndex].IsUsingTotalScore = true;     
                this.PlayerSlots[this.m_currentPlayerIndex].Player.OnBestShotAnimCompleted += OnBestShotAnimEnded;
                this.PlayerSlots[this.m_currentPlayerIndex].Player.PlayBestShotAnim();
            }
        }

        private void TryAwardBestShotToNext() {
            // Moves one rank up; passing index 0 ends the pass.
            m_currentPlayerIndex--;
            m_DisplayedPlayerDetailIndex = m_currentPlayerIndex;
            Debug.Log("ResultScreen.TryAwardBestShotToNext(m_currentPlayerIndex=" + m_currentPlayerIndex + ")");
            if (m_currentPlayerIndex < 0) {
                // The final sort uses total scores for everyone, making m_scores[0] the winner
                // shown in the popup.
                SortPlayers(true);

                WinnerPopup.transform.SetAsLastSibling ();
                // Passes the winner's character, the profile achievement (empty if none arrived)
                // and the current details avatar texture.
                WinnerPopup.Activate(m_scores[0].Player.Controller.Character, m_WinnerSelectedAchievement, m_WinnerSelectedAchievementCompletion, this.PlayerDetails.Avatar.texture);
            }
            else {
                TryAwardBestShotToCurrent();
            }
        }

        /// <summary>
        /// Event handler when the Best Shot award animation is ended
        /// </summary>
        private void OnBestShotAnimEnded() {
            // The score is captured before sorting, and the player's new index is found by
            // PlayerLocalId. For example, with loot scores A 900, B 700 and C 600 at index 2, if
            // C's total is 1600, the sort puts C first and MoveToPosition(2, 0) follows.
            Debug.Log("ResultScreen.OnBestShotAnimEnded()");
            // Clearing the delegate
            this.PlayerSlots[m_currentPlayerIndex].Player.OnBestShotAnimCompleted -= OnBestShotAnimEnded;

            // Saving the result				
            PlayerScore p_score = this.m_scores[m_currentPlayerIndex];

            SortPlayers(false);

            // After sorting the player, pos is changed. We need to check the new pos
            int p_newPosFromIndex = this.m_scores.FindIndex(delegate(PlayerScore s) { return s.Player.PlayerLocalId == p_score.Player.PlayerLocalId; });

            // Moving player to its new pos (or ending if already at right pos)
            MoveToPosition(m_currentPlayerIndex, p_newPosFromIndex);
        }

        /// <summary>
        /// Event handler when the player ended moving to its new position
        /// </summary>
        private void OnMoveToNewPos() {
            Debug.Log("ResultScreen.OnMoveToNewPos()");

            // We loop
            TryAwardBestShotToCurrent();
        }
        #endregion

        #region Compute score
        /// <summary>
        /// LootScore and TotalScore come from GetTotalLootValue called with false and with true.
        /// IsBestShooter copies the player's best-shot award flag.
        /// </summary>
        private void ComputeScores(List<PlayerEntity> players) {
            Debug.Log("ResultScreen.ComputeScores()");
            this.m_scores = new List<PlayerScore>(players.Count);

            for (int i = 0; i < players.Count; i++) {
                PlayerScore score = new PlayerScore();
                PlayerEntity p_player = players[i];
                score.Player = p_player;
                score.LootScore = p_player.GetTotalLootValue(false);
                score.TotalScore = p_player.GetTotalLootValue(true);
                score.IsBestShooter = p_player.Data.HasBestShotAward;
                this.m_scores.Add(score);
            }

            FindBestLooter();
        }

        /// <summary>
        /// After a descending loot sort, every player whose loot is not below the running maximum
        /// is flagged, so ties at the top all become best looters. Loots of 500, 500 and 300 flag
        /// the first two, and all-zero loots flag everyone.
        /// </summary>
        private void FindBestLooter() {
            Debug.Log("ResultScreen.FindBestLooter()");

            // We order by Loot score
            this.m_scores = (from x in m_scores orderby x.LootScore descending select x).ToList<PlayerScore>();

            // The one in first position is best looter
            int p_loot = 0;
            for (int i = 0; i < this.m_scores.Count; i++) {
                this.m_scores[i].IsBestLooter = false;
                if (this.m_scores[i].LootScore < p_loot) {
                    continue;
                }
                this.m_scores[i].IsBestLooter = true;
                p_loot = m_scores[i].LootScore;
            }
        }

        /// <summary>
        /// Ranks by score, using total score when includeBestShot is set or the player is already
        /// awarded and loot otherwise. Ties are then broken by award holders first, fewer times
        /// shot, more briefcases, more gems, more pouches and a higher pouch value sum.
        /// </summary>
        private void SortPlayers(bool includeBestShot) {
            Debug.Log("ResultScreen.SortPlayers(includeBestShot=" + includeBestShot + ")");
            this.m_scores = (from x in this.m_scores orderby (includeBestShot || x.IsUsingTotalScore ? x.TotalScore : x.LootScore) descending, x.Player.Data.HasBestShotAward descending, x.Player.Data.NumberOfTimeShot ascending, (from l in x.Player.Data.Loots where l.LootType == ELootType.Briefcase select l).Count() descending, (from l in x.Player.Data.Loots where l.LootType == ELootType.Gem select l).Count() descending, (from l in x.Player.Data.Loots where l.LootType == ELootType.Pouch select l).Count() descending, (from l in x.Player.Data.Loots.FindAll(l => l.LootType == ELootType.Pouch) select l.LootValue).Sum() descending select x).ToList<PlayerScore>();
        }

        /// <summary>
        /// Mutable per-player record. IsUsingTotalScore marks that the best-shot bonus has been
        /// applied in the presentation.
        /// </summary>
        class PlayerScore {
            public Player Player;
            public int LootScore;
            public int TotalScore;
            public bool IsBestLooter;
            public bool IsBestShooter;
            public bool IsUsingTotalScore;
        }
        #endregion
        
        public void QuitToMenu() {
            // Only the local player opens the lobby view, but JoinLobby is called in every mode.
            if (MonoSingleton<Game>.Instance.Setup.IsOnline && MonoSingleton<DoWOnlineManager>.Instance.Lobby.Gameplay.IsLocalPlayer) {
                MonoSingleton<DoWOnlineManager>.Instance.Lobby.Gameplay.ShowLobbyView();
            }

            MonoSingleton<DoWOnlineManager>.Instance.Lobby.Gameplay.JoinLobby();
            // Stops the winner's character music based on the current m_scores order.
            MonoSingleton<SoundManager>.Instance.StopMusicCharacter(this.m_scores[0].Player.Controller.Character);
            MonoSingleton<Game>.Instance.HideScreen(EScreen.ResultScreen);
            MonoSingleton<Game>.Instance.HideScreen(EScreen.AchievementScreen);
            MonoSingleton<Game>.Instance.QuitGame(EEndGameReason.QuitResultScreen, EScreen.MainMenuScreen, false,null);
        }

        public void RestartGame() {
            // Stops the music of whoever is first in m_scores before hiding both screens and
            // retrying.
            MonoSingleton<SoundManager>.Instance.StopMusicCharacter(this.m_scores[0].Player.Controller.Character);
            MonoSingleton<Game>.Instance.HideScreen(EScreen.ResultScreen);
            MonoSingleton<Game>.Instance.HideScreen(EScreen.AchievementScreen);
            MonoSingleton<Game>.Instance.Retry(EEndGameReason.RetryResultScreen);
        }

        private void CheckAchievement() {
            Debug.Log("ResultScreen.CheckAchievement()");
            // Sorts with totals, then stores the first human player's total score and one-based
            // rank in Game. With no human player, Score and Rank stay unchanged.
            SortPlayers(true);
            for(int i=0; i< m_scores.Count; ++i) {
                if (m_scores[i].Player.IntelligenceLevel != EPlayerIntelligenceLevel.Human) {
                    continue;
                }
                MonoSingleton<Game>.Instance.Score = m_scores[i].TotalScore;
                MonoSingleton<Game>.Instance.Rank = i + 1;
                break;
            }

            Player p_winner = m_scores[0].Player;
            // Achievements are granted only when the winner is human.
            if (p_winner.IntelligenceLevel != EPlayerIntelligenceLevel.Human) {
                return;
            }

            switch(p_winner.Controller.Character) {
                case ECharacter.Belle:
                    BelmeZa.MonoSingleton<AchievementManager>.Instance.Complete(EAchievement.Charmer, true);
                    break;
                case ECharacter.Cheyenne:
                    BelmeZa.MonoSingleton<AchievementManager>.Instance.Complete(EAchievement.Pickpocket, true);
                    break;
                case ECharacter.Django:
                    BelmeZa.MonoSingleton<AchievementManager>.Instance.Complete(EAchievement.Power_Shooter, true);
                    break;
                case ECharacter.Doc:
                    BelmeZa.MonoSingleton<AchievementManager>.Instance.Complete(EAchievement.Opportunist, true);
                    break;
                case ECharacter.Ghost:
                    BelmeZa.MonoSingleton<AchievementManager>.Instance.Complete(EAchievement.Invisible_Man, true);
                    break;
                case ECharacter.Tuco:
                    BelmeZa.MonoSingleton<AchievementManager>.Instance.Complete(EAchievement.Roof_Piercer, true);
                    break;
            }

            // Zero or fewer times shot earns Untouchable.
            if (p_winner.Data.NumberOfTimeShot <= 0) {
                BelmeZa.MonoSingleton<AchievementManager>.Instance.Complete(EAchievement.Untouchable, true);
            }
        }

        private void SetPlayerDetails(Player player) {
            // Offline mode leaves the details panel unchanged.
            if (!MonoSingleton<Game>.Instance.Setup.IsOnline) {
                return;
            }
            Debug.Log("ResultScreen.SetPlayerDetails(Character=" + player.Controller.Character + ")");
            // Maps the character to its online player entry in the setup.
            com.zenmerix.Player p_player = MonoSingleton<Game>.Instance.Setup.DowPlayers[player.Controller.Character];
			this.PlayerDetails.SetPlayer(p_player);
        }

        private void UpdateSaveProfileScore() {
            Debug.Log("ResultScreen.UpdateSaveProfileScore()");
            // Sorts with totals so that index 0 is the winner.
            SortPlayers(true);
            PlayerScore p_winner = m_scores[0];
            PlayerScore p_bestPlayerScore = new PlayerScore();
            bool p_isWinner = false;

            int i = 0;
            while (i < m_scores.Count) {
                // Finds the entry for the locally selected character; p_isWinner is true only if
                // that entry is first.
                if (m_scores[i].Player.Controller.Character == MonoSingleton<Game>.Instance.Setup.SelectedCharacter) {
                    p_bestPlayerScore = m_scores[i];
                    p_isWinner = (i == 0 ? true : false);
                    break;
                } 

                i++;
            }
            bool isOnline = MonoSingleton<Game>.Instance.Setup.IsOnline;
            if (isOnline) {
                int totalLoot = MonoSingleton<Savegame>.Instance.GetGameData<int>("TotalLoot");
                // Adds loot plus 1000 for a best shooter, so a loot of 800 with the award adds
                // 1800.
                MonoSingleton<Savegame>.Instance.SetGameData<int>("TotalLoot", totalLoot + p_bestPlayerScore.LootScore + (p_bestPlayerScore.IsBestShooter ? 1000 : 0), SaveData.ESaveType.Server);
                if (p_bestPlayerScore.IsBestShooter) {
                    int p_gunSliver = MonoSingleton<Savegame>.Instance.GetGameData<int>("GunSliver");
                    MonoSingleton<Savegame>.Instance.SetGameData<int>("GunSliver", p_gunSliver + 1, SaveData.ESaveType.Server);
                }
                if (p_isWinner) {
                    int p_gamesWon = MonoSingleton<Savegame>.Instance.GetGameData<int>("GamesWon");
                    MonoSingleton<Savegame>.Instance.SetGameData<int>("GamesWon", p_gamesWon + 1, SaveData.ESaveType.Server);
                }
                int p_bulletsFired = MonoSingleton<Savegame>.Instance.GetGameData<int>("BulletsFired");
                MonoSingleton<Savegame>.Instance.SetGameData<int>("BulletsFired", p_bulletsFired + p_bestPlayerScore.Player.Data.BulletsFired, SaveData.ESaveType.Server);
                if (p_bestPlayerScore.IsBestLooter) {
                    int p_bestLooters = MonoSingleton<Savegame>.Instance.GetGameData<int>("BestLooters");
                    MonoSingleton<Savegame>.Instance.SetGameData<int>("BestLooters", p_bestLooters + 1, SaveData.ESaveType.Server);
                }
                // The invite notification setting is created as true only if it does not exist
                // yet.
                if (!MonoSingleton<Savegame>.Instance.SettingExist("InviteNotification")) {
                    MonoSingleton<Savegame>.Instance.SetSetting<bool>("InviteNotification", true);
                }
                MonoSingleton<Savegame>.Instance.Save(false);
                // Pushes the updated game data to the lobby with the connected player's id.
                MonoSingleton<DoWOnlineManager>.Instance.Lobby.DoWAccountManager_OnGetProfileGameData(true, MonoSingleton<Savegame>.Instance.m_gameData, MonoSingleton<DoWOnlineManager>.Instance.Persistence.ConnectedPlayer.w_w_w_id);
            }
        }

        private void DoWAccountManager_OnGetPublicProfileGameData(bool aSucess, SaveData aData, int aID) {
            // Responses for other ids are ignored and keep the handler subscribed. A match
            // unsubscribes, clears the previous values and then copies the selected achievement if
            // the data has one.
            if (m_WinnerId != aID) {
                return;
            }

			MonoSingleton<DoWAccountManager>.Instance.OnGetPublicProfileGameData -= DoWAccountManager_OnGetPublicProfileGameData;
            m_WinnerSelectedAchievement = string.Empty;
            m_WinnerSelectedAchievementCompletion = EAchievementCompletion.None;

			SelectedAchievementData p_selectedAchievement = AchievementManager.GetSelectedAchievementData(aData);
            if (p_selectedAchievement == null) {
				return;
            }
			m_WinnerSelectedAchievement = p_selectedAchievement.AchievementName;
			m_WinnerSelectedAchievementCompletion = p_selectedAchievement.Completion;
        }
    }
}
