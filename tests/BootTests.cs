/*
 * Resets the engine loop before each check. It reads game data back first through RData lookups by
 * guid and by path, then through Savegame after a save and a second reset on the same folder.
 */
using System;
using System.IO;
using BelmeZa;
using com.garrarel.coltexpress;
using UnityEngine;
using Xunit;

namespace Tests
{
	/// <summary>
	/// What the boot rests on: data references by path and by guid, and the two save files.
	/// </summary>
	[Collection("Engine")]
	public class BootTests
	{
		private const string SCENE_MAP_GUID = "4cb8749c222be994db6a6fd806735b90";

		[Fact]
		public void RDataResolvesPathsAndListedGuids()
		{
			EngineLoop.Reset();

			RData lByGuid = new RData(SCENE_MAP_GUID);
			Assert.Equal("Maps/ESceneMap", lByGuid.Path);
			Assert.IsType<ESceneMap>(lByGuid.target);
			// A reference built from the guid must equal one built from its path and type.
			Assert.True(lByGuid == RData.FromPath("Maps/ESceneMap", typeof(ESceneMap)));

			RData lByPath = RData.FromPath("ApplicationConfiguration", typeof(ApplicationConfiguration));
			Assert.Equal("ApplicationConfiguration", lByPath.name);
			Assert.IsType<ApplicationConfiguration>(lByPath.target);

			// Swapping every '4' for '5' gives a guid that no table lists, which must resolve to
			// an empty reference rather than throw.
			Assert.True(RData.IsNullOrEmpty(new RData(SCENE_MAP_GUID.Replace('4', '5'))));
		}

		[Fact]
		public void SaveFilesAreWrittenAndReadBack()
		{
			string lFolder = Path.Combine(Path.GetTempPath(), "boot-tests-" + Guid.NewGuid().ToString("N"));
			try
			{
				EngineLoop.Reset();
				Application.persistentDataPath = lFolder;
				Savegame.Instance.SetSetting("CurrentLanguage", "French");
				Savegame.Instance.SetGameData("GamesPlayed", 3);
				Savegame.Instance.Save(true);

				Assert.True(File.Exists(Path.Combine(lFolder, "coltData")));
				Assert.True(File.Exists(Path.Combine(lFolder, "coltSettings")));

				// The loop is reset again and pointed at the same folder, so the reads below check
				// what Save(true) put in the files.
				EngineLoop.Reset();
				Application.persistentDataPath = lFolder;
				Assert.Equal("French", Savegame.Instance.GetSetting<string>("CurrentLanguage"));
				Assert.Equal(3, Savegame.Instance.GetGameData<int>("GamesPlayed"));
				// Settings and game data are kept apart: a key set as a setting is not found as
				// game data.
				Assert.False(Savegame.Instance.GameDataExist("CurrentLanguage"));
			}
			finally
			{
				EngineLoop.Reset();
				if (Directory.Exists(lFolder))
				{
					Directory.Delete(lFolder, true);
				}
			}
		}
	}
}
