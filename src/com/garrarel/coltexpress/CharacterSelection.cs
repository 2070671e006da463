/*
 * Runs the character-selection screen for both local and online games. In a local game the player
 * clicks a slot and confirms. The screen then fills the remaining seats with random AI characters,
 * reveals them one by one in a coroutine, and starts the game. In an online game the screen
 * subscribes in Awake to turn events from the online lobby. Those events switch between waiting
 * mode, selecting mode with a countdown, and automatic random picks for robot or timed-out
 * players. Each confirmed pick rotates the shared NextPlayers order before the choice is sent.
 * Player ids map to portrait slots through a table built once from the starting player id.
 * Character enum values are used directly as slot indices, so the slot list order must match the
 * enum.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

using com.zenmerix;
using com.zenmerix.async;
using RentaBex.PlayReal.Plugin.Domain.Players;

using TMPro;
using UnityEngine;
using UnityEngine.UI;

using BelmeZa;
using BelmeZa.Console;
using BelmeZa.Extension.Unity;

namespace com.garrarel.coltexpress
{
    public class CharacterSelection : UIScreen
    {
        public List<CharacterSelectionPortrait>			m_Portraits;
        public List<TextMeshProUGUI>                    m_CharacterTextObj;
        public List<string>								m_CharacterText;
        public List<CharacterSelectionSlot>				m_CharacterSelectionSlot;
        public GameObject								m_BackButton;
        public TextMeshProUGUI							m_TitleText;

        /// <summary>
        /// AutoLocalization component on the title text, fetched in Awake; the title key is
        /// switched between waiting, choosing and empty.
        /// </summary>
        private AutoLocalization                        m_titleTextAutoLoc = null;
        private Dictionary<ECharacter, CharacterCard>   m_CharactersVisual;
        /// <summary>
        /// Character currently highlighted or picked; ECharacter.None means nothing is chosen yet.
        /// </summary>
        private ECharacter								m_SelectedCard;
		private bool									m_CharacterSelected;

        private EScreen                                 m_PreviusScreen;
        private List<CharacterSelectionInfo>			m_CharacterSelectionInfo;
        private int										m_CurrentPlayerId;
        /// <summary>
        /// Set only when a local pick is confirmed; it stops OnValideCharacter from running twice.
        /// </summary>
        private bool									m_PlayerSelectedCharacter;

        /// <summary>
        /// Maps an online player id (from 1 up) to an index in m_Portraits; built by
        /// CreatePlayerPortraitMap.
        /// </summary>
        private Dictionary<int, int>        m_PlayerIDToPortraitIndexMap;
        /// <summary>
        /// Ids of players already handled by a timeout, so each one gets at most one automatic
        /// pick.
        /// </summary>
        private List<int>                   mPlayerIdsReplaced = new List<int>();

        private void Awake()
        {
            Debug.Log( "CharacterSelection::Awake()" );

			// Lets the online lobby know this screen is up and gives it a weak reference to it, so
			// it can call back without keeping the screen alive.
			MonoSingleton<DoWOnlineManager>.Instance.Lobby.Gameplay.InCharacterSelection = true;

            MonoSingleton<ApplicationManager>.Instance.ApplicationPaused += ApplicationPaused;
            MonoSingleton<ApplicationManager>.Instance.ApplicationResumed += ApplicationResumed;

			MonoSingleton<DoWOnlineManager>.Instance.Lobby.Gameplay.CharacterSelectionScreenWeakReference = new WeakReference( this );

            MonoSingleton<DoWOnlineManager>.Instance.ServerConnection.PlayerReplacedEvent	+= OnPlayerReplacedHandler;
            MonoSingleton<DoWOnlineManager>.Instance.ServerConnection.PlayerTimeoutEvent	+= OnPlayerTimeout;

			// Online turn notifications: a local turn enables the select buttons, another human's
			// turn shows a standby timer, and a robot's turn picks at random.
			MonoSingleton<DoWOnlineManager>.Instance.Lobby.Gameplay.LocalPlayerTurnEvent += SetSelectingMode;
			MonoSingleton<DoWOnlineManager>.Instance.Lobby.Gameplay.OtherPlayerTurnEvent	+= OtherPlayerTurnEvent;
			MonoSingleton<DoWOnlineManager>.Instance.Lobby.Gameplay.RobotPlayerTurnEvent += RobotPlayerTurnEvent;

            // Flag the fact we are ready for online replacement requests
            MonoSingleton<DoWOnlineManager>.Instance.Lobby.Gameplay.mOnlineHackCharacterScreenReady = true;

            MonoSingleton<Game>.Instance.HideScreen( EScreen.MenuTopScreen );
            
			m_PlayerSelectedCharacter	= false;
            m_CharactersVisual          = new Dictionary<ECharacter, CharacterCard>( 6 );
            m_SelectedCard				= ECharacter.None;
            mPlayerIdsReplaced          = new List<int>();

            m_titleTextAutoLoc          = m_TitleText.GetComponent<AutoLocalization>();

            // The portrait map must exist before DisplayPortraitsOnline, because that method looks
            // up every portrait index through it.
            if( MonoSingleton<Game>.Instance.Setup.IsOnline )
            {
                CreatePlayerPortraitMap();

				DisplayPortraitsOnline(
					MonoSingleton<Game>.Instance.Setup.NumberOfPlayers,
					false );

                m_BackButton.SetActive( false );

				SetWaitingMode();

                m_titleTextAutoLoc.SetNewKey( "LABEL_MATCH_WAITING", ELocalizationSection.Online );
            }
            else
            {
				DisplayPortraitsLocal(
					MonoSingleton<Game>.Instance.Setup.NumberOfPlayers,
					false );
            }
            
            for (int i = 0; i < m_CharacterTextObj.Count; ++i)
            {
                m_CharacterTextObj[i].text = LocalizationUtil.LocalizeString(ELocalizationSection.ChooseCharacter, m_CharacterText[i]);
            }

			// Characters the lobby already lists as taken are greyed out before any input is
			// possible.
			foreach( ECharacter unavailableCharacter in MonoSingleton<DoWOnlineManager>.Instance.Lobby.Gameplay.UnavailableCharacters )
			{
				SetCharacterAvailability( unavailableCharacter, false );
			}

			MonoSingleton<Game>.Instance.MatchMaking.ChangeStateSimple(MatchMakingManager.EMatchMakingState.ChooseCharacter);
        }

		public void OnDestroy()
		{
			// Undoes the Awake subscriptions. PlayerReplacedEvent is removed in
			// WaitingBeforeCreateGame instead.
			MonoSingleton<DoWOnlineManager>.Instance.Lobby.Gameplay.InCharacterSelection = false;

			MonoSingleton<ApplicationManager>.Instance.ApplicationPaused -= ApplicationPaused;
			MonoSingleton<ApplicationManager>.Instance.ApplicationResumed -= ApplicationResumed;

			MonoSingleton<DoWOnlineManager>.Instance.Lobby.Gameplay.LocalPlayerTurnEvent -= SetSelectingMode;
			MonoSingleton<DoWOnlineManager>.Instance.Lobby.Gameplay.OtherPlayerTurnEvent -= OtherPlayerTurnEvent;
			MonoSingleton<DoWOnlineManager>.Instance.Lobby.Gameplay.RobotPlayerTurnEvent -= RobotPlayerTurnEvent;

			MonoSingleton<DoWOnlineManager>.Instance.ServerConnection.PlayerTimeoutEvent -= OnPlayerTimeout;
		}

        //___________________________________________
        public override void InitInfos(object aInfos )
        {

            // Offline, the info object is the previous screen as an EScreen value cast to int.
            // OnScreenLoaded uses it to decide where Back returns.
            if( MonoSingleton<Game>.Instance.Setup.IsOnline == false )
            {
                m_PreviusScreen = ( EScreen )( int )aInfos;
            }

            base.InitInfos(aInfos);

            mPlayerIdsReplaced          = new List<int>();
        }

        //___________________________________________
        private void DisplayInfo( int characterId )
        {
			// Highlights only the slot whose index equals the character's enum value and resets
			// all others. Once a pick is confirmed, it also locks each select button.
			for (int i = 0; i < m_CharacterSelectionSlot.Count; ++i)
			{
				m_CharacterSelectionSlot[i].ClickCharacter( i == characterId, m_PlayerSelectedCharacter );
			}
        }

        //___________________________________________
        public void OnClick( int aSlotIndex )
        {
            // Clicking the character that is already highlighted does nothing, so the click sound
            // is not replayed.
            if( m_SelectedCard != m_CharacterSelectionSlot[ aSlotIndex ].m_Charater )
            {
				MonoSingleton<SoundManager>.Instance.PlaySound( "UI_Menu_Click", null );

				m_SelectedCard = m_CharacterSelectionSlot[ aSlotIndex ].m_Charater;

				DisplayInfo( (int)m_SelectedCard );
            }
        }

        //___________________________________________
        public void SetWaitingMode()
        {
			Debug.Log("CharacterSelection.SetWaitingMode()");

            // Waiting mode disables every select button, so the local player cannot pick outside
            // their turn.
            m_titleTextAutoLoc.SetNewKey( "LABEL_MATCH_WAITING", ELocalizationSection.Online );

            for (int i = 0; i < m_CharacterSelectionSlot.Count; ++i)
            {
                m_CharacterSelectionSlot[ i ].SetSelectButton( false );
            }
        }

        //___________________________________________
        public void OtherPlayerTurnEvent( IPlayerSeat aIPlayerSeat )
        {
            Debug.Log("CharacterSelection::OtherPlayerTurnEvent()");

            m_CurrentPlayerId = aIPlayerSeat.LocalId;

            StartStandByTimer( aIPlayerSeat.LocalId );

            if( MonoSingleton<Game>.Instance.Setup.IsOnline )
            {
                // Lets the lobby start handling queued events again for this turn.
                MonoSingleton<DoWOnlineManager>.Instance.Lobby.Gameplay.SetEventQueueAvailable();
                Debug.Log("CharacterSelection::OtherPlayerTurnEvent ProcessEventQueue is now ready");
            }
        }

        //___________________________________________
        public void RobotPlayerTurnEvent( IPlayerSeat aIPlayerSeat )
        {
            Debug.Log( "CharacterSelection::RobotPlayerTurnEvent()" );

            m_CurrentPlayerId = aIPlayerSeat.LocalId;

            // Robot seats are never shown a choice; a random free character is sent for them right
            // away.
            SelectAICharacter( aIPlayerSeat.LocalId );
        }

        //___________________________________________
        public void SetSelectingMode( LocalPlayerSeat aLocalPlayerSeat )
        {
			Debug.Log("CharacterSelection::SetSelectingMode()");

            m_CurrentPlayerId = aLocalPlayerSeat.LocalId;

            m_titleTextAutoLoc.SetNewKey( "CHOOSE_HEADER", ELocalizationSection.ChooseCharacter );

			// The countdown calls OnTimeOut if it runs out, which picks a random free character
			// for the local player.
			m_Portraits[ CharacterPortraitMapping(m_CurrentPlayerId) ].m_Timer.StartTimer( OnTimeOut );

            for (int i = 0; i < m_CharacterSelectionSlot.Count; ++i)
            {
                m_CharacterSelectionSlot[ i ].SetSelectButton( true );
            }
        }

        //___________________________________________
        public void StartStandByTimer( int aCurrentPlayerId )
        {
			Debug.Log("CharacterSelection.StartStandByTimer()");

			m_Portraits[ CharacterPortraitMapping(aCurrentPlayerId) ].m_Timer.StartStandbyTimer();
        }

		//___________________________________________
		private void OnPlayerReplacedHandler( PlayerReplacedRequest replace )
        {
            Debug.Log( "CharacterSelection.OnPlayerReplacedHandler()" );
        }

        //___________________________________________
        private void OnPlayerTimeout( PlayerTimeoutRequest aPlayerTimeoutRequest )
        {
            Debug.Log( "CharacterSelection.OnPlayerTimeout()" );

            // The lobby is always told about the timeout. Only a timeout for the player now
            // choosing, and only the first one for that id, leads to an automatic pick.
            MonoSingleton<DoWOnlineManager>.Instance.Lobby.Gameplay.TimeOutReceived( aPlayerTimeoutRequest.offender_id );

            if( aPlayerTimeoutRequest.offender_id == m_CurrentPlayerId && mPlayerIdsReplaced.Contains( aPlayerTimeoutRequest.offender_id ) == false )
            {
                // The automatic pick for the timed-out player is made here, with IsLocalPlayer set
                // to true first.
                MonoSingleton<DoWOnlineManager>.Instance.Lobby.Gameplay.IsLocalPlayer = true;

                SelectAICharacter( aPlayerTimeoutRequest.offender_id );
            }

            // Added even when no pick was made, so a later timeout for the same id is ignored.
            mPlayerIdsReplaced.Add( aPlayerTimeoutRequest.offender_id );
        }

        //___________________________________________
        private void SelectAICharacter( int id )
        {
            Debug.Log("CharacterSelection::SelectAICharacter()");

            // The character comes from the lobby's random choice. The turn order is rotated before
            // the selection is sent for the given seat id.
            ECharacter lCharacter = MonoSingleton<DoWOnlineManager>.Instance.Lobby.Gameplay.GetRandomCharacter();

            ChangePlayer();
          
            MonoSingleton<DoWOnlineManager>.Instance.Lobby.Gameplay.SelectCharacter(lCharacter, MonoSingleton<Game>.Instance.Setup.GetSkin(lCharacter), id);
        }

        //___________________________________________
        private void OnTimeOut()
        {
            Debug.Log("CharacterSelection.OnTimeOut()");

            m_SelectedCard = ECharacter.None;

            // Keeps drawing random slot indices until it hits a character that is still free. For
            // example, with six slots and slots 0 and 2 taken, draws of 0 or 2 are retried.
            do
            {
                int lSlotIndex = UnityRandom.Value.NextInt( m_CharacterSelectionSlot.Count );

                if( m_CharacterSelectionSlot[ lSlotIndex ].IsNotUsedByOtherPlayer )
                {
                    m_SelectedCard = m_CharacterSelectionSlot[ lSlotIndex ].m_Charater;
                }
            }
            while( m_SelectedCard == ECharacter.None );

            OnValideCharacter();
        }

        //___________________________________________
        private void ChangePlayer()
        {
            Debug.Log("CharacterSelection::ChangePlayer()");

            // Offline games have no turn order, so this does nothing there.
            if( MonoSingleton<Game>.Instance.Setup.IsOnline )
            {
                // Moves the head of NextPlayers to the back. For [2,3,1] this gives [3,1,2]. If 2
                // is the configured last chooser, the list is then reversed to [2,1,3].
                int lFirstPlayer = MonoSingleton<DoWOnlineManager>.Instance.Lobby.Gameplay.GameState.NextPlayers.First();

                MonoSingleton<DoWOnlineManager>.Instance.Lobby.Gameplay.GameState.NextPlayers.RemoveAt( 0 );

                MonoSingleton<DoWOnlineManager>.Instance.Lobby.Gameplay.GameState.NextPlayers.Add( lFirstPlayer );

                if( lFirstPlayer == MonoSingleton<Game>.Instance.Setup.OnlineLastPlayerToChooseCharacterId )
                {
                    MonoSingleton<DoWOnlineManager>.Instance.Lobby.Gameplay.GameState.NextPlayers.Reverse();
                }

                string lMessage = "CharacterSelection::ChangePlayer() Nextplayers = ";
                for( int i = 0; i < MonoSingleton<DoWOnlineManager>.Instance.Lobby.Gameplay.GameState.NextPlayers.Count; ++i )
                {
                    lMessage += MonoSingleton<DoWOnlineManager>.Instance.Lobby.Gameplay.GameState.NextPlayers[ i ] + ", ";
                }

                Debug.Log( lMessage );

                // Hands the rotated order to the lobby with false as the second argument, then
                // reopens the event queue.
                MonoSingleton<DoWOnlineManager>.Instance.Lobby.Gameplay.NextPlayer(
                    MonoSingleton<DoWOnlineManager>.Instance.Lobby.Gameplay.GameState.NextPlayers,
                    false );

                MonoSingleton<DoWOnlineManager>.Instance.Lobby.Gameplay.SetEventQueueAvailable();
                Debug.Log("CharacterSelection::ChangePlayer ProcessEventQueue is now ready");
            }
        }

		//___________________________________________ 
		public void SetCharacterUnselectable( ECharacter aECharacter, bool aAvailable )
		{
			Debug.Log("CharacterSelection::SetCharacterUnselectable()");
			// Uses the enum value as the slot index and only toggles the select button; the
			// character button's taken state is left unchanged.
			m_CharacterSelectionSlot[ (int)aECharacter ].SetSelectButton( aAvailable );
		}

		//___________________________________________ 
		public void SetCharacterAvailability( ECharacter aECharacter, bool aAvailable )
		{
			Debug.Log( "CharacterSelection::SetCharacterAvailability()" );

			// Changes the character button itself: false greys it out and marks it as taken for
			// random picks.
			m_CharacterSelectionSlot[ (int)aECharacter ].SelectCharacter( aAvailable );
		}

        //___________________________________________
        public void SetPortraitCharacter( int aPlayerID, ECharacter aECharacter )
        {
            Debug.Log( "CharacterSelection::SetPortraitCharacter()" );

            // Shows another player's character on that player's mapped portrait.
            m_Portraits[ CharacterPortraitMapping( aPlayerID ) ].Select( aECharacter );
        }

        //___________________________________________  
        public void WaitingBeforeCreateGame()
        {
            Debug.Log( "CharacterSelection::WaitingBeforeCreateGame()" );

            // Stops handling replacement events now that selection is over. The title is then
            // cleared during the two-second pause before the game is created.
            MonoSingleton<DoWOnlineManager>.Instance.ServerConnection.PlayerReplacedEvent -= OnPlayerReplacedHandler;
            m_titleTextAutoLoc.SetNewKey( string.Empty );

            StartCoroutine( CreateGame() );
        }

        //___________________________________________
        private IEnumerator CreateGame()
        {
            yield return new WaitForSeconds( 2.0f );

            Debug.Log( "CharacterSelection::CreateGame() -------> L229" );

            MonoSingleton<Game>.Instance.CreateGame( EScreen.CharacterSelectionScreen, null );
        }

        //___________________________________________
        public void OnValideCharacter()
        {
			if( m_PlayerSelectedCharacter == true )
			{
				return;
			}

            // Disables Back first, so the player cannot leave the screen while the pick is being
            // sent or revealed.
            m_BackButton.GetComponent<ButtonIgloo>().interactable = false;

            Debug.Log( "CharacterSelection.OnValideCharacter()" );

            MonoSingleton<SoundManager>.Instance.PlaySound( "SFX_Result_Character_in", null );

            MonoSingleton<Game>.Instance.Setup.SelectedCharacter = m_SelectedCard;

            if( MonoSingleton<Game>.Instance.Setup.IsOnline )
            {
                // Online: show the pick on the connected player's own portrait, lock the buttons,
                // rotate the turn order, then send the choice with id -1.
                m_Portraits[ CharacterPortraitMapping( MonoSingleton<DoWOnlineManager>.Instance.Persistence.ConnectedPlayer.id ) ].Select( m_SelectedCard );

                SetWaitingMode();
                ChangePlayer();

                MonoSingleton<DoWOnlineManager>.Instance.Lobby.Gameplay.SelectCharacter(m_SelectedCard, MonoSingleton<Game>.Instance.Setup.GetSkin(m_SelectedCard), -1);
            }
            else
            {
                m_Portraits[ 0 ].Select( m_SelectedCard );

                m_CharacterSelectionInfo = new List<CharacterSelectionInfo>();
				// Total seats, human included, with at least two. For example, NumberOfPlayers 4
				// gives the human plus 3 AI entries, and NumberOfPlayers 1 gives the human plus 1
				// AI.
				int lRequiredNbAiPlayers = Math.Max( MonoSingleton<Game>.Instance.Setup.NumberOfPlayers, 2 );
                m_CharacterSelectionInfo.Add( new CharacterSelectionInfo( MonoSingleton<Game>.Instance.Setup.SelectedCharacter, EPlayerIntelligenceLevel.Human, 1 ) );

                List<ECharacter> lCharacterList = new List<ECharacter>();
                // Candidate AI characters are every playable enum value except the human's pick,
                // so no character is given out twice.
                foreach( ECharacter lCharacter in Enum.GetValues( typeof( ECharacter ) ) )
                {
                    if( lCharacter != MonoSingleton<Game>.Instance.Setup.SelectedCharacter && GameLogic.IsPlayableCharacter( lCharacter ) )
                    {
                        lCharacterList.Add( lCharacter );
                    }
                }

                // Each pass takes a random character out of the candidates. The loop also stops if
                // the candidates run out before every seat is filled.
                while ( m_CharacterSelectionInfo.Count != lRequiredNbAiPlayers && lCharacterList.Count > 0 )
                {
                    int lRandomIndex = UnityRandom.Value.NextInt( lCharacterList.Count );

                    // Seat numbers run 1, 2, 3 and so on in the order the entries are added, with
                    // the human always in seat 1.
                    m_CharacterSelectionInfo.Add( new CharacterSelectionInfo( lCharacterList[ lRandomIndex ], GameLogic.GetRandomAILevel(), m_CharacterSelectionInfo.Count + 1 ) );
                    lCharacterList.RemoveAt( lRandomIndex );
                }

                StartCoroutine( DisplayAIInfoCoroutine( m_CharacterSelectionInfo ) );

                // Set before DisplayInfo so that call also locks the select buttons.
                m_PlayerSelectedCharacter = true;

				DisplayInfo( (int)m_SelectedCard );
            }
        }

        //___________________________________________
        public void OnClickBack()
        {
            bool lQuickPlay = false;

            // Back returns to the classic mode screen, opened with the saved quick-play flag
            // (false when the setting is missing).
            if( MonoSingleton<Savegame>.Instance.SettingExist( "OnlineSelectedQuickPlay" ) )
            {
                lQuickPlay = MonoSingleton<Savegame>.Instance.GetSetting< int >( "OnlineSelectedQuickPlay" ) == 1 ? true : false;
            }

            // Subscribed before ChangeScreen so the handler sees the new screen load. It
            // unsubscribes only when the classic mode screen is the one that loaded.
            ScreenManager.OnScreenLoaded += this.OnScreenLoaded;

            MonoSingleton<Game>.Instance.ChangeScreen(EScreen.ClassicModeScreen, lQuickPlay, (screen) => { });
        }

        //___________________________________________
        private void OnScreenLoaded(RData arg1, UIScreen arg2)
        {
            if( arg1 == EScreenMap.Value[EScreen.ClassicModeScreen].m_Screen )
            {
                ScreenManager.OnScreenLoaded -= this.OnScreenLoaded;

                // From the classic mode screen, reopens the screen the player came from, using
                // m_PreviusScreen saved in InitInfos.
                if( m_PreviusScreen == EScreen.CustomGameScreen )
                {
                    CustomGameScreenInfos lInfo = new CustomGameScreenInfos();

                    lInfo.nbPlayer =  MonoSingleton<Game>.Instance.Setup.NumberOfPlayers;
                    // Online flag for the custom game screen: true only if the saved setting
                    // exists and equals 1.
                    lInfo.isOnline = MonoSingleton<Savegame>.Instance.SettingExist( "OnlineSelectedCustumPlay" ) ? MonoSingleton<Savegame>.Instance.GetSetting< int >( "OnlineSelectedCustumPlay" ) == 1 ? true : false : false;

                    MonoSingleton<Game>.Instance.ShowScreen( EScreen.CustomGameScreen, lInfo );
                }
                else if( m_PreviusScreen == EScreen.MatchMakingScreen )
                {
                    ScreenMatchMakingInfos lInfo = new ScreenMatchMakingInfos();

                    lInfo.PrivateGame = false;
                    GameDetails lGameDetails = new GameDetails();
                    // A game id of -1, with PrivateGame set to false, is what the matchmaking
                    // screen is given here.
                    lGameDetails.game_id = -1;
                    lInfo.Details = lGameDetails;

                    MonoSingleton<Game>.Instance.ShowScreen( EScreen.MatchMakingScreen, lInfo );
                }
            }
        }

        //___________________________________________
        private void DisplayPortraitsLocal( int aNbPortrait, bool aActiveTimer = false )
        {
            Debug.Log( aNbPortrait );

			// Portraits 0 to aNbPortrait-1 are shown in order; the rest stay hidden. The timer
			// flag is not used.
			for( int i = 0; i < m_Portraits.Count; ++i )
			{
				m_Portraits[ i ].gameObject.SetActive( false );

				if( i < aNbPortrait )
				{
					m_Portraits[ i ].gameObject.SetActive( true );
				}
			}
        }

        //___________________________________________
        private void DisplayPortraitsOnline( int aNbPortrait, bool aActiveTimer = false )
        {
            Debug.Log( aNbPortrait );

            foreach( CharacterSelectionPortrait lPortrait in m_Portraits )
            {
                lPortrait.gameObject.SetActive( false );
            }

            // Walks player ids 1 to N and turns on each player's mapped portrait, labeled with
            // that player's name from the current game details.
            for( int lPortraitCnt = 1; lPortraitCnt <= m_Portraits.Count; ++lPortraitCnt )
            {
                if( ( lPortraitCnt - 1 ) < aNbPortrait )
                {
                    m_Portraits[ CharacterPortraitMapping( lPortraitCnt ) ].gameObject.SetActive( true );

                    if( MonoSingleton<Game>.Instance.Setup.IsOnline )
                    {
                        // First throws InvalidOperationException if no player in the game details
                        // has this id.
                        com.zenmerix.Player lPlayer =  MonoSingleton<DoWOnlineManager>.Instance.Lobby.Game.Persistence.CurrentGameDetails.players.First( p => p.id == lPortraitCnt );

                        string lPlayerName = lPlayer.name;
                        m_Portraits[ CharacterPortraitMapping( lPortraitCnt ) ].SetName( MonoSingleton<DoWOnlineManager>.Instance.Lobby.Game.Persistence.CurrentGameDetails.players.First( p => p.id == lPortraitCnt ).name );
                        m_Portraits[ CharacterPortraitMapping( lPortraitCnt ) ].DisplayName( true );
                    }
                }
            }
        }

        //___________________________________________
        private IEnumerator DisplayAIInfoCoroutine( List<CharacterSelectionInfo> aList )
        {
            // Spreads three seconds across the AI reveals. With four entries, each of the three AI
            // portraits appears one second apart, and the game starts one second after the last.
            float lTime = 3.0f / ( aList.Count - 1 );

            yield return new WaitForEndOfFrame();

            for( int i = 1; i < aList.Count; ++i )
            {
                yield return new WaitForSeconds( lTime );

                MonoSingleton<SoundManager>.Instance.PlaySound( "SFX_Result_Character_in", null );
                // AI entry i goes to portrait i, because offline portraits are in seat order and
                // the human uses portrait 0.
                m_Portraits[ i ].Select( aList[ i ].Character );
            }

            yield return new WaitForSeconds( lTime );

            MonoSingleton<SoundManager>.Instance.PlaySound( "UI_Menu_Next", null );

            Debug.Log( "CharacterSelection::DisplayAIInfoCoroutine() -------> L379" );

            MonoSingleton<Game>.Instance.CreateGame( EScreen.CharacterSelectionScreen, aList );
        }

        //___________________________________________
        private void CreatePlayerPortraitMap()
        {
            // Gives portraits to players in turn order, starting at the starting player and
            // wrapping past NumberOfPlayers back to 1. With 4 players and starting id 3, the map
            // is 3→0, 4→1, 1→2, 2→3.
            m_PlayerIDToPortraitIndexMap = new Dictionary<int, int>();

            int lStartingPlayerId = MonoSingleton<Game>.Instance.Setup.OnlineStartingPlayerId;

            for( int i = 0; i < MonoSingleton<Game>.Instance.Setup.NumberOfPlayers; ++i )
            {
                if( lStartingPlayerId > MonoSingleton<Game>.Instance.Setup.NumberOfPlayers )
                {
                    lStartingPlayerId = 1;
                }

                m_PlayerIDToPortraitIndexMap.Add( lStartingPlayerId, i );
                ++lStartingPlayerId;
            }            
        }

        //___________________________________________
        private int CharacterPortraitMapping( int aPlayerID )
        {
            // Returns -1, with a warning, for an id that is not in the map.
            if( m_PlayerIDToPortraitIndexMap.ContainsKey( aPlayerID ) )
            {
                return m_PlayerIDToPortraitIndexMap[ aPlayerID ];
            }

            Debug.LogWarning( "Should not arrive here. Mapping should always work and this needs to be looked into. Player ID requested was " + aPlayerID );
            return -1;
        }

        //___________________________________________ 
        private void ApplicationPaused()
        {
            Debug.Log("CharacterSelection.ApplicationPaused");

			// Offline games ignore pausing. Online, pausing leaves the game, and on resume the
			// player sees a reconnection popup that leads back to the main menu.
			if( MonoSingleton<Game>.Instance.Setup.IsOnline == false )
			{
				return;
			}

			MonoSingleton<DoWOnlineManager>.Instance.Lobby.Gameplay.LeaveGame();
        }

        //___________________________________________ 
        private void ApplicationResumed()
        {
            if( MonoSingleton<Game>.Instance.Setup.IsOnline == false )
            {
                return;
            }

			// Hides every portrait's timer panel before the reconnection popup is shown.
			for( int i = 0; i < m_Portraits.Count; ++i )
			{
				m_Portraits[ i ].SetActiveTimer( false );
			}

            MonoSingleton<DoWOnlineManager>.Instance.ShowReconnectionPopup(
                delegate
                {
                    MonoSingleton<Game>.Instance.ChangeScreen( EScreen.MainMenuScreen );
                } );
        }
    }
}
