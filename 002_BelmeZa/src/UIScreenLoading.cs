namespace BelmeZa
{
    /// <summary>
    /// A screen shown between two screens while the next one's assets load. The ScreenManager
    /// waits until EndLoading has been called.
    /// </summary>
    public class UIScreenLoading : UIScreen
    {
        protected RData m_PreviousScreen;
        protected RData m_NextScreen;

        public bool IsLoadingDone { get; private set; }

        protected void EndLoading()
        {
            IsLoadingDone = true;
        }
    }
}
