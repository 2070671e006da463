using System;
using UnityEngine;
using BelmeZa;

/// <summary>
/// Holds the application's configuration and content status, and tells listeners when the
/// application is paused and resumed.
/// </summary>
public class ApplicationManager : MonoSingleton<ApplicationManager>
{
	private const string CONFIGURATION_PATH = "ApplicationConfiguration";

	[SerializeField]
	private ApplicationConfiguration m_Configuration;

	public event Action ApplicationPaused;
	public event Action ApplicationResumed;

	/// <summary>
	/// Without a configuration set on the object, the one at Resources/ApplicationConfiguration is
	/// used, or else the default values.
	/// </summary>
	public ApplicationConfiguration Configuration
	{
		get
		{
			if (m_Configuration == null)
			{
				m_Configuration = Resources.Load<ApplicationConfiguration>(CONFIGURATION_PATH);
				if (m_Configuration == null)
				{
					m_Configuration = new ApplicationConfiguration();
				}
			}
			return m_Configuration;
		}
	}

	public GameStatusData GameStatusData { get; set; }

	private void OnApplicationPause(bool aPaused)
	{
		Action xHandler = aPaused ? ApplicationPaused : ApplicationResumed;
		if (xHandler != null)
		{
			xHandler();
		}
	}
}
