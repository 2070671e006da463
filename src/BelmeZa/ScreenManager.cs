using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace BelmeZa
{
    /// <summary>
    /// Shows, hides and changes the screens, each on a layer, and loads the levels. Every call that
    /// takes time returns a coroutine to yield on.
    /// A screen is an instance of the prefab its RData names, made under the root of its layer.
    /// The calls that name no layer use the layer the screen's prefab declares (UIScreen.m_Layer).
    /// InitInfos runs only when a show or change gives infos (screens cast them without a null check).
    /// Within a layer, a higher priority is drawn above; among equal priorities, the last shown.
    /// </summary>
    public class ScreenManager : MonoSingleton<ScreenManager>
    {
        public enum Layer
        {
            Background,
            Default,
            Hud,
            Popup,
            PauseMenu,
            Tutorial,
            Transition
        }

        private class ShownScreen
        {
            public RData m_Data;
            public UIScreen m_Screen;
            public Layer m_Layer;
            public int m_Priority;
        }

        private const string DEFAULT_TRANSITION_PATH = "Screens/P_DefaultTransition";
        private const int LAYER_SORTING_STEP = 100;

        public static event Action<string> OnLevelChanged;
        public static event Action<RData, UIScreen> OnScreenLoaded;
        public static event Action<RData, UIScreen> OnScreenAnimationInDone;

        /// <summary>
        /// The screen shown on the Transition layer while ChangeLevel loads a level.
        /// </summary>
        [SerializeField]
        private RData m_DefaultTransition = RData.FromPath(DEFAULT_TRANSITION_PATH, typeof(GameObject));

        private readonly List<ShownScreen> m_ShownScreens = new List<ShownScreen>();
        private Transform[] m_LayerRoots;

        protected override void Init()
        {
            DontDestroyOnLoad(gameObject);
            Array xLayers = Enum.GetValues(typeof(Layer));
            m_LayerRoots = new Transform[xLayers.Length];
            foreach (Layer xLayer in xLayers)
            {
                GameObject xRoot = new GameObject(xLayer.ToString());
                xRoot.transform.SetParent(transform, false);
                xRoot.AddComponent<Canvas>().sortingOrder = (int)xLayer * LAYER_SORTING_STEP;
                m_LayerRoots[(int)xLayer] = xRoot.transform;
            }
        }

        #region Show

        public Coroutine ShowScreen(RData aScreen)
        {
            return Show(aScreen, null, null, null, 0, false, true);
        }

        public Coroutine ShowScreen(RData aScreen, Layer aLayer)
        {
            return Show(aScreen, null, null, aLayer, 0, false, true);
        }

        public Coroutine ShowScreen(RData aScreen, object aInitInfos)
        {
            return Show(aScreen, aInitInfos, null, null, 0, false, true);
        }

        public Coroutine ShowScreen(RData aScreen, Action<UIScreen> aCallback)
        {
            return Show(aScreen, null, aCallback, null, 0, false, true);
        }

        public Coroutine ShowScreen(RData aScreen, object aInitInfos, Layer aLayer)
        {
            return Show(aScreen, aInitInfos, null, aLayer, 0, false, true);
        }

        public Coroutine ShowScreen(RData aScreen, Action<UIScreen> aCallback, Layer aLayer)
        {
            return Show(aScreen, null, aCallback, aLayer, 0, false, true);
        }

        public Coroutine ShowScreen(RData aScreen, object aInitInfos, Action<UIScreen> aCallback)
        {
            return Show(aScreen, aInitInfos, aCallback, null, 0, false, true);
        }

        public Coroutine ShowScreen(RData aScreen, Action<UIScreen> aCallback, int aPriority, bool aHideOther)
        {
            return Show(aScreen, null, aCallback, null, aPriority, aHideOther, true);
        }

        public Coroutine ShowScreen(RData aScreen, object aInitInfos, int aPriority, bool aHideOther)
        {
            return Show(aScreen, aInitInfos, null, null, aPriority, aHideOther, true);
        }

        public Coroutine ShowScreen(RData aScreen, object aInitInfos, Action<UIScreen> aCallback, Layer aLayer, int aPriority, bool aHideOther)
        {
            return Show(aScreen, aInitInfos, aCallback, aLayer, aPriority, aHideOther, true);
        }

        public Coroutine<UIScreen> ShowAndGetScreen(RData aScreen)
        {
            return ShowAndGetScreen(aScreen, null);
        }

        /// <summary>
        /// Yield on the result; its Value is then the shown screen (null if it could not be made).
        /// </summary>
        public Coroutine<UIScreen> ShowAndGetScreen(RData aScreen, object aInitInfos)
        {
            return new Coroutine<UIScreen>(this, ShowAndGetRoutine(aScreen, aInitInfos));
        }

        private IEnumerator ShowAndGetRoutine(RData aScreen, object aInitInfos)
        {
            UIScreen xScreen = null;
            yield return Show(aScreen, aInitInfos, aItem => xScreen = aItem, null, 0, false, true);
            yield return xScreen;
        }

        private Coroutine Show(RData aScreen, object aInitInfos, Action<UIScreen> aCallback, Layer? aLayer, int aPriority, bool aHideOther, bool aAnimate)
        {
            return StartCoroutine(ShowRoutine(aScreen, aInitInfos, aCallback, aLayer, aPriority, aHideOther, aAnimate));
        }

        private IEnumerator ShowRoutine(RData aScreen, object aInitInfos, Action<UIScreen> aCallback, Layer? aLayer, int aPriority, bool aHideOther, bool aAnimate)
        {
            GameObject xPrefab = RData.IsNullOrEmpty(aScreen) ? null : aScreen.target as GameObject;
            UIScreen xPrefabScreen = xPrefab == null ? null : xPrefab.GetComponent<UIScreen>();
            if (xPrefabScreen == null)
            {
                UnityEngine.Debug.LogError("ScreenManager: no screen prefab at " + (aScreen == null ? "null" : aScreen.name));
                yield break;
            }
            Layer xLayer = aLayer ?? xPrefabScreen.m_Layer;

            ShownScreen xShown = Find(aItem => aItem.m_Layer == xLayer && aItem.m_Data.Equals(aScreen));
            if (aHideOther)
            {
                yield return HideAll(aItem => aItem.m_Layer == xLayer && aItem != xShown, aAnimate);
            }
            if (xShown != null)
            {
                // Already shown on that layer: it takes the new infos and the callback, and stays.
                if (aInitInfos != null)
                {
                    xShown.m_Screen.InitInfos(aInitInfos);
                }
                if (aCallback != null)
                {
                    aCallback(xShown.m_Screen);
                }
                yield break;
            }

            GameObject xObject = Instantiate(xPrefab, m_LayerRoots[(int)xLayer]);
            xShown = new ShownScreen();
            xShown.m_Data = aScreen;
            xShown.m_Screen = xObject.GetComponent<UIScreen>();
            xShown.m_Layer = xLayer;
            xShown.m_Priority = aPriority;
            m_ShownScreens.Add(xShown);
            SortLayer(xLayer);

            if (aInitInfos != null)
            {
                xShown.m_Screen.InitInfos(aInitInfos);
            }
            if (aCallback != null)
            {
                aCallback(xShown.m_Screen);
            }
            RaiseScreenLoaded(aScreen, xShown.m_Screen);

            yield return aAnimate ? xShown.m_Screen.StartIntro() : xShown.m_Screen.SkipIntro();
            if (xShown.m_Screen != null)
            {
                RaiseScreenAnimationInDone(aScreen, xShown.m_Screen);
            }
        }

        /// <summary>
        /// Orders the layer's screens by priority, the last shown last among equals.
        /// </summary>
        private void SortLayer(Layer aLayer)
        {
            List<ShownScreen> xOnLayer = m_ShownScreens.FindAll(aItem => aItem.m_Layer == aLayer && aItem.m_Screen != null);
            // List.Sort is not stable; the index in the show order breaks ties.
            xOnLayer.Sort((aLeft, aRight) => aLeft.m_Priority != aRight.m_Priority
                ? aLeft.m_Priority.CompareTo(aRight.m_Priority)
                : m_ShownScreens.IndexOf(aLeft).CompareTo(m_ShownScreens.IndexOf(aRight)));
            foreach (ShownScreen xShown in xOnLayer)
            {
                xShown.m_Screen.transform.SetAsLastSibling();
            }
        }

        #endregion

        #region Hide

        public Coroutine HideScreen(RData aScreen)
        {
            UIScreen xScreen = GetScreen(aScreen);
            return xScreen == null ? null : HideScreen(xScreen);
        }

        public Coroutine HideScreen(RData aScreen, Layer aLayer)
        {
            ShownScreen xShown = Find(aItem => aItem.m_Layer == aLayer && aItem.m_Data.Equals(aScreen));
            return xShown == null ? null : HideScreen(xShown.m_Screen);
        }

        public Coroutine HideScreen(UIScreen aScreen)
        {
            if (aScreen == null)
            {
                return null;
            }
            ShownScreen xShown = Find(aItem => aItem.m_Screen == aScreen);
            if (xShown == null)
            {
                Destroy(aScreen.gameObject);
                return null;
            }
            return HideAll(aItem => aItem == xShown, true);
        }

        public Coroutine HideScreenLayer(Layer aLayer)
        {
            return HideAll(aItem => aItem.m_Layer == aLayer, true);
        }

        /// <summary>
        /// Takes the matching screens out at once, then plays their outros together (when animated)
        /// and destroys them.
        /// </summary>
        private Coroutine HideAll(Predicate<ShownScreen> aMatch, bool aAnimate)
        {
            List<ShownScreen> xHidden = m_ShownScreens.FindAll(aItem => aItem.m_Screen != null && aMatch(aItem));
            m_ShownScreens.RemoveAll(aItem => xHidden.Contains(aItem));
            return StartCoroutine(HideRoutine(xHidden, aAnimate));
        }

        private IEnumerator HideRoutine(List<ShownScreen> aHidden, bool aAnimate)
        {
            if (aAnimate)
            {
                List<Coroutine> xOutros = new List<Coroutine>();
                foreach (ShownScreen xShown in aHidden)
                {
                    xOutros.Add(xShown.m_Screen.StartOutro());
                }
                yield return MultiRoutine.StartCoroutines(this, xOutros.ToArray());
            }
            foreach (ShownScreen xShown in aHidden)
            {
                if (xShown.m_Screen != null)
                {
                    Destroy(xShown.m_Screen.gameObject);
                }
            }
        }

        /// <summary>
        /// Called by a screen that is destroyed without being hidden.
        /// </summary>
        internal void Forget(UIScreen aScreen)
        {
            m_ShownScreens.RemoveAll(aItem => aItem.m_Screen == aScreen);
        }

        #endregion

        #region Change

        public Coroutine ChangeScreen(RData aScreen)
        {
            return ChangeScreen(aScreen, null, null);
        }

        public Coroutine ChangeScreen(RData aScreen, object aInitInfos)
        {
            return ChangeScreen(aScreen, aInitInfos, null);
        }

        /// <summary>
        /// Hides the other screens of the screen's layer (their outros first), then shows it.
        /// </summary>
        public Coroutine ChangeScreen(RData aScreen, object aInitInfos, Action<UIScreen> aCallback)
        {
            return Show(aScreen, aInitInfos, aCallback, null, 0, true, true);
        }

        public Coroutine ChangeScreenWithoutTransition(RData aScreen)
        {
            return ChangeScreenWithoutTransition(aScreen, null);
        }

        /// <summary>
        /// As ChangeScreen, with no outro nor intro.
        /// </summary>
        public Coroutine ChangeScreenWithoutTransition(RData aScreen, object aInitInfos)
        {
            return Show(aScreen, aInitInfos, null, null, 0, true, false);
        }

        /// <summary>
        /// Shows the default transition, loads the level (by the RData's name) once the transition
        /// covers the screen, raises OnLevelChanged with the level's name, then hides the transition.
        /// </summary>
        public Coroutine ChangeLevel(RData aLevel)
        {
            return StartCoroutine(ChangeLevelRoutine(aLevel));
        }

        private IEnumerator ChangeLevelRoutine(RData aLevel)
        {
            bool xHasTransition = !RData.IsNullOrEmpty(m_DefaultTransition);
            if (xHasTransition && !ContainsScreen(m_DefaultTransition))
            {
                yield return Show(m_DefaultTransition, null, null, Layer.Transition, 0, false, true);
            }
            UnityEngine.Debug.Log("ScreenManager: loading level " + aLevel.name);
            yield return SceneManager.LoadSceneAsync(aLevel.name);
            RaiseLevelChanged(aLevel.name);
            if (xHasTransition)
            {
                yield return HideScreen(m_DefaultTransition);
            }
        }

        #endregion

        #region Queries

        public bool ContainsScreen(RData aScreen)
        {
            return GetScreen(aScreen) != null;
        }

        public UIScreen GetScreen(RData aScreen)
        {
            ShownScreen xShown = Find(aItem => aItem.m_Data.Equals(aScreen));
            return xShown == null ? null : xShown.m_Screen;
        }

        /// <summary>
        /// The screen of highest priority on the layer; among equal priorities, the last shown.
        /// Null when the layer is empty.
        /// </summary>
        public UIScreen GetTopScreenOnLayer(Layer aLayer)
        {
            ShownScreen xTop = null;
            foreach (ShownScreen xShown in m_ShownScreens)
            {
                if (xShown.m_Layer == aLayer && xShown.m_Screen != null && (xTop == null || xShown.m_Priority >= xTop.m_Priority))
                {
                    xTop = xShown;
                }
            }
            return xTop == null ? null : xTop.m_Screen;
        }

        /// <summary>
        /// The layer is given by its name, as in Layer; an unknown name throws ArgumentException.
        /// </summary>
        public UIScreen GetTopScreenOnLayer(string aLayerName)
        {
            return GetTopScreenOnLayer((Layer)Enum.Parse(typeof(Layer), aLayerName));
        }

        private ShownScreen Find(Predicate<ShownScreen> aMatch)
        {
            return m_ShownScreens.Find(aItem => aItem.m_Screen != null && aMatch(aItem));
        }

        #endregion

        #region Events

        private static void RaiseLevelChanged(string aLevel)
        {
            if (OnLevelChanged != null)
            {
                OnLevelChanged(aLevel);
            }
        }

        private static void RaiseScreenLoaded(RData aData, UIScreen aScreen)
        {
            if (OnScreenLoaded != null)
            {
                OnScreenLoaded(aData, aScreen);
            }
        }

        private static void RaiseScreenAnimationInDone(RData aData, UIScreen aScreen)
        {
            if (OnScreenAnimationInDone != null)
            {
                OnScreenAnimationInDone(aData, aScreen);
            }
        }

        #endregion
    }
}
