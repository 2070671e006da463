using System;

namespace BelmeZa
{
    /// <summary>
    /// A screen's prefab reference and the layer it is shown on.
    /// </summary>
    [Serializable]
    public class RDataAndLayer
    {
        public RData m_Screen;
        public ScreenManager.Layer m_Layer;
    }
}
