/*
 * Outcome of writing a registered save file, as SaveDataToFile returns it.
 */
namespace BelmeZa
{
    public enum ESaveResult
    {
        Success,
        NotRegistered,
        Error
    }
}
