using System;
using System.IO;
using BelmeZa;
using com.garrarel.coltexpress.templates;
using UnityEngine;
using Xunit;

namespace Tests
{
	/// <summary>
	/// The offline census and template loading from a folder, as the splash starts it: a template
	/// file that is missing fails the whole load when its CName names a type, and is skipped when
	/// it does not; loaded templates are read back through TemplateManagerExtensions.
	/// </summary>
	[Collection("Engine")]
	public class TemplateTests : IDisposable
	{
		private readonly string m_Folder = Path.Combine(Path.GetTempPath(), "templates-" + Guid.NewGuid().ToString("N"));
		private readonly string m_SettingsId = "Settings-" + Guid.NewGuid().ToString("N");

		public TemplateTests()
		{
			EngineLoop.Reset();
			Application.persistentDataPath = Path.Combine(m_Folder, "save");
		}

		public void Dispose()
		{
			EngineLoop.Reset();
			Directory.Delete(m_Folder, true);
			// The template and census caches are plain static singletons: the next game must not see this test's census.
			ForgetSingleton<com.garrarel.snowstorm.template.TemplateManager>();
			ForgetSingleton<com.garrarel.snowstorm.versioning.census.CensusCache>();
		}

		private static void ForgetSingleton<T>() where T : class, new()
		{
			typeof(frima.common.patterns.Singleton<T>).GetField("s_Instance", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static).SetValue(null, null);
		}

		private void WriteFile(string aPath, string aText)
		{
			string lPath = Path.Combine(m_Folder, "versionables", aPath);
			Directory.CreateDirectory(Path.GetDirectoryName(lPath));
			File.WriteAllText(lPath, aText);
		}

		private static string CensusLine(string aId, string aCName, string aPath)
		{
			return "{\"Id\":\"" + aId + "\",\"Version\":1,\"CensusItemType\":\"TEMPLATE\",\"CName\":\"" + aCName + "\",\"Path\":\"" + aPath + "\"}";
		}

		private ETemplateErrorCode LoadCensus(string aMissingCName)
		{
			WriteFile("versioning/V1/census.json", "[" +
				CensusLine(m_SettingsId, typeof(TGameSettings).FullName, "templates/Settings.json") + "," +
				CensusLine("Missing", aMissingCName, "templates/Missing.json") + "]");
			WriteFile("templates/Settings.json", "{\"Id\":\"" + m_SettingsId + "\",\"defaultDeck\":\"Deck\"}");

			TemplateManager lManager = MonoSingleton<TemplateManager>.Instance;
			lManager.OfflineModePath = m_Folder;
			ETemplateErrorCode lResult = ETemplateErrorCode.UpdateStarted;
			lManager.OnCheckForUpdateComplete += aCode => lResult = aCode;
			lManager.SetupTemplateManager(true);

			Assert.True(EngineLoop.RunUntil(() => lResult != ETemplateErrorCode.UpdateStarted, 5f));
			Assert.Equal(2, lManager.CensusItemsCount);
			return lResult;
		}

		[Fact]
		public void MissingTemplateOfAKnownTypeFailsTheLoad()
		{
			Assert.Equal(ETemplateErrorCode.UpdateFailed, LoadCensus(typeof(com.garrarel.coltexpress.templates.Train.TWagon).FullName));
			Assert.False(MonoSingleton<TemplateManager>.Instance.IsTemplatesLoaded);
		}

		[Fact]
		public void MissingTemplateOfAnUnknownTypeIsSkippedAndTheOthersReadBack()
		{
			Assert.Equal(ETemplateErrorCode.UpdateComplete, LoadCensus("NoSuchTemplate"));
			TemplateManager lManager = MonoSingleton<TemplateManager>.Instance;
			Assert.True(lManager.IsTemplatesLoaded);

			TGameSettings lSettings = lManager.GetTemplate<TGameSettings>(m_SettingsId);
			Assert.Equal("Deck", lSettings.defaultDeck);
			Assert.Contains(lSettings, lManager.GetTemplateListByType<TGameSettings>());
		}
	}
}
