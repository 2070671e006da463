using BelmeZa;

namespace com.garrarel.coltexpress
{
	/// <summary>
	/// Goal met once targetCharacter (ECharacter.None: any bandit) has been hit by exploding
	/// dynamite intTargets[0] times (missing = once), counted from the goal's activation. An
	/// explosion hits the bandits inside the dynamited wagon or a neighbouring one and those on the
	/// dynamited wagon's roof. Fails when evaluated short of that.
	/// </summary>
	public class ObjCharacterHitByDynamite : StoryObjective
	{
		private ECharacter m_Character;
		private int m_HitsRequired;
		private int m_Hits;

		public ObjCharacterHitByDynamite(templates.Story.Objective def) : base(def)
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
			Messenger.AddListener<ECharacter>(EventMessages.CharacterHitByDynamiteEvent, OnHitByDynamite);
		}

		protected override void UnregisterEvents()
		{
			Messenger.RemoveListener<ECharacter>(EventMessages.CharacterHitByDynamiteEvent, OnHitByDynamite);
		}

		private void OnHitByDynamite(ECharacter aCharacter)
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
