/*
 * Renders one row of a chat list, either a player entry with a profile picture or a chat message
 * with its sender, text, date and time. The row registers with the CDCore dispatcher when it wakes
 * and unregisters when destroyed. Both SetElement overloads record m_PlayerID, and OnReport
 * compares each incoming dispatch against it. For another player's message, SetElement sends a
 * player-info request, and OnReport handles PLAYER_INFO_UPDATE and GET_AVATAR dispatches for that
 * id, ending in SetIcon. Message rows are resized one frame later by CheckLineCount, once the
 * text's line count is known.
 */
using System;
using com.zenmerix;
using BelmeZa;
using PlayReal;
using PabloInk.DTO;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace com.garrarel.coltexpress
{
    public class ChatMessageScrollListElement : MonoBehaviour, ICDReportListener
    {
        /// <summary>
        /// Raised by OnClickElement with the PlayerId of the stored entry.
        /// </summary>
        public event Action<int> OnElementClicked;

        public ChatMessageScrollListElementData m_Data;
        [HideInInspector] public ChatEntry m_MessageInfo { get; private set; }
        /// <summary>
        /// Height added per text line; CheckLineCount scales the row by it.
        /// </summary>
        public int m_LineSize;

        /// <summary>
        /// Id of the player this row shows; OnReport ignores dispatches for any other id.
        /// </summary>
        private int m_PlayerID;

        #region Unity

        private void Awake()
        {
            RegisterEvents();
        }
        
        public void OnDestroy()
        {
            UnregisterEvents();
        }

        #endregion Unity

        #region CDReport

        private void RegisterEvents()
        {
            MonoSingleton<CDCore>.Instance.Register(this);
        }

        private void UnregisterEvents()
        {
            // Unregisters only when CDCore reports an instance, so destruction does not touch a
            // singleton that is not there.
            if (MonoSingleton<CDCore>.IsInstantiated)
            {
                MonoSingleton<CDCore>.Instance.Unregister(this);
            }
        }

        public void OnReport(CDDispatch aDispatch)
        {
            switch (aDispatch.m_DispatchID)
            {
                case CDDispatchId.PLAYER_INFO_UPDATE:
                {
                    // Params[0] of this dispatch holds the updated player.
                    var player = (com.zenmerix.Player) aDispatch.m_Params[0];
                    // Asks for an avatar only when the player matches this row, has a lobby
                    // profile, and that profile has no icon yet.
                    if (m_PlayerID == player.w_w_w_id && MonoSingleton<DoWOnlineManager>.Instance.Lobby.Profiles.ContainsKey(m_PlayerID) && MonoSingleton<DoWOnlineManager>.Instance.Lobby.Profiles[m_PlayerID].ProfileIcon == null)
                    {
                        MonoSingleton<CDCore>.Instance.BroadcastCommand(CDDispatchId.GET_AVATAR, player);
                    }
                    break;
                }
                case CDDispatchId.GET_AVATAR:
                {
                    // For GET_AVATAR, Params[0] is the success flag and Params[1] is the player
                    // id.
                    bool avatarUpdateSuccess = (bool)aDispatch.m_Params[0];
                    if(avatarUpdateSuccess)
                    {
                        int playerID = (int) aDispatch.m_Params[1];
                        if (m_PlayerID == playerID)
                        {
                            // Reads the icon from the lobby profile rather than from the dispatch
                            // itself.
                            SetIcon(MonoSingleton<DoWOnlineManager>.Instance.Lobby.Profiles[m_PlayerID]);
                        }
                    }
                    break;
                }
            }
        }

        #endregion CDReport

        public void SetElement(IPlayer aMessage, int aNbElements)
        {
            // A player row puts the name at y 10 with height 80; a message row uses y 23 and
            // height 50. Each overload resets both values, so a reused row takes the layout of the
            // last overload called.
            Vector3 playerNameLocalPosition = m_Data.m_PlayerName.transform.localPosition;
            m_Data.m_PlayerName.transform.localPosition = new Vector3(playerNameLocalPosition.x, 10f, playerNameLocalPosition.z);
            Vector2 playerNameSizeDelta = m_Data.m_PlayerName.transform.GetRectTransform().sizeDelta;
            m_Data.m_PlayerName.transform.GetRectTransform().sizeDelta = new Vector2(playerNameSizeDelta.x, 80f);

            m_Data.m_PlayerName.text = aMessage.name;
            
            m_Data.m_ProfilePictureContainer.SetActive(true);
            m_Data.m_Message.gameObject.SetActive(false);
            m_Data.m_MessageDate.gameObject.SetActive(false);
            m_Data.m_MessageTime.gameObject.SetActive(false);
            // Alternates the background by list position: an odd aNbElements flips it horizontally
            // and an even one leaves it as is.
            m_Data.m_Background.Flip(aNbElements % 2 == 1, false);
            
            // Builds a minimal ChatEntry so that OnClickElement has a PlayerId to report.
            m_MessageInfo = new ChatEntry();
            m_MessageInfo.PlayerName = aMessage.name;
            m_MessageInfo.PlayerId = aMessage.w_w_w_id;
            m_PlayerID = aMessage.w_w_w_id;

            LayoutElement lE = this.GetComponent<LayoutElement>();
            // Player rows have a fixed height of 100, and the background is set to 1015 by 96,
            // leaving a 4-unit gap.
            lE.preferredHeight = 100;
            m_Data.m_Background.rectTransform.sizeDelta = new Vector2(1015, lE.preferredHeight - 4);
        }

        public void SetElement(ChatEntry aMessage, int aNbElements)
        {
            Vector3 playerNameLocalPosition = m_Data.m_PlayerName.transform.localPosition;
            m_Data.m_PlayerName.transform.localPosition = new Vector3(playerNameLocalPosition.x, 23, playerNameLocalPosition.z);
            Vector2 playerNameSizeDelta = m_Data.m_PlayerName.transform.GetRectTransform().sizeDelta;
            m_Data.m_PlayerName.transform.GetRectTransform().sizeDelta = new Vector2(playerNameSizeDelta.x, 50f);
            
            m_Data.m_PlayerName.text = aMessage.PlayerName;

            m_Data.m_ProfilePictureContainer.SetActive(false);
            m_Data.m_Message.gameObject.SetActive(true);
            m_Data.m_Message.text = aMessage.Text;
            // Starts the resize after the text is set, because the line count is read one frame
            // later.
            StartCoroutine(CheckLineCount());

            DateTime date = aMessage.DateTime;
            String[] formattedDateTime = FormatDate(date);
            m_Data.m_MessageDate.text = formattedDateTime[0];
            m_Data.m_MessageTime.text = formattedDateTime[1];

            m_Data.m_Background.Flip(aNbElements % 2 == 1, false);
            m_Data.m_Profile.gameObject.SetActive(false);

            m_PlayerID = aMessage.PlayerId;
            
            // The local player's messages are right-aligned. The date and time are anchored and
            // pivoted to the top-right corner at x −15.
            if (aMessage.IsLocalPlayer)
            {
				m_Data.m_PlayerName.alignment = TextAlignmentOptions.TopRight;
                m_Data.m_Message.alignment = TextAlignmentOptions.TopRight;
                m_Data.m_MessageDate.alignment = TextAlignmentOptions.TopRight;
                m_Data.m_MessageTime.alignment = TextAlignmentOptions.MidlineRight;

                RectTransform messageTimeTransform = (RectTransform) m_Data.m_MessageTime.transform;
                RectTransform messageDateTransform = (RectTransform) m_Data.m_MessageDate.transform;

                messageTimeTransform.anchorMax = new Vector2(1, 1);
                messageTimeTransform.anchorMin = new Vector2(1, 1);
                messageTimeTransform.pivot = new Vector2(1, 1);
                Vector3 position = messageTimeTransform.localPosition;
                position.x = -15;
                messageTimeTransform.localPosition = position;

                messageDateTransform.anchorMax = new Vector2(1, 1);
                messageDateTransform.anchorMin = new Vector2(1, 1);
                messageDateTransform.pivot = new Vector2(1, 1);
                Vector3 position2 = messageDateTransform.localPosition;
                position2.x = -15;
                messageDateTransform.localPosition = position2;
            }
            else
            {
                // Other senders trigger a player-info request for their id; matching
                // PLAYER_INFO_UPDATE dispatches are then handled in OnReport.
                MonoSingleton<DoWOnlineManager>.Instance.ServerConnection.AskPlayerInfoRequest(aMessage.PlayerId);
            }
            
            m_MessageInfo = aMessage;
        }

        /// <summary>
        /// Converts the time to local time and returns the date as day.month.year and the time as
        /// hour:minute. Only the day and the minute are zero-padded, so day 5, month 3, 9:07 gives
        /// "05.3.&lt;year&gt;" and "9:07".
        /// </summary>
        private String[] FormatDate(DateTime aDate)
        {
            DateTime date = aDate.ToLocalTime();
            string year = date.Year.ToString();
            string month = date.Month.ToString();
            string day = SingleNumberToDoubleString(date.Day);
            string hour = date.Hour.ToString();
            string minute = SingleNumberToDoubleString(date.Minute);

            String[] str = new string[2];
            str[0] = day + "." + month + "." + year;
            str[1] = hour + ":" + minute;
            return str;
        }

        private string SingleNumberToDoubleString(int aNumber)
        {
            if (aNumber < 10)
            {
                // Example: 7 becomes "07", while 12 is returned unchanged.
                return "0" + aNumber;
            }
            return aNumber.ToString();
        }

        private System.Collections.IEnumerator CheckLineCount()
        {
            // Waits one frame so that the text's textInfo.lineCount reflects the text that was
            // just assigned.
            yield return 0;
            LayoutElement lE = this.GetComponent<LayoutElement>();
            // Treats the current height as already holding one line, and then adds m_LineSize for
            // each line. For example, with height 100, m_LineSize 30 and 3 lines, the result is
            // 100 − 30 + 90 = 160, and the background becomes 1015 by 156.
            lE.preferredHeight = (lE.preferredHeight - m_LineSize) + (m_LineSize * m_Data.m_Message.textInfo.lineCount);
            
            m_Data.m_Background.rectTransform.sizeDelta = new Vector2(1015, lE.preferredHeight - 4);
        }
        
        public void OnClickElement()
        {
            OnElementClicked(m_MessageInfo.PlayerId);
        }

        public void SetIcon(LobbyProfileData aProfile)
        {
            Texture2D profileIcon = aProfile.ProfileIcon;
            Status profileStatus = aProfile.Status;
            var elementData = m_Data.m_Profile;
            // With an icon, the placeholder m_Ico is hidden and the RawImage under the round
            // button shows the texture; without one, the texture is cleared, the RawImage is
            // disabled and the placeholder is shown.
            if (profileIcon != null)
            {
                elementData.m_Ico.gameObject.SetActive(false);
                elementData.m_RoundButton.GetComponentInChildren<RawImage>().enabled = true;
                elementData.m_RoundButton.GetComponentInChildren<RawImage>().texture = profileIcon;
            }
            else
            {
                elementData.m_Ico.gameObject.SetActive(true);
                elementData.m_RoundButton.GetComponentInChildren<RawImage>().texture = null;
                elementData.m_RoundButton.GetComponentInChildren<RawImage>().enabled = false;
            }

            // Shows exactly one of the three status indicators. An unknown status logs an error
            // and leaves the indicators as they were.
            switch (profileStatus)
            {
                case Status.Online:
                    elementData.m_OnlineStatus.SetActive(true);
                    elementData.m_OfflineStatus.SetActive(false);
                    elementData.m_BusyStatus.SetActive(false);
                    break;
                case Status.Busy:
                    elementData.m_OnlineStatus.SetActive(false);
                    elementData.m_BusyStatus.SetActive(true);
                    elementData.m_OfflineStatus.SetActive(false);
                    break;
                case Status.Offline:
                    elementData.m_OnlineStatus.SetActive(false);
                    elementData.m_BusyStatus.SetActive(false);
                    elementData.m_OfflineStatus.SetActive(true);
                    break;
                default:
                    Debug.LogError("Invalid status type: " + profileStatus);
                    break;
            }
        }
    }
}
