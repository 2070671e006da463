using UnityEngine;

namespace BelmeZa
{
    /// <summary>
    /// Base of the framework's behaviours. Subclasses hide OnDestroy with their own and call this
    /// one through base.OnDestroy().
    /// </summary>
    public class UnityBehaviour : MonoBehaviour
    {
        protected void OnDestroy()
        {
        }
    }
}
