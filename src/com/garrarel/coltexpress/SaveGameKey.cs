/*
 * Holds the string keys under which values are stored in and read from the game-data and settings
 * stores kept by Savegame. Savegame itself reads the online login, password and player-id keys and
 * three profile counters, while the other constants serve only as shared names for entries.
 */
namespace com.garrarel.coltexpress
{
    /// <summary>
    /// Each value is the literal key in the stored dictionaries, so changing one makes entries
    /// saved under the old string unreachable: Savegame.Get then returns the type's default (0,
    /// false or null) as if the key had never been set.
    /// </summary>
    public class SaveGameKey
    {
        public const string STORY__LAST_SELECTED = "LastStorySelected";
        public const string STORY__FIRST_TIME = "FirstTimeStory";
        public const string SOUND__VOLUME = "VolumeSound";
        public const string SOUND__MUTE_MUSIC = "MuteMusic";
        public const string SOUND__MUTE_SFX = "MuteSFX";
        public const string LOCALIZATION__LANGUAGE = "CurrentLanguage";
        public const string GAMEMODE__QUICK_PLAY_IS_ONLINE = "OnlineSelectedQuickPlay";
        public const string GAMEMODE__CUSTOM_PLAY_IS_ONLINE = "OnlineSelectedCustumPlay";
        public const string GAMESETTINGS__SHOW_ICON_OPPONENT = "ShowIconOpponent";
        public const string GAMESETTINGS__NOTIFICATIONS = "NotificationsInvitation";
        
        /// <summary>
        /// Savegame keeps the login and password entries when a different account signs in and
        /// wipes everything else, and stores the player id as a Local entry that
        /// CheckUserHasChanged reads back as an int.
        /// </summary>
        public const string ONLINE__LOGIN = "login";
        public const string ONLINE__PASSWORD = "password";
        public const string ONLINE__KARMA = "karma";
        public const string ONLINE__ID = "playerID";
        
        public const string SELECTED_ENVIRONNEMENT = "SelectedEnv";

        /// <summary>
        /// Games won, best looters and gunslinger are read as ints and sent to the leaderboard
        /// after each successful server post; a missing entry is sent as 0.
        /// </summary>
        public const string PROFILE__TOTAL_LOOT = "TotalLoot";
        public const string PROFILE__BULLET_FIRED = "BulletsFired";
        public const string PROFILE__GAMES_PLAYED = "GamesPlayed";
        public const string PROFILE__BEST_LOOTERS = "BestLooters";
        public const string PROFILE__GUNSLINGER = "GunSliver";
        public const string PROFILE__GAMES_WON = "GamesWon";

        public const string PROFILE__CUR_ACHIVEMENT = "CurrentAchivement";
        public const string PROFILE__NAME = "ProfileName";
        public const string PROFILE__RANK = "ProfileRank";
        public const string PROFILE__CLASSIC_GAMES_PLAYED = "ClassicGamesPlayed";
        public const string PROFILE__CLASSIC_GAMES_PLAYED_ONLINE = "ClassicGamesPlayedOnline";
        public const string PROFILE__STORY_GAMES_PLAYED = "StoryGamesPlayed";
        
        public const string PROFILE__INVITE_NOTIFICATION = "InviteNotification";

        public const string SERVER__PUBLIC_TOKEN = "publicAccessToken";
        public const string SERVER__PUBLIC_REFRESH_TOKEN = "PublicRefreshToken";
        public const string SERVER__PRIVATE_TOKEN = "PrivateAccessToken";
        public const string SERVER__PRIVATE_REFRESH_TOKEN = "PrivateRefreshToken";
        
        public const string RATE_POPUP_DO_NOT_SHOW_AGAIN = "DoNotShowRatePopupAgain";
        public const string RATE_POPUP_SHOW_LATER = "ShowRatePopupLater";
        public const string RATE_POPUP_NUMBER_GAMES_PLAYED_WHEN_SHOWED_LAST = "NumGamePlayedWhenShowRatePopup";

        public const string LAST_STORY_PLAYED_CHAR = "LastStoryPlayedChar";
        public const string LAST_CHAT_NOTIFICATION = "LastChatNotification";
    }
}
