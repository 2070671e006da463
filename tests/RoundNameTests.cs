using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using BelmeZa;
using com.garrarel.coltexpress;
using com.garrarel.coltexpress.templates.Rounds;
using UnityEngine;
using Xunit;

namespace Tests
{
	/// <summary>
	/// The round popup's title and the HUD's round card show the round template's roundName
	/// through the InGame texts: every round template has one, in every language the game ships.
	/// </summary>
	[Collection("Engine")]
	public class RoundNameTests : IDisposable
	{
		private readonly string m_Folder = Path.Combine(Path.GetTempPath(), "round-names-" + Guid.NewGuid().ToString("N"));

		public RoundNameTests()
		{
			EngineLoop.Reset();
			Application.persistentDataPath = m_Folder;
		}

		public void Dispose()
		{
			EngineLoop.Reset();
			LocalizationUtil.SetActiveCultureInfo(ELanguage.English);
			if (Directory.Exists(m_Folder))
			{
				Directory.Delete(m_Folder, true);
			}
		}

		[Fact]
		public void EveryRoundTemplateNameHasAnInGameTextInEnglishAndFrench()
		{
			Host.Program.Boot();
			Assert.True(EngineLoop.RunUntil(() => MonoSingleton<TemplateManager>.Instance.IsTemplatesLoaded, 30f));
			List<TRound> lRounds = MonoSingleton<TemplateManager>.Instance.GetTemplateList<TRound>();
			Assert.NotEmpty(lRounds);

			List<string> lMissing = new List<string>();
			foreach (ELanguage lLanguage in new[] { ELanguage.English, ELanguage.French })
			{
				LocalizationUtil.SetActiveCultureInfo(lLanguage);
				Assert.Equal(lLanguage.ToShortCode(), frima.common.patterns.Singleton<frima.localization.driver.LocalizationDriver>.Instance.Language);
				lMissing.AddRange(lRounds.Where(aRound => string.IsNullOrEmpty(aRound.roundName) || LocalizationUtil.LocalizeString(ELocalizationSection.InGame, aRound.roundName) == aRound.roundName)
					.Select(aRound => lLanguage + ": " + aRound.Id + " (" + aRound.roundName + ")"));
			}
			Assert.Empty(lMissing);
		}
	}
}
