using System;

namespace BelmeZa
{
    /// <summary>
    /// Boot object of the application. T is the kind of data reference it starts from. Once the
    /// managers exist, it raises OnLaunched with itself.
    /// </summary>
    public abstract class AbstractLauncher<T> : UnityBehaviour
    {
        public static event Action<object> OnLaunched;

        protected void RaiseOnLaunched()
        {
            if (OnLaunched != null)
            {
                OnLaunched(this);
            }
        }
    }
}
