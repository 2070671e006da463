namespace BelmeZa
{
    /// <summary>
    /// Base of a list's behaviours; Init hands each one the list's configuration.
    /// </summary>
    public abstract class AbstractScrolllistBehaviour : UnityBehaviour
    {
        protected IVirtualScrollListConfig m_Config;

        public virtual void Init(IVirtualScrollListConfig aConfig)
        {
            m_Config = aConfig;
        }

        protected new void OnDestroy()
        {
            m_Config = null;
            base.OnDestroy();
        }
    }
}
