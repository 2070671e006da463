/*
 * Fills one profile list row from an achievement. SetElement rewrites the AchievementData's
 * localization section, progress text and medal image before the base element displays it. It also
 * keeps the row's selected mark in step with AchievementManager through
 * OnSelectedAchievementChanged until OnDestroy unsubscribes.
 */
using BelmeZa;
using UnityEngine;

namespace com.garrarel.coltexpress
{
	public class ProfileAchievementElement : ScrollListElement
	{
		private EAchievement m_Achievement;

		public void SetElement(AchievementData aData)
		{
			m_Achievement = aData.m_Achievement;
			aData.m_LocSection = ELocalizationSection.Profile;
			// The progress text is current over total, e.g. 3 of 10 gives "3/ 10".
			aData.m_Category = aData.m_CurrentCount + "/ " + aData.GetCompletionCount();
			// A completion level outside the three medals leaves m_Image unchanged.
			switch (aData.GetCompletion())
			{
			case EAchievementCompletion.Bronze:
				aData.m_Image = "IMG_UI_Illus_Leaderboards_Bronze";
				break;
			case EAchievementCompletion.Silver:
				aData.m_Image = "IMG_UI_Illus_Leaderboards_Silver";
				break;
			case EAchievementCompletion.Gold:
				aData.m_Image = "IMG_UI_Illus_Leaderboards";
				break;
			}
			// The mark is set now, before any change event has fired.
			UpdateCheckMark();
			MonoSingleton<AchievementManager>.Instance.OnSelectedAchievementChanged += UpdateCheckMark;
			base.SetElement(aData);
		}

		private void OnDestroy()
		{
			MonoSingleton<AchievementManager>.Instance.OnSelectedAchievementChanged -= UpdateCheckMark;
		}

		public void Select()
		{
			// The choice is saved to disk at once.
			MonoSingleton<AchievementManager>.Instance.SelectedAchievement = m_Achievement;
			MonoSingleton<Savegame>.Instance.Save();
		}

		private void UpdateCheckMark()
		{
			m_Selected.SetActive(MonoSingleton<AchievementManager>.Instance.SelectedAchievement == m_Achievement);
		}
	}
}
