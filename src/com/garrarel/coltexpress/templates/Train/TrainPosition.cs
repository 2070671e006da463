/*
 * Serializable train position; wagonIndex starts at -1 and wagonHeight at zero.
 */
using System;

namespace com.garrarel.coltexpress.templates.Train
{
	[Serializable]
	public class TrainPosition
	{
		public int wagonIndex = -1;
		public int wagonHeight;
	}
}
