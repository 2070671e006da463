/*
 * Fills one leaderboard profile display from a LeaderboardUserProfileInfos: name, clamped score,
 * current medal, the gap to the next medal, last week's result and an avatar. SetInfos is the only
 * entry point. It first shows the placeholder avatar, then swaps in the lobby's cached profile
 * texture when one exists for the user's ID.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using BelmeZa;
using com.garrarel.coltexpress;

public class LeaderboardUserProfile : MonoBehaviour
{
    #region Fields

    [Header( "Text" )]
    public TextMeshProUGUI m_UserName;

    public TextMeshProUGUI m_Score;

    public AutoLocalization m_LastWeekScore;

    public AutoLocalization m_NextMedalScore;


    [Header( "Medal" )]
    public LeaderboardMedal m_Medal;

    public LeaderboardMedal m_LastMedal;

    public LeaderboardMedal m_NextMedal;


    [Header( "Avatar" )]
    public RawImage m_PlayerAvatar;

    public ImageIgloo m_PlayerNoAvatar;


    private bool m_IsGif;

    #endregion


    #region Properties

    /// <summary>
    /// Copied from the user data on each SetInfos call and used as the key into the lobby's profile
    /// table.
    /// </summary>
    public int m_WwwID { get; private set; }

    #endregion Properties


    #region Class methods

    public void SetInfos( LeaderboardUserProfileInfos aInfos )
    {
        m_PlayerNoAvatar.gameObject.SetActive( true );
        m_PlayerAvatar.gameObject.SetActive( false );

        m_WwwID = aInfos.UserData.m_wwwID;
        m_UserName.text = aInfos.UserData.m_Name;

        // Negative stored scores display as 0.
        m_Score.text = Mathf.Max( 0, aInfos.UserData.m_Score ).ToString();

        m_Medal.Init( aInfos.Medal );

        // update next medal score
        if ( aInfos.Medal == ELeaderboardMedal.Gold )
        {
            m_NextMedal.gameObject.SetActive( false );
            m_NextMedalScore.gameObject.SetActive( false );
        }
        else
        {
            m_NextMedal.gameObject.SetActive( true );
            m_NextMedalScore.gameObject.SetActive( true );
            // Takes the next medal as the enum value one above the current one. The target shown
            // is the points needed to pass the threshold: NextMedalScore 500 and score 420 give
            // 81.
            m_NextMedal.Init( aInfos.Medal + 1 );
            m_NextMedalScore.SetNewKey( "LABEL_LEADER_SCORE_SELF_TARGET2", new object[] { aInfos.NextMedalScore - aInfos.UserData.m_Score + 1 }, ELocalizationSection.Leaderboard );
        }

        // update last medal score
        if ( m_LastMedal.gameObject.activeSelf && m_LastWeekScore.gameObject.activeSelf )
        {
            if ( aInfos.LastWeekScore <= 0 )
            {
                m_LastWeekScore.SetNewKey( "LABEL_LEADER_SCORE_SELF_LAST_WEEK", new object[] { 0 }, ELocalizationSection.Leaderboard );
                m_LastMedal.Init( ELeaderboardMedal.None );
            }
            else
            {
                m_LastWeekScore.SetNewKey( "LABEL_LEADER_SCORE_SELF_LAST_WEEK", new object[] { aInfos.LastWeekScore }, ELocalizationSection.Leaderboard );
                m_LastMedal.Init( aInfos.LastMedal );
            }
        }

        // check if image can be set
        if ( MonoSingleton<DoWOnlineManager>.Instance.Lobby.Profiles.ContainsKey( m_WwwID ) == true )
        {
            Texture2D profileTexture = MonoSingleton<DoWOnlineManager>.Instance.Lobby.Profiles[ m_WwwID ].ProfileIcon;

            bool profileIconIsNull = profileTexture == null;

            m_PlayerNoAvatar.gameObject.SetActive( profileIconIsNull );
            m_PlayerAvatar.gameObject.SetActive( !profileIconIsNull );


            m_PlayerAvatar.texture = profileTexture;
        }
    }

    #endregion Class methods
}
