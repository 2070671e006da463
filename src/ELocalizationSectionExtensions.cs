public static class ELocalizationSectionExtensions
{
	/// <summary>
	/// The section's name in the localization resources, e.g. "MainMenuPopUps".
	/// </summary>
	public static string ToSectionString(this ELocalizationSection aSection)
	{
		return aSection.ToString();
	}
}
