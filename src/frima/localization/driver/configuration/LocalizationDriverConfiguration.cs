namespace frima.localization.driver.configuration
{
	/// <summary>
	/// Where the localization driver finds its texts: under BaseResourcePath, either one file for
	/// all sections or one file a section.
	/// </summary>
	public class LocalizationDriverConfiguration
	{
		public string BaseResourcePath { get; set; }

		public bool SingleFileMode { get; set; }
	}
}
