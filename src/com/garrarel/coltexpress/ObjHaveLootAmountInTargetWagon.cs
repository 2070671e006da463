namespace com.garrarel.coltexpress
{
	/// <summary>
	/// Judged only when evaluated: met if the wagon at index intTargets[1] (0 = locomotive) then has
	/// at least intTargets[0] loots of any type lying on its floors (inside and roof; loot carried by
	/// characters does not count), failed otherwise.
	/// </summary>
	public class ObjHaveLootAmountInTargetWagon : StoryObjective
	{
		private int m_Amount;
		private int m_WagonIndex;

		public ObjHaveLootAmountInTargetWagon(templates.Story.Objective def) : base(def)
		{
			m_Amount = def.intTargets[0];
			m_WagonIndex = def.intTargets[1];
		}

		protected override EObjectiveStatus EvaluateForCompletion()
		{
			return Game.Instance.Logic.Train.Wagons[m_WagonIndex].Data.Loots.Count >= m_Amount ? EObjectiveStatus.Success : EObjectiveStatus.Failed;
		}
	}
}
