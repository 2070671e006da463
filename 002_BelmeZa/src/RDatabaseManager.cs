namespace BelmeZa
{
    /// <summary>
    /// Owner of the data references: their loading coroutines run on it.
    /// </summary>
    public class RDatabaseManager : MonoSingleton<RDatabaseManager>
    {
    }
}
