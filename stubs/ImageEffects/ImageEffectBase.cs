// Stand-in for Unity Standard Assets' UnityStandardAssets.ImageEffects.ImageEffectBase: a camera post effect with its material (nothing is rendered here).
using UnityEngine;

namespace UnityStandardAssets.ImageEffects
{
	public class ImageEffectBase : MonoBehaviour
	{
		private Material m_Material;

		/// <summary>
		/// The effect's own material, made on first use; the values set on it are kept.
		/// </summary>
		protected Material material
		{
			get
			{
				if (m_Material == null)
				{
					m_Material = new Material();
				}
				return m_Material;
			}
		}
	}
}
