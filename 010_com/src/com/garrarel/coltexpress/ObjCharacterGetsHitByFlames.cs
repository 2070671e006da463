using BelmeZa;

namespace com.garrarel.coltexpress
{
	/// <summary>
	/// Goal met once targetCharacter (ECharacter.None: any character) has been hit by flames
	/// (standing inside a burning wagon after the last card of a turn) intTargets[0] times
	/// (missing = once), counted from the goal's activation. Fails when evaluated short of that.
	/// </summary>
	public class ObjCharacterGetsHitByFlames : StoryObjective
	{
		private ECharacter m_Character;
		private int m_HitsRequired;
		private int m_Hits;

		public ObjCharacterGetsHitByFlames(templates.Story.Objective def) : base(def)
		{
			m_Character = (ECharacter)def.targetCharacter;
			m_HitsRequired = def.intTargets.Count > 0 ? def.intTargets[0] : 1;
		}

		protected override EObjectiveStatus EvaluateForCompletion()
		{
			return m_Hits >= m_HitsRequired ? EObjectiveStatus.Success : EObjectiveStatus.Failed;
		}

		protected override void RegisterEvents()
		{
			Messenger.AddListener<ECharacter>(EventMessages.CharacterHitByFlames, OnHitByFlames);
		}

		protected override void UnregisterEvents()
		{
			Messenger.RemoveListener<ECharacter>(EventMessages.CharacterHitByFlames, OnHitByFlames);
		}

		private void OnHitByFlames(ECharacter aCharacter)
		{
			if (m_Character != ECharacter.None && aCharacter != m_Character)
			{
				return;
			}
			m_Hits++;
			if (m_Hits >= m_HitsRequired)
			{
				Status = EObjectiveStatus.Success;
				RaisedOnObjectiveCompleted();
			}
		}
	}
}
