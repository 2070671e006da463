using UnityEngine;

namespace BelmeZa
{
    public static class TransformExtension
    {
        /// <summary>
        /// The transform as a RectTransform; null for a transform outside a UI.
        /// </summary>
        public static RectTransform GetRectTransform(this Transform aTransform)
        {
            return aTransform as RectTransform;
        }
    }
}
