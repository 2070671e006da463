/// <summary>
/// Values run 0..n-1 without gaps: LocalizationUtil loads every section by casting the index.
/// </summary>
public enum ELocalizationSection
{
	MainMenuPopUps = 0,
	ChooseCharacter,
	InGame,
	Leaderboard,
	Legal,
	Online,
	Options,
	PauseScreen,
	Profile,
	Rules,
	ServerBrowser,
	Tutorial,
	StoryGeneral,
	StoryBelle,
	StoryCheyenne,
	StoryDjango,
	StoryDoc,
	StoryGhost,
	StoryTuco
}
