namespace BelmeZa
{
    /// <summary>
    /// One entry of a virtual scroll list: the data shown and the reference of its item prefab.
    /// </summary>
    public interface IVirtualScrollEntry
    {
        RData RData { get; }

        object Data { get; }
    }
}
