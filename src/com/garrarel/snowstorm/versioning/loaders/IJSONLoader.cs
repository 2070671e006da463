using System;

namespace com.garrarel.snowstorm.versioning.loaders
{
	/// <summary>
	/// Loads the text of a versioned file, given by its path relative to the loader's folder.
	/// The callback receives null when the file cannot be loaded.
	/// </summary>
	public interface IJSONLoader
	{
		void Load(string aPath, int aVersion, Action<string> aOnLoaded);
	}
}
