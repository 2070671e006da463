// Stand-in for Unity's UnityEngine.LayerMask (engine not rebuilt): a bit mask of layers, with Unity's built-in layer names.
using System;

namespace UnityEngine
{
	[Serializable]
	public struct LayerMask
	{
		private static readonly string[] s_LayerNames = { "Default", "TransparentFX", "Ignore Raycast", "", "Water", "UI" };

		private int m_Mask;

		public static implicit operator int(LayerMask aMask)
		{
			return aMask.m_Mask;
		}

		public static implicit operator LayerMask(int aValue)
		{
			return new LayerMask { m_Mask = aValue };
		}

		public static int NameToLayer(string aLayerName)
		{
			return string.IsNullOrEmpty(aLayerName) ? -1 : Array.IndexOf(s_LayerNames, aLayerName);
		}
	}
}
