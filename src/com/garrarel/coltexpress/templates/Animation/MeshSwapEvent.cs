/*
 * Serializable record of a mesh type and the float time of its swap.
 */
using System;

namespace com.garrarel.coltexpress.templates.Animation
{
	[Serializable]
	public class MeshSwapEvent
	{
		public int meshType;
		public float eventTime;
	}
}
