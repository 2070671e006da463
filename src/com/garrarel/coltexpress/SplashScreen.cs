using System.Collections;
using BelmeZa;
using UnityEngine;

namespace com.garrarel.coltexpress
{
	/// <summary>
	/// The first screen: loads the census and the templates that ship with the game (offline),
	/// then changes to the main menu. When the census or a template cannot be loaded, the error is
	/// logged and the splash stays.
	/// </summary>
	public class SplashScreen : UIScreen
	{
		private const string TemplatesFolder = "SnowstormTemplates";

		private ETemplateErrorCode? m_UpdateResult;

		void Start()
		{
			StartCoroutine(LoadTemplates());
		}

		protected new void OnDestroy()
		{
			if (MonoSingleton<TemplateManager>.IsInstantiated)
			{
				MonoSingleton<TemplateManager>.Instance.OnCheckForUpdateComplete -= OnCheckForUpdateComplete;
			}
			base.OnDestroy();
		}

		private IEnumerator LoadTemplates()
		{
			TemplateManager lTemplateManager = MonoSingleton<TemplateManager>.Instance;
			lTemplateManager.OfflineModePath = Application.streamingAssetsPath + "/" + TemplatesFolder;
			lTemplateManager.OnCheckForUpdateComplete += OnCheckForUpdateComplete;
			lTemplateManager.SetupTemplateManager(true);

			while (m_UpdateResult == null)
			{
				yield return null;
			}
			lTemplateManager.OnCheckForUpdateComplete -= OnCheckForUpdateComplete;

			if (!lTemplateManager.IsTemplatesLoaded)
			{
				Debug.LogError("SplashScreen: the templates could not be loaded (" + m_UpdateResult + ", census " + lTemplateManager.ErrorCode + ")");
				yield break;
			}

			Debug.Log("SplashScreen: " + lTemplateManager.CensusItemsCount + " census items, templates loaded");
			MonoSingleton<Game>.Instance.ChangeScreen(EScreen.MainMenuScreen);
		}

		private void OnCheckForUpdateComplete(ETemplateErrorCode aErrorCode)
		{
			// UpdateStarted only announces the template files' loading; the other codes end the update.
			if (aErrorCode != ETemplateErrorCode.UpdateStarted)
			{
				m_UpdateResult = aErrorCode;
			}
		}
	}
}
