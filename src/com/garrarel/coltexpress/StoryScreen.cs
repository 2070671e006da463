/*
 * Lists the chapters of one character's non-tutorial story and starts a story game on the chapter
 * picked. Awake ties each button to a fixed character or chapter index and shows Belle's story
 * first. InitInfos may then switch to another character. SelectCharacter finds the story and shows
 * one button per chapter, enabled up to the saved count. OnClickChapter writes the choice into the
 * game setup before it creates the game.
 */
using System.Collections.Generic;
using System.Linq;
using BelmeZa;
using com.garrarel.coltexpress.templates.Character;
using com.garrarel.coltexpress.templates.Story;
using TMPro;
using UnityEngine.UI;

namespace com.garrarel.coltexpress
{
	/// <summary>
	/// The story menu: choice of a character's story and its chapters, and back to the main menu.
	/// A chapter is open once the one before it is won (the story's save value counts the chapters
	/// won). The screen's init info, when given, is the character whose story is shown.
	/// </summary>
	public class StoryScreen : UIScreen
	{
		public List<Button> m_CharacterButtons = new List<Button>();
		public List<Button> m_ChapterButtons = new List<Button>();
		public TextMeshProUGUI m_StoryTitle;

		private TStory m_Story;

		private void Awake()
		{
			for (int i = 0; i < m_CharacterButtons.Count; i++)
			{
				// Button i selects the character whose enum value is i, so the list's order must
				// follow ECharacter.
				ECharacter lCharacter = (ECharacter)i;
				m_CharacterButtons[i].onClick.AddListener(() => SelectCharacter(lCharacter));
			}
			for (int i = 0; i < m_ChapterButtons.Count; i++)
			{
				// Copied into a local, so each lambda keeps its own index instead of sharing the
				// loop variable.
				int lChapter = i;
				m_ChapterButtons[i].onClick.AddListener(() => OnClickChapter(lChapter));
			}
			SelectCharacter(ECharacter.Belle);
		}

		public override void InitInfos(object aInfos)
		{
			base.InitInfos(aInfos);
			if (aInfos is ECharacter && (ECharacter)aInfos != ECharacter.None)
			{
				SelectCharacter((ECharacter)aInfos);
			}
		}

		public void SelectCharacter(ECharacter aCharacter)
		{
			// Takes the first story that is not a tutorial and whose playable character matches.
			m_Story = TemplateManager.Instance.GetTemplateListByType<TStory>().FirstOrDefault(s => s.storyType != (int)EStoryType.Tutorial
				&& TemplateManager.Instance.GetTemplate<TCharacter>(s.characterToPlay).character == (int)aCharacter);
			// With no story found, the title and chapter buttons keep what they showed before.
			if (m_Story == null)
			{
				return;
			}
			m_StoryTitle.text = LocalizationUtil.LocalizeCharacterName(aCharacter);
			int lChaptersWon = MonoSingleton<Savegame>.Instance.GetGameData<int>(m_Story.Name);
			for (int i = 0; i < m_ChapterButtons.Count; i++)
			{
				bool lExists = i < m_Story.chapters.Count;
				m_ChapterButtons[i].gameObject.SetActive(lExists);
				if (lExists)
				{
					// For example, with 2 chapters won, buttons 0 to 2 are enabled: the two won
					// and the next one.
					m_ChapterButtons[i].interactable = i <= lChaptersWon;
					// The label key takes the chapter's 1-based number, followed by the chapter
					// template's name.
					m_ChapterButtons[i].GetComponent<TextMeshProUGUI>().text = LocalizationUtil.LocalizeString(ELocalizationSection.StoryGeneral, "LABEL_STORY_CHAPTER" + (i + 1))
						+ " - " + TemplateManager.Instance.GetTemplate<TChapter>(m_Story.chapters[i]).Name;
				}
			}
		}

		public void OnClickChapter(int aChapterIndex)
		{
			Game.Instance.Setup.GameMode = EGameMode.Story;
			Game.Instance.Setup.StoryTemplate = m_Story;
			Game.Instance.Setup.CurrentChapterIndex = aChapterIndex;
			Game.Instance.Setup.IsOnline = false;
			Game.Instance.CreateGame(EScreen.StoryScreen);
		}

		public void SetCamera(bool aEnabled)
		{
			// Only the first screen camera is switched; a null entry is skipped.
			if (m_ScreenCameras.Count > 0)
			{
				var cam = m_ScreenCameras[0];
				if (cam != null)
					cam.enabled = aEnabled;
			}
		}

		public void OnClickBack()
		{
			Game.Instance.ChangeScreen(EScreen.MainMenuScreen);
		}
	}
}
