/*
 * Holds one AI action as serializable data: the action type, the target loot, two train positions
 * and a list of target characters.
 */
using System;
using System.Collections.Generic;
using com.garrarel.coltexpress.templates.Train;

namespace com.garrarel.coltexpress.templates.AI.Condition
{
	[Serializable]
	public class AIActionData
	{
		public int actionType;
		public int targetLoot;
		public TrainPosition targetPosition = new TrainPosition();
		public TrainPosition targetCharacterPosition = new TrainPosition();
		public List<int> targetCharacter = new List<int>();
	}
}
