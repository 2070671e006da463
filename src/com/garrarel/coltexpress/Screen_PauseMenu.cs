/*
 * Runs the in-game pause screen. Opening it disables the gameplay camera and multitouch and,
 * offline only, freezes time and game logic. InitInfos picks the panels and retry button
 * visibility by game mode, and the button handlers resume, quit or retry.
 */
using System.Collections;
using allalor.coltexpress.input;
using BelmeZa;
using UnityEngine;
using UnityEngine.UI;

namespace com.garrarel.coltexpress
{
    public class Screen_PauseMenu : UIScreen
    {
        public PauseGameDetails   GameDetails;
        public PauseObjective     Objective;
        public PauseMechanics     Mechanics;
        public ButtonIgloo        BackToGame;
        public CanvasGroup        RetryButtonCanvasGroup;
        
        public void Start()
        {
            if ( !Game.Instance.Setup.IsOnline )
            {
                Time.timeScale = 0;
                Game.Instance.Logic.PauseGame();
            }
            InputManager.Instance.BlockMultitouch();
            CameraUtils.GameplayCamera.SetCamera( false );
        }

        public override void InitInfos( object aInfos )
        {
            base.InitInfos( aInfos );

            if ( Game.Instance.Setup.GameMode == EGameMode.Story )
            {
                GameDetails.gameObject.SetActive( false );
                Objective.gameObject.SetActive( true );
                Mechanics.gameObject.SetActive( true );
                Objective.Populate();

                RetryButtonCanvasGroup.alpha = 1.0f;
                // Alpha alone only hides the button; raycast blocking and interactable are
                // switched with it so the hidden button cannot be clicked.
                RetryButtonCanvasGroup.blocksRaycasts = RetryButtonCanvasGroup.interactable = true;
            }
            else
            {
                GameDetails.gameObject.SetActive( true );
                Objective.gameObject.SetActive( false );
                Mechanics.gameObject.SetActive( false );
                GameDetails.Populate();

                RetryButtonCanvasGroup.alpha = 0.0f;
                RetryButtonCanvasGroup.blocksRaycasts = RetryButtonCanvasGroup.interactable = false;
            }
        }

        public void OnBackToGame()
        {
            Debug.Log( "Scree_PauseMenu.OnBackToGame()" );

            CameraUtils.GameplayCamera.SetCamera( true );

            // The time scale is reset even online, where Start left it untouched.
            Time.timeScale = 1;
            Game.Instance.HideScreen( EScreen.PauseMenuScreen );
            
            InputManager.Instance.UnblockMultitouch();

            if ( !Game.Instance.Setup.IsOnline )
            {
                Game.Instance.Logic.ResumeGame();
            }
        }

        public void OnQuitToMenu()
        {
            Debug.Log("Screen_PauseMenu::OnQuitToMenu");
            AmplitudeManager.Instance.LogTutoEvent(true, false);
            // Restored before the coroutine starts: WaitForSeconds counts scaled time, so at a
            // scale of 0 the delayed hide would never fire.
            Time.timeScale = 1;
            StartCoroutine( HideScreen(1.0f) );



            // Story games other than the tutorial return to the story screen; every other case,
            // including the tutorial, goes to the main menu.
            if ( Game.Instance.Setup.GameMode == EGameMode.Story 
                && Game.Instance.Setup.StoryTemplate.storyType != (int)EStoryType.Tutorial )
            {
                Game.Instance.QuitGame( EEndGameReason.QuitPauseScreen, EScreen.StoryScreen );
            }
            else
            {
                Game.Instance.QuitGame( EEndGameReason.QuitPauseScreen, EScreen.MainMenuScreen );
            }
        }

        private IEnumerator HideScreen( float aDelay )
        {
            // The screen stays up for the delay, while QuitGame or Retry proceed as soon as the
            // coroutine has started.
            yield return new WaitForSeconds( aDelay );
            Game.Instance.HideScreen( EScreen.PauseMenuScreen );
        }

        public void OnRetryStory()
        {
            CameraUtils.GameplayCamera.SetCamera( true );

            // Same order as in OnQuitToMenu, so the one-second hide can elapse.
            Time.timeScale = 1;
            StartCoroutine( HideScreen(1.0f) );

            Game.Instance.Retry( EEndGameReason.RetryPauseScreen );
        }
    }
}
