/*
 * Outcome of loading a registered save file, as LoadDataFromFile returns it.
 */
namespace BelmeZa
{
    public enum ELoadResult
    {
        Success,
        FileNotFound,
        NotRegistered,
        Error
    }
}
