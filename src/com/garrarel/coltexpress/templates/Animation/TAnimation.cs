/*
 * Template for one animation: a key, start and end mesh numbers, and a list of timed mesh swap
 * events.
 */
using System;
using System.Collections.Generic;
using com.garrarel.snowstorm.template;

namespace com.garrarel.coltexpress.templates.Animation
{
	[Serializable]
	public class TAnimation : Template
	{
		public string animationKey;
		public int startMesh;
		public int endMesh;
		public List<MeshSwapEvent> meshSwaps = new List<MeshSwapEvent>();
	}
}
