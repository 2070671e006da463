using System;
using UnityEngine;

namespace BelmeZa
{
    public interface IVirtualScrollListController
    {
        /// <summary>
        /// Raised with each item object the list creates.
        /// </summary>
        event Action<GameObject> RendererInstanciated;
    }
}
