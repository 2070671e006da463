// Stand-in for Unity Standard Assets' UnityStandardAssets.ImageEffects.ImageEffectBase: a camera post effect with its material (nothing is rendered here).
using System;
using UnityEngine;

namespace UnityStandardAssets.ImageEffects
{
	public class ImageEffectBase : MonoBehaviour
	{
		protected Material material
		{
			get { throw new NotImplementedException(); }
		}
	}
}
