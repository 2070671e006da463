/*
 * Stores a replay's recorded actions as a three-level nested list and writes it to a binary
 * stream. The rounds and the steps are each written as a count followed by their items. Each
 * innermost step list is handed whole to the list serializer.
 */
using System;
using System.Collections.Generic;
using System.IO;
using OptimizedSerialization;

namespace com.garrarel.coltexpress
{
	/// <summary>
	/// The actions recorded for a replay, by round, then by step.
	/// </summary>
	[Serializable]
	public class ReplayData : IOptzSerializable
	{
		public List<List<List<ActionData>>> Actions;

		#region IOptzSerializable

		/// <summary>
		/// A count of -1 stands for a null list, at every level.
		/// </summary>
		public IOptzSerializable ReadBinary(BinaryReader aInput, int aVersion)
		{
			int lRoundCount;
			OptzSerializer<int>.Read(aInput, out lRoundCount);
			if (lRoundCount < 0)
			{
				Actions = null;
				return this;
			}
			// For example, a count of 3 followed by step counts 2, -1 and 0 rebuilds a round of
			// two steps, a null round and an empty round.
			Actions = new List<List<List<ActionData>>>(lRoundCount);
			for (int i = 0; i < lRoundCount; i++)
			{
				int lStepCount;
				OptzSerializer<int>.Read(aInput, out lStepCount);
				List<List<ActionData>> lRound = null;
				if (lStepCount >= 0)
				{
					lRound = new List<List<ActionData>>(lStepCount);
					for (int j = 0; j < lStepCount; j++)
					{
						List<ActionData> lStep = null;
						// Unlike the two outer levels, the step list's count and items are left
						// entirely to the list serializer.
						OptzSerializerClass<List<ActionData>, ActionData>.Read(aInput, ref lStep);
						lRound.Add(lStep);
					}
				}
				Actions.Add(lRound);
			}
			return this;
		}

		public void WriteBinary(BinaryWriter aOutput)
		{
			// Writes -1 for a null list, so ReadBinary can restore null rather than an empty list.
			OptzSerializer<int>.Write(aOutput, Actions == null ? -1 : Actions.Count);
			if (Actions == null)
			{
				return;
			}
			foreach (List<List<ActionData>> lRound in Actions)
			{
				OptzSerializer<int>.Write(aOutput, lRound == null ? -1 : lRound.Count);
				if (lRound == null)
				{
					continue;
				}
				foreach (List<ActionData> lStep in lRound)
				{
					OptzSerializerClass<List<ActionData>, ActionData>.Write(aOutput, lStep);
				}
			}
		}

		public int CurVersion
		{
			get { return 1; }
		}

		#endregion
	}
}
