/// <summary>
/// Kinds of analytics events that AmplitudeManager writes to the log.
/// </summary>
public enum AmplitudeEvent
{
	ScreenDisplay,
	MatchStart,
	MatchStop,
	Milestone,
	AchievementDone,
	FriendManagement,
	SettingChange,
	Tutorial
}
