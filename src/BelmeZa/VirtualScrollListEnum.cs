namespace BelmeZa
{
    public static class VirtualScrollListEnum
    {
        /// <summary>
        /// Whether an entry lies in the visible part of the list.
        /// </summary>
        public enum EScrollItemInfoState
        {
            None,
            Visible,
            Hidden
        }
    }
}
