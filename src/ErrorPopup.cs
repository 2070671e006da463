/*
 * Fills a generic popup's Text either from an error code or from a given string. Network and
 * server codes share one general localized message that carries the code's number, while a
 * duplicate session builds a two-line message and also acts on the game. Those actions run when
 * the text is set and when OK is clicked.
 */
using UnityEngine;
using com.zenmerix.@async;
using com.garrarel.coltexpress;

public class ErrorPopup : GenericPopupScreen
{
    public ErrorCode m_ErrorCode { get; private set; }

    public void SetErrorText(ErrorCode aErrorCode)
    {
        string lText = string.Empty;

        if (aErrorCode == ErrorCode.SERVEUR_HS ||
            aErrorCode == ErrorCode.DIVERS ||
            aErrorCode == ErrorCode.DB_CNX_HS ||
            aErrorCode == ErrorCode.TIMEOUT_EXPIRE ||
            aErrorCode == ErrorCode.NO_NETWORK ||
            aErrorCode == ErrorCode.TRY_WITH_ANOTHER_HOST ||
            aErrorCode == ErrorCode.QUEUES_OVERFLOW ||
            aErrorCode == ErrorCode.QUEUES_FULL ||
            aErrorCode == ErrorCode.PLAYER_ALREADY_CONNECTED ||
            aErrorCode == ErrorCode.GAME_SERVER_CNXION_ERROR ||
            aErrorCode == ErrorCode.PLAYER_IS_NOT_ALLOWED_TO_PLAY_GAME ||
            aErrorCode == ErrorCode.PLAYER_IS_JUST_USING_TOOLS ||
            aErrorCode == ErrorCode.INIT_CONNECT_TO_PLAYREAL ||
            aErrorCode == ErrorCode.SERVER_IN_MAINTENANCE)
        {
            // The code's integer value is the only format argument, so the localized template
            // decides where that number appears.
            lText = string.Format(LocalizationUtil.LocalizeString(ELocalizationSection.MainMenuPopUps, "LABEL_MAIN_POPUP_ERROR_NETWORK_GENERAL"), (int)aErrorCode);
        }
        else if (aErrorCode == ErrorCode.DUPLICATES_SESSION)
        {
            lText = LocalizationUtil.LocalizeString(ELocalizationSection.MainMenuPopUps, "LABEL_MAIN_POPUP_ERROR_DUPLICATE_SESSION");
            lText += "\n";
            lText += LocalizationUtil.LocalizeString(ELocalizationSection.Online, "ERROR_DISCONNECT");

            // This runs as soon as the text is set, before the player dismisses the popup.
            BelmeZa.MonoSingleton<Game>.Instance.DuplicateSession();
            // Each call with this code adds another handler, so OK would run the end-game
            // behaviour once per call.
            OnOkClick += (() =>
            {
                BelmeZa.MonoSingleton<Game>.Instance.NetworkErrorBehaviour(EEndGameReason.DuplicateSession);
            });
        }
        else
        {
            // Any other code leaves lText empty, so the popup shows blank text.
            Debug.Log("No process " + aErrorCode.ToString());
        }

        Text = lText;
    }

    /// <summary>
    /// The text is shown as given, with no localization or code mapping.
    /// </summary>
    public void SetErrorText(string aDesc)
    {
        Text = aDesc;
    }
}
