using UnityEngine;

namespace BelmeZa.Extension.Unity
{
    public static class UnityExtension
    {
        /// <summary>
        /// Searches the whole hierarchy under aTransform, depth first, and returns the first
        /// descendant with that name, or null.
        /// </summary>
        public static Transform FindChildByNameExt(this Transform aTransform, string aName)
        {
            for (int i = 0; i < aTransform.childCount; i++)
            {
                Transform xChild = aTransform.GetChild(i);
                if (xChild.name == aName)
                {
                    return xChild;
                }
                Transform xFound = xChild.FindChildByNameExt(aName);
                if (xFound != null)
                {
                    return xFound;
                }
            }
            return null;
        }

        /// <summary>
        /// The colour as a rich-text tag value, "#RRGGBBAA": opaque red gives "#FF0000FF".
        /// </summary>
        public static string ToColorTagExt(this Color aColor)
        {
            return string.Format("#{0:X2}{1:X2}{2:X2}{3:X2}", ToByte(aColor.r), ToByte(aColor.g), ToByte(aColor.b), ToByte(aColor.a));
        }

        private static int ToByte(float aChannel)
        {
            return (int)(Mathf.Clamp01(aChannel) * 255f + 0.5f);
        }
    }
}
