/*
 * Serializable TextMeshPro font asset, font size and vertex gradient applied together.
 */
using TMPro;
using UnityEngine;

namespace RentaBex.CrossPromo.Plugin.Domain.Data
{
    [System.Serializable]
    public class TextSkin
    {
        public TMP_FontAsset Font;
        public int FontSize;
        public VertexGradient Gradient;
    }
}
