/*
 * Runs the classic-mode menu, where an online toggle decides how quick play starts. The toggle's
 * starting value comes from the screen's init info. When the toggle is on, quick play goes through
 * the login popup, then a version check, then matchmaking. When it is off, quick play goes
 * straight to character selection with a random variant and player count. Server browser and
 * leaderboard also open only from the login popup's callback, and quick play, custom game and back
 * each save the toggle state under the same setting.
 */
using UnityEngine;
using System.Collections.Generic;
using BelmeZa;
using com.garrarel.coltexpress;

public class ClassicModeScreenController : UIScreen
{
    #region Toggle Handling
    public ToggleIgloo OnlineToggleSwitch;

    public override void InitInfos(object aInfos)
    {
        // aInfos must be a boxed bool, or this cast throws.
        OnlineToggleSwitch.isOn = (bool)aInfos;

        OnlineToggleSwitch.onValueChanged.AddListener(OnToggleOnlineValueChanged);

        base.InitInfos(aInfos);
    }

    public void OnDestroy()
    {
        // Detaches the listener added in InitInfos.
        OnlineToggleSwitch.onValueChanged.RemoveListener(OnToggleOnlineValueChanged);
    }

    public void SetCamera(bool aEnabled)
    {
        // Only the first entry of m_ScreenCameras is switched; an empty list or a null first entry
        // leaves everything unchanged.
        if (m_ScreenCameras.Count > 0)
        {
            var cam = m_ScreenCameras[0];
            if (cam != null)
                cam.enabled = aEnabled;
        }
    }
    #endregion Toggle Handling

    public void OnQuickPlayClick()
    {
        Game.Instance.Setup.IsQuickPlay = true;

        Game.Instance.Setup.GameMode = EGameMode.Classic;

        Game.Instance.Setup.IsOnline = OnlineToggleSwitch.isOn;

        Savegame.Instance.SetSetting("OnlineSelectedQuickPlay", OnlineToggleSwitch.isOn ? 1 : 0);

        // Drops any leftover invitation option so quick play does not inherit it from an earlier
        // setup.
        if (Game.Instance.Setup.OptionIsActive(EGameOption.InvitationGame))
        {
            Game.Instance.Setup.Options.Remove(EGameOption.InvitationGame);
        }

        if (Game.Instance.Setup.IsOnline)
        {
            Game.Instance.ShowLoginPopup(ValidateVersion);
        }
        else
        {
            Game.Instance.HideScreen(EScreen.MenuTopScreen);

            Game.Instance.Setup.GameMode = EGameMode.Classic;

            Game.Instance.Setup.SetRandomUnlockedVariant();

            Game.Instance.Setup.NumberOfPlayers = UnityRandom.Value.NextInt(3, 7);

            Game.Instance.ChangeScreen(EScreen.CharacterSelectionScreen);
        }
    }

    private void ValidateVersion()
    {
        Game.Instance.OnlineVersionChecker.HasLatestVersion(OnVersionValidateQuickPlay);
    }

    private void OnVersionValidateQuickPlay(bool success, bool hasLatestVersion)
    {
        // Only a check that succeeds and reports an old version stops here; a failed check still
        // falls through to matchmaking.
        if (success && !hasLatestVersion)
        {
            Game.Instance.ShowNeedToUpdatePopup();
        }
        else
        {
            ShowMatchmaking();
        }
    }

    private void ShowMatchmaking()
    {
        Game.Instance.HideScreen(EScreen.MenuTopScreen);

        // Matchmaking is opened as a public game with game_id -1, and the classic screen is hidden
        // only after it is shown.
        ScreenMatchMakingInfos theInfos = new ScreenMatchMakingInfos();
        theInfos.PrivateGame = false;
        theInfos.Details = new com.zenmerix.@async.GameDetails() { game_id = -1 };
        Game.Instance.ShowScreen(EScreen.MatchMakingScreen, theInfos, 10, false);
        Game.Instance.HideScreen(EScreen.ClassicModeScreen);
    }

    public void OnServerBrowserClick()
    {
        Game.Instance.ShowLoginPopup(ShowServerBrowser);
    }

    private void ShowServerBrowser()
    {
        Game.Instance.ShowScreen(EScreen.ServerBrowser);
    }

    public void OnLeaderboardClick()
    {
        Game.Instance.ShowLoginPopup(ShowLeaderboard);
    }

    private void ShowLeaderboard()
    {
        Game.Instance.ShowScreen(EScreen.LeaderboardScreen);
    }

    public void OnClickCustomGame()
    {
        Savegame.Instance.SetSetting("OnlineSelectedQuickPlay", OnlineToggleSwitch.isOn ? 1 : 0);

        // The custom game screen always opens offline with 4 players; the toggle state is only
        // saved, not passed on.
        CustomGameScreenInfos customInfo = new CustomGameScreenInfos();
        customInfo.nbPlayer = 4;
        customInfo.isOnline = false;
        Game.Instance.ShowScreen(EScreen.CustomGameScreen, customInfo);
    }

    public void OnBackButtonClicked()
    {
        Savegame.Instance.SetSetting("OnlineSelectedQuickPlay", OnlineToggleSwitch.isOn ? 1 : 0);
        Game.Instance.ChangeScreen(EScreen.MainMenuScreen);
    }

    public void OnToggleOnlineValueChanged(bool aIsOn)
    {
        SoundManager.Instance.PlaySound(EUISounds.SwitchClick, null);
    }
}
