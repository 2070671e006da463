using System.Collections.Generic;

namespace com.garrarel.coltexpress
{
	/// <summary>
	/// Goal judged at the end of round intTargets[0] (-1, or a round already past: the round in
	/// progress): succeeds if targetCharacter is then in one of the wagons listed in intTargets[1..],
	/// on either floor (none listed: anywhere on the train), fails otherwise.
	/// </summary>
	public class ObjCharInAnyWagonAtRound : ObjJudgedAtRoundEnd
	{
		private ECharacter m_character;
		private List<int> m_wagonIndexes;

		public ObjCharInAnyWagonAtRound(templates.Story.Objective def) : base(def)
		{
			m_character = (ECharacter)def.targetCharacter;
			m_wagonIndexes = def.intTargets.GetRange(1, def.intTargets.Count - 1);
		}

		protected override EObjectiveStatus EvaluateForCompletion()
		{
			BaseController controller = Game.Instance.Logic.Characters.Find(c => c.Character == m_character);
			CharacterPosition position = controller != null ? controller.Position : null;
			bool inWagon = position != null && (m_wagonIndexes.Count == 0 || m_wagonIndexes.Contains(position.WagonIndex));
			return inWagon ? EObjectiveStatus.Success : EObjectiveStatus.Failed;
		}
	}
}
