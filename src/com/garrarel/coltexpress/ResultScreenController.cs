/*
 * Result screen that displays a title, a player name, a price text and a character portrait. It
 * returns to the main menu by destroying the game, loading the empty scene, and then showing the
 * main menu once the level change is reported.
 */
using System.Collections;
using BelmeZa;
using FrimaTools;
using UnityEngine;

namespace com.garrarel.coltexpress
{
    public class ResultScreenController : UIScreen
    {
        [SerializeField] private ECharacter m_CharactersId;
        [SerializeField] private TMPro.TextMeshProUGUI m_Title;
        [SerializeField] private TMPro.TextMeshProUGUI m_PlayerName;
        [SerializeField] private TMPro.TextMeshProUGUI m_PlayerPrice;
        [SerializeField] private ImageIgloo m_PlayerPortrait;
        bool ScreenClicked = false;

        private void Start()
        {
            SetPortrait(m_CharactersId);
        }

        public string Title
        {
            get => m_Title.text;
            set => m_Title.text = value;
        }

        public string PlayerName
        {
            get => m_PlayerName.text;
            set => m_PlayerName.text = value;
        }

        public string PlayerPrice
        {
            get => m_PlayerPrice.text;
            set => m_PlayerPrice.text = value;
        }

        /// <summary>
        /// Setting Portrait stores the id and refreshes the sprite at once; Start applies the
        /// serialized id once.
        /// </summary>
        public ECharacter Portrait
        {
            get => m_CharactersId;
            set
            {
                m_CharactersId = value;
                SetPortrait(value);
            }
        }

        private void SetPortrait(ECharacter characterId)
        {
            // The sprite name is the prefix plus the enum member's name, e.g. ECharacter.Django
            // gives "IMG_Portrait_Django".
            m_PlayerPortrait.SpriteName = "IMG_Portrait_" + characterId;
        }

        #region Buttons Presses

        public void GoToMainMenuScreen()
        {
            StartCoroutine(DestroyGame());
        }

        #endregion Buttons Presses

        #region Clean up

        /// <summary>
        /// Unsubscribes itself first, so the handler acts only for the one level change started in
        /// DestroyGame.
        /// </summary>
        private void OnSceneLoaded(string newScene)
        {
            ScreenManager.OnLevelChanged -= OnSceneLoaded;
            MonoSingleton<Game>.Instance.ShowScreen(EScreen.MainMenuScreen);
        }

        public IEnumerator DestroyGame()
        {
            MonoSingleton<Game>.Instance.HideScreen(EScreen.ResultScreen);
            // Waits for the game logic to finish its own teardown before the scene change begins.
            yield return BelmeZa.MonoSingleton<Game>.Instance.Logic.DestroyGame();
            RData vScene = ESceneMap.Value[EScene.EmptyScene];
            // The handler is attached before ChangeLevel so the level change it triggers is not
            // missed.
            ScreenManager.OnLevelChanged += OnSceneLoaded;
            yield return ScreenManager.Instance.ChangeLevel(vScene);
        }

        #endregion Clean up
    }
}
