using System.Collections.Generic;

namespace com.garrarel.coltexpress
{
	/// <summary>
	/// Goal judged at the end of round intTargets[0] (-1, or a round already past: the round in
	/// progress): succeeds if targetCharacter and every character listed in intTargets[3..]
	/// (ECharacter values) then stand in wagon intTargets[1] on floor intTargets[2] (an
	/// EWagonHeightLayer, 0 for either floor), fails otherwise.
	/// </summary>
	public class ObjCharactersAtPositionAtRound : ObjJudgedAtRoundEnd
	{
		private List<ECharacter> m_characters = new List<ECharacter>();
		private int m_wagonIndex;
		private EWagonHeightLayer m_floor;

		public ObjCharactersAtPositionAtRound(templates.Story.Objective def) : base(def)
		{
			m_wagonIndex = def.intTargets[1];
			m_floor = (EWagonHeightLayer)def.intTargets[2];
			m_characters.Add((ECharacter)def.targetCharacter);
			for (int i = 3; i < def.intTargets.Count; i++)
			{
				m_characters.Add((ECharacter)def.intTargets[i]);
			}
		}

		protected override EObjectiveStatus EvaluateForCompletion()
		{
			return m_characters.TrueForAll(IsAtPosition) ? EObjectiveStatus.Success : EObjectiveStatus.Failed;
		}

		private bool IsAtPosition(ECharacter aCharacter)
		{
			BaseController controller = Game.Instance.Logic.Characters.Find(c => c.Character == aCharacter);
			CharacterPosition position = controller != null ? controller.Position : null;
			return position != null && position.WagonIndex == m_wagonIndex && (m_floor == EWagonHeightLayer.None || position.Floor == m_floor);
		}
	}
}
