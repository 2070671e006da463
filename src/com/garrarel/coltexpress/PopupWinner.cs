/*
 * Shows the winner popup at the end of a game. Activate picks the winner's portrait and character
 * music, replaces the name with the online player's name when online, sets the chapter label in
 * Story mode, and starts the "WinnerIn" animation. Setup fills the avatar picture from the lobby
 * profile cache, or asks CDCore for it and then waits for a GET_AVATAR report with a matching id.
 * A mouse release while the popup is active calls GoAway, which plays "WinnerOut" and broadcasts
 * RESULT_WINNERPOPUP_CLOSE so the online results rows can animate their points.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using BelmeZa;
using TMPro;
using PlayRealDTO;
using UnityEngine;
using UnityEngine.UI;

namespace com.garrarel.coltexpress
{
    public class PopupWinner : UnityBehaviour, ICDReportListener
    {
        //=============================================================================
        // Datas
        //=============================================================================
        #region Datas
        public TextMeshProUGUI PlayerName;
        public TextMeshProUGUI ChapterText;
        public TextMeshProUGUI m_SelectedAchievementText;
        public ImageIgloo m_SelectedAchievementImage;
        public GameObject PlayerNoAvatarParent;
        public GameObject PlayerAvatarParent;
        public RawImage PlayerAvatar;
        public GameObject PortraitBelle;
        public GameObject PortraitCheyenne;
        public GameObject PortraitDjango;
        public GameObject PortraitDoc;
        public GameObject PortraitGhost;
        public GameObject PortraitTuco;
        public GameObject PlayerPoint;
        /// <summary>
        /// Set only after the WinnerIn trigger fires and cleared by GoAway; it guards click
        /// handling in Update.
        /// </summary>
        private bool m_isActive;
        
        /// <summary>
        /// Id used to match avatar replies, since GET_AVATAR reports may be for other players.
        /// </summary>
        private int _Player_WWW_ID;

        private bool m_hideOnClick = true;

        #endregion

        #region Properties

        public bool HideOnClick
        {
            get { return m_hideOnClick; }
            set { m_hideOnClick = value; }
        }
        #endregion

        #region MonoBehaviour Methods
        public void Update()
        {
            // Clicks are ignored while the popup is inactive or when HideOnClick is false.
            if (m_isActive && Input.GetMouseButtonUp(0) && HideOnClick)
            {
                GoAway();
            }
        }
        public void OnDestroy()
        {
            // Music is stopped here because ActivateRightAvatar starts the character music.
            MonoSingleton<SoundManager>.Instance.StopAllMusicCharacter();
            UnregisterEvents();
            base.OnDestroy();
        }

        #endregion

        #region ICDReportListener

        private void RegisterEvents()
        {
            MonoSingleton<CDCore>.Instance.Register(this);
        }

        private void UnregisterEvents()
        {
            // Unregistering is skipped when CDCore no longer exists.
            if (MonoSingleton<CDCore>.IsInstantiated)
            {
                MonoSingleton<CDCore>.Instance.Unregister(this);
            }
        }

        public void OnReport(CDDispatch aDispatch)
        {
            var id = aDispatch.m_DispatchID;
            switch (id)
            {
                case CDDispatchId.GET_AVATAR:
                    // The parameters are expected in this order: success flag, player id, then the
                    // texture.
                    bool success = (bool)aDispatch.m_Params[0];
                    if (success)
                    {
                        int www_id = (int)aDispatch.m_Params[1];
                        // check if player_id is for this guy
                        if (_Player_WWW_ID == www_id)
                        {
                            ActivateAvatarParent(aActivate: true);
                            
                            Texture2D icon = aDispatch.m_Params[2] as Texture2D;
                            PlayerAvatar.texture = icon;
                        }
                    }
                    break;
            }
        }

        #endregion

        public void Setup(com.zenmerix.Player player)
        {
            // Setup is what registers for reports, so avatar replies are only received after it
            // has been called.
            RegisterEvents();
            
            _Player_WWW_ID = player.w_w_w_id;
            var inMemory = MonoSingleton<DoWOnlineManager>.Instance.Lobby.Profiles.ContainsKey(_Player_WWW_ID);
            var isIconAvailable = inMemory && MonoSingleton<DoWOnlineManager>.Instance.Lobby.Profiles[_Player_WWW_ID].ProfileIcon != null;

            // The cached icon is used only when the profile is in memory and has an icon;
            // otherwise a request is broadcast and the no-avatar view stays up until a reply
            // arrives.
            var moveIn = inMemory && isIconAvailable;

            ActivateAvatarParent(aActivate: moveIn);
            if (moveIn == true)
            {
                PlayerAvatar.texture = MonoSingleton<DoWOnlineManager>.Instance.Lobby.Profiles[_Player_WWW_ID].ProfileIcon;
            }
            else
            {
                MonoSingleton<CDCore>.Instance.BroadcastCommand(CDDispatchId.GET_AVATAR, player);
            }
        }

        private void ActivateAvatarParent(bool aActivate)
        {
            PlayerNoAvatarParent.SetActive(aActivate == false);
            PlayerAvatarParent.SetActive(aActivate);
        }

        public void Activate(
            ECharacter aCharacter,
            string aWinnerAchievement,
            EAchievementCompletion aWinnerCompletion,
            Texture aAvatar)
        {
            PlayerPoint.SetActive(MonoSingleton<Game>.Instance.Setup.IsOnline);
            
            ActivateRightAvatar(aCharacter);

            // This runs after ActivateRightAvatar so that, online, the player's name overwrites
            // the localized character name.
            SetupOnlineAvatar(aCharacter);
            
            if (ChapterText != null && MonoSingleton<Game>.Instance.Setup.GameMode == EGameMode.Story)
            {
                ChapterText.text = LocalizationUtil.LocalizeString(ELocalizationSection.StoryGeneral, "LABEL_STORY_CHAPTER")
                                             + " " + (MonoSingleton<Game>.Instance.Setup.CurrentChapterIndex + 1).ToString("#");
            }
            
            Animator animator = GetComponent<Animator>();
            if (animator == null)
            {
                Debug.LogError("No animator found. Cannot display winner screen");
                // Without an Animator the popup is not activated and m_isActive stays false, so
                // clicks will not call GoAway.
                return;
            }
            
            gameObject.SetActive(true);
            animator.SetTrigger("WinnerIn");
            m_isActive = true;
     
            UpdateSelectedAchievement(aWinnerAchievement, aWinnerCompletion);
        }

        private void UpdateSelectedAchievement(string aAchievement, EAchievementCompletion aCompletion)
        {
            // The achievement block is hidden offline or when no achievement text is given.
            bool isShowed = aAchievement != string.Empty && MonoSingleton<Game>.Instance.Setup.IsOnline;

            m_SelectedAchievementText.transform.parent.gameObject.SetActive(isShowed);
            if (isShowed == true)
            {
                m_SelectedAchievementText.text = aAchievement;
                // Completion values other than these three leave the current sprite unchanged.
                switch (aCompletion)
                {
                    case EAchievementCompletion.Bronze:
                        m_SelectedAchievementImage.ChangeSprite("IMG_UI_Illus_Leaderboards_Bronze");
                        break;
                    case EAchievementCompletion.Silver:
                        m_SelectedAchievementImage.ChangeSprite("IMG_UI_Illus_Leaderboards_Silver");
                        break;
                    case EAchievementCompletion.Gold:
                        m_SelectedAchievementImage.ChangeSprite("IMG_UI_Illus_Leaderboards");
                        break;
                }
            }
        }
        
        public void GoAway()
        {
            Animator animator = GetComponent<Animator>();
            animator.SetTrigger("WinnerOut");
            m_isActive = false;

            // ResultPlayerRect listens for this report to start its points animation in online
            // games.
            MonoSingleton<CDCore>.Instance.BroadcastReport(CDDispatchId.RESULT_WINNERPOPUP_CLOSE);
        }

        private IEnumerator StartCoroutineGoAway()
        {
            yield return new WaitForSeconds(3);
            GoAway();
        }

        private void ActivateRightAvatar(ECharacter character)
        {
            DeactivateAllAvatar();
            PlayerName.text = LocalizationUtil.LocalizeCharacterName(character);

            switch (character)
            {
                case ECharacter.Cheyenne:
                    PortraitCheyenne.SetActive(true);
                    break;
                case ECharacter.Ghost:
                    PortraitGhost.SetActive(true);
                    break;
                case ECharacter.Django:
                    PortraitDjango.SetActive(true);
                    break;
                case ECharacter.Tuco:
                    PortraitTuco.SetActive(true);
                    break;
                case ECharacter.Belle:
                    PortraitBelle.SetActive(true);
                    break;
                case ECharacter.Doc:
                    PortraitDoc.SetActive(true);
                    break;
                default:
                    // Characters without a portrait throw here, before any music starts.
                    throw new ArgumentOutOfRangeException("character", character, null);
            }

            MonoSingleton<SoundManager>.Instance.PlayMusicCharacter(character);
        }

        private void SetupOnlineAvatar(ECharacter character)
        {
            // The avatar's grandparent container is only shown in online games.
            PlayerAvatar.transform.parent.parent.gameObject.SetActive(MonoSingleton<Game>.Instance.Setup.IsOnline);
            if (MonoSingleton<Game>.Instance.Setup.IsOnline)
            {
                // This assumes DowPlayers holds an entry for the winner's character.
                com.zenmerix.Player player = MonoSingleton<Game>.Instance.Setup.DowPlayers[character];
                PlayerName.text = player.name;
            }
        }

        private void DeactivateAllAvatar()
        {
            // Stopping all character music first keeps only the new winner's theme playing.
            MonoSingleton<SoundManager>.Instance.StopAllMusicCharacter();

            PortraitBelle.SetActive(false);
            PortraitCheyenne.SetActive(false);
            PortraitDjango.SetActive(false);
            PortraitDoc.SetActive(false);
            PortraitGhost.SetActive(false);
            PortraitTuco.SetActive(false);
        }

        public void TriggerSound(string aSoundName)
        {
            MonoSingleton<SoundManager>.Instance.PlaySound(aSoundName);
        }
    }
}
