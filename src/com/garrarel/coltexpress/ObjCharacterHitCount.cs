using BelmeZa;

namespace com.garrarel.coltexpress
{
	/// <summary>
	/// Base of the goals met once targetCharacter (ECharacter.None: any character) has been hit
	/// intTargets[0] times (missing = once) by what the game's message HitMessage names, counted
	/// from the goal's activation. Fails when evaluated short of that.
	/// </summary>
	public abstract class ObjCharacterHitCount : StoryObjective
	{
		private ECharacter m_Character;
		private int m_HitsRequired;
		private int m_Hits;

		protected ObjCharacterHitCount(templates.Story.Objective def) : base(def)
		{
			m_Character = (ECharacter)def.targetCharacter;
			m_HitsRequired = def.intTargets.Count > 0 ? def.intTargets[0] : 1;
		}

		protected abstract EventMessages HitMessage { get; }

		protected override EObjectiveStatus EvaluateForCompletion()
		{
			return m_Hits >= m_HitsRequired ? EObjectiveStatus.Success : EObjectiveStatus.Failed;
		}

		protected override void RegisterEvents()
		{
			Messenger.AddListener<ECharacter>(HitMessage, OnHit);
		}

		protected override void UnregisterEvents()
		{
			Messenger.RemoveListener<ECharacter>(HitMessage, OnHit);
		}

		private void OnHit(ECharacter aCharacter)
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
