using System;

namespace BelmeZa
{
    /// <summary>
    /// A screen shown between two screens while the next one's assets load. It is given the two
    /// screens as its InitInfos (a UIScreenLoading.Infos); whoever shows it waits until
    /// IsLoadingDone, set by EndLoading.
    /// </summary>
    public class UIScreenLoading : UIScreen
    {
        [Serializable]
        public class Infos
        {
            public RData m_PreviousScreen;
            public RData m_NextScreen;

            public Infos(RData aPreviousScreen, RData aNextScreen)
            {
                m_PreviousScreen = aPreviousScreen;
                m_NextScreen = aNextScreen;
            }
        }

        protected RData m_PreviousScreen;
        protected RData m_NextScreen;

        public bool IsLoadingDone { get; private set; }

        public override void InitInfos(object aInfos)
        {
            Infos xInfos = aInfos as Infos;
            if (xInfos != null)
            {
                m_PreviousScreen = xInfos.m_PreviousScreen;
                m_NextScreen = xInfos.m_NextScreen;
            }
        }

        protected void EndLoading()
        {
            IsLoadingDone = true;
        }
    }
}
