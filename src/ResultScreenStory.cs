/*
 * Shows the end-of-chapter screen in story mode. Awake picks the button layout and localization
 * keys from the game's shared Setup, and Start shows the winner popup. The two button paths tear
 * the screen down before either quitting to the main menu or relaunching through Retry. Both share
 * the same teardown: stop the character music, dismiss the popup and hide this screen.
 * GoToNextChapter only adjusts Setup before reusing that path.
 */
using com.garrarel.coltexpress;
using BelmeZa;
using UnityEngine;

public class ResultScreenStory : UIScreen
{
    public PopupWinner WinnerPopup;

    public GameObject GoToMenuButton;
    public GameObject CenterGoToMenuButton;
    public GameObject GoToNextChapterButton;
    public AutoLocalization LocTool;
    public AutoLocalization LocToolWinnerName;
    private void Awake()
    {
        // UpdateUI runs first so the buttons match the current chapter before the labels are set.
        UpdateUI();
        var chapterIndex = MonoSingleton<Game>.Instance.Setup.CurrentChapterIndex;
        // Chapter indices are zero-based, so index 0 selects the chapter 1 label; an index outside
        // 0 to 4 matches no case and leaves the label key unchanged.
        switch (chapterIndex + 1)
        {
            case 1:
                LocTool.SetNewKey("LABEL_STORY_CHAPTER1");
                break;
            case 2:
                LocTool.SetNewKey("LABEL_STORY_CHAPTER2");
                break;
            case 3:
                LocTool.SetNewKey("LABEL_STORY_CHAPTER3");
                break;
            case 4:
                LocTool.SetNewKey("LABEL_STORY_CHAPTER4");
                break;
            case 5:
                LocTool.SetNewKey("LABEL_STORY_CHAPTER5");
                break;
        }

        // The name label comes from the story template's character, while the popup in Start uses
        // Setup.SelectedCharacter.
        var character = (ECharacter)MonoSingleton<TemplateManager>.Instance
            .GetTemplate<com.garrarel.coltexpress.templates.Character.TCharacter>(MonoSingleton<Game>.Instance.Setup.StoryTemplate
                .characterToPlay).character;
        switch (character)
        {
            case ECharacter.Django:
                LocToolWinnerName.SetNewKey("LABEL_DJANGO_NAME");
                break;
            case ECharacter.Cheyenne:
                LocToolWinnerName.SetNewKey("LABEL_CHEYENNE_NAME");
                break;
            case ECharacter.Ghost:
                LocToolWinnerName.SetNewKey("LABEL_GHOST_NAME");
                break;
            case ECharacter.Belle:
                LocToolWinnerName.SetNewKey("LABEL_BELLE_NAME");
                break;
            case ECharacter.Doc:
                LocToolWinnerName.SetNewKey("LABEL_DOC_NAME");
                break;
            case ECharacter.Tuco:
                LocToolWinnerName.SetNewKey("LABEL_TUCO_NAME");
                break;
        }

        // Tutorial stories hide the chapter label entirely.
        if (MonoSingleton<Game>.Instance.Setup.StoryTemplate.storyType == (int)EStoryType.Tutorial)
            LocTool.gameObject.SetActive(false);
    }

    private void Start()
    {
        // Keeps the popup up until one of the button handlers calls GoAway.
        WinnerPopup.HideOnClick = false;
        WinnerPopup.Activate(MonoSingleton<Game>.Instance.Setup.SelectedCharacter, string.Empty, EAchievementCompletion.None, null);
    }

    public void QuitToMenu()
    {
        MonoSingleton<SoundManager>.Instance.StopMusicCharacter(MonoSingleton<Game>.Instance.Setup.SelectedCharacter);
        WinnerPopup.GoAway();
        MonoSingleton<Game>.Instance.HideScreen(EScreen.ResultScreenStory);
        MonoSingleton<Game>.Instance.QuitGame(EEndGameReason.QuitResultScreen, EScreen.MainMenuScreen, false, null);
    }

    public void GoToNextChapter()
    {
        // Setup is changed before RestartGame, so Retry runs with the continue-story launch method
        // and the incremented chapter index already in place.
        MonoSingleton<Game>.Instance.Setup.LaunchMethod = ELaunchMethod.ContinueStory;
        MonoSingleton<Game>.Instance.Setup.CurrentChapterIndex++;
        RestartGame();
    }

    public void RestartGame()
    {
        MonoSingleton<SoundManager>.Instance.StopMusicCharacter(MonoSingleton<Game>.Instance.Setup.SelectedCharacter);
        WinnerPopup.GoAway();
        MonoSingleton<Game>.Instance.HideScreen(EScreen.ResultScreenStory);
        MonoSingleton<Game>.Instance.Retry(EEndGameReason.NextChapterResultScreen);
    }


    /// <summary>
    /// The last chapter is index chapters.Count - 1, e.g. 2 in a three-chapter story; there only
    /// the centered menu button shows, otherwise the next-chapter and side menu buttons show
    /// together.
    /// </summary>
    private void UpdateUI()
    {
        if (MonoSingleton<Game>.Instance.Setup.CurrentChapterIndex ==
            MonoSingleton<Game>.Instance.Setup.StoryTemplate.chapters.Count - 1)
        {
            GoToNextChapterButton.SetActive(false);
            CenterGoToMenuButton.SetActive(true);
            GoToMenuButton.SetActive(false);
        }
        else
        {
            GoToNextChapterButton.SetActive(true);
            CenterGoToMenuButton.SetActive(false);
            GoToMenuButton.SetActive(true);
        }
    }
}
