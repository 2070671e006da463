using System.Collections.Generic;
using BelmeZa;
using TMPro;
using UnityEngine;

namespace com.garrarel.coltexpress
{
	/// <summary>
	/// Pause menu panel listing the story objectives, each with its status; the story result
	/// screen shows it too, filled when it is enabled.
	/// </summary>
	public class PauseObjective : MonoBehaviour
	{
		public TextMeshProUGUI m_Objectives;

		private void OnEnable()
		{
			Populate();
		}

		public void Populate()
		{
			List<string> lines = new List<string>();
			foreach (StoryObjective objective in MonoSingleton<StoryObjectiveManager>.Instance.GetAllObjectives())
			{
				lines.Add("[" + LocalizationUtil.LocalizeString(ELocalizationSection.PauseScreen, "PAUSE_OBJECTIVE_" + objective.Status.ToString().ToUpper()) + "] " + objective.Description);
			}
			m_Objectives.text = string.Join("\n", lines.ToArray());
		}
	}
}
