/*
 * A single Destroy call; virtual scroll items implement this interface.
 */
namespace BelmeZa
{
    public interface IDestroyable
    {
        void Destroy();
    }
}
