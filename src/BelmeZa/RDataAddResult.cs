/*
 * Possible outcomes reported when adding an RData entry.
 */
namespace BelmeZa
{
    public enum RDataAddResult
    {
        None,
        Added,
        Modified,
        UnknowError
    }
}
