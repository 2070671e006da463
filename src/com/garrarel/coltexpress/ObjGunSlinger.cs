namespace com.garrarel.coltexpress
{
	/// <summary>
	/// Goal judged at the end: targetCharacter must earn the gunslinger (best shot) award by the
	/// game's rule, i.e. have fired at least one bullet and no fewer than any other bandit in play
	/// (ties count). Fails otherwise.
	/// </summary>
	public class ObjGunSlinger : StoryObjective
	{
		private ECharacter m_Character;

		public ObjGunSlinger(templates.Story.Objective def) : base(def)
		{
			m_Character = (ECharacter)def.targetCharacter;
		}

		protected override EObjectiveStatus EvaluateForCompletion()
		{
			int bulletsFired = Game.Instance.Logic.GetPlayerWithCharacter(m_Character, true).Data.BulletsFired;
			if (bulletsFired < 1)
			{
				return EObjectiveStatus.Failed;
			}

			foreach (PlayerEntity player in Game.Instance.Logic.Players)
			{
				if (player.Data.BulletsFired > bulletsFired)
				{
					return EObjectiveStatus.Failed;
				}
			}
			return EObjectiveStatus.Success;
		}
	}
}
