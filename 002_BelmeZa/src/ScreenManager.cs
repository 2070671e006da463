using System;
using System.Collections.Generic;
using UnityEngine;

namespace BelmeZa
{
    /// <summary>
    /// Shows, hides and changes the screens, each on a layer, and loads the levels. Every call that
    /// takes time returns a coroutine to yield on.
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

        public static event Action<string> OnLevelChanged;
        public static event Action<RData, UIScreen> OnScreenLoaded;
        public static event Action<RData, UIScreen> OnScreenAnimationInDone;

        private readonly List<ShownScreen> m_ShownScreens = new List<ShownScreen>();

        #region Show

        public Coroutine ShowScreen(RData aScreen)
        {
            return ShowScreen(aScreen, null, null, Layer.Default, 0, false);
        }

        public Coroutine ShowScreen(RData aScreen, Layer aLayer)
        {
            return ShowScreen(aScreen, null, null, aLayer, 0, false);
        }

        public Coroutine ShowScreen(RData aScreen, object aInitInfos)
        {
            return ShowScreen(aScreen, aInitInfos, null, Layer.Default, 0, false);
        }

        public Coroutine ShowScreen(RData aScreen, Action<UIScreen> aCallback)
        {
            return ShowScreen(aScreen, null, aCallback, Layer.Default, 0, false);
        }

        public Coroutine ShowScreen(RData aScreen, object aInitInfos, Layer aLayer)
        {
            return ShowScreen(aScreen, aInitInfos, null, aLayer, 0, false);
        }

        public Coroutine ShowScreen(RData aScreen, Action<UIScreen> aCallback, Layer aLayer)
        {
            return ShowScreen(aScreen, null, aCallback, aLayer, 0, false);
        }

        public Coroutine ShowScreen(RData aScreen, object aInitInfos, Action<UIScreen> aCallback)
        {
            return ShowScreen(aScreen, aInitInfos, aCallback, Layer.Default, 0, false);
        }

        public Coroutine ShowScreen(RData aScreen, Action<UIScreen> aCallback, int aPriority, bool aHideOther)
        {
            return ShowScreen(aScreen, null, aCallback, Layer.Default, aPriority, aHideOther);
        }

        public Coroutine ShowScreen(RData aScreen, object aInitInfos, int aPriority, bool aHideOther)
        {
            return ShowScreen(aScreen, aInitInfos, null, Layer.Default, aPriority, aHideOther);
        }

        public Coroutine ShowScreen(RData aScreen, object aInitInfos, Action<UIScreen> aCallback, Layer aLayer, int aPriority, bool aHideOther)
        {
            throw new NotImplementedException();
        }

        public Coroutine<UIScreen> ShowAndGetScreen(RData aScreen)
        {
            return ShowAndGetScreen(aScreen, null);
        }

        public Coroutine<UIScreen> ShowAndGetScreen(RData aScreen, object aInitInfos)
        {
            throw new NotImplementedException();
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
            ShownScreen xShown = m_ShownScreens.Find(aItem => aItem.m_Layer == aLayer && aItem.m_Data.Equals(aScreen));
            return xShown == null ? null : HideScreen(xShown.m_Screen);
        }

        public Coroutine HideScreen(UIScreen aScreen)
        {
            throw new NotImplementedException();
        }

        public Coroutine HideScreenLayer(Layer aLayer)
        {
            throw new NotImplementedException();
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

        public Coroutine ChangeScreen(RData aScreen, object aInitInfos, Action<UIScreen> aCallback)
        {
            throw new NotImplementedException();
        }

        public Coroutine ChangeScreenWithoutTransition(RData aScreen)
        {
            return ChangeScreenWithoutTransition(aScreen, null);
        }

        public Coroutine ChangeScreenWithoutTransition(RData aScreen, object aInitInfos)
        {
            throw new NotImplementedException();
        }

        public Coroutine ChangeLevel(RData aLevel)
        {
            throw new NotImplementedException();
        }

        #endregion

        #region Queries

        public bool ContainsScreen(RData aScreen)
        {
            return GetScreen(aScreen) != null;
        }

        public UIScreen GetScreen(RData aScreen)
        {
            ShownScreen xShown = m_ShownScreens.Find(aItem => aItem.m_Data.Equals(aScreen));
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
                if (xShown.m_Layer == aLayer && (xTop == null || xShown.m_Priority >= xTop.m_Priority))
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

        #endregion
    }
}
