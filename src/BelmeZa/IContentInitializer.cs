using System.Collections;

namespace BelmeZa
{
    /// <summary>
    /// Content that sets itself up over several frames; the caller runs Initialize as a coroutine.
    /// </summary>
    public interface IContentInitializer
    {
        IEnumerator Initialize();
    }
}
