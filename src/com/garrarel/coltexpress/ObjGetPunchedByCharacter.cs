/*
 * Listens for punch messages while active and completes with success on the first punch whose
 * target and puncher both match the configured pair; punches between any other characters are
 * ignored and change nothing. When judged at the end, the stored flag decides, so no matching
 * punch means failure.
 */
using BelmeZa;

namespace com.garrarel.coltexpress
{
	/// <summary>
	/// Goal met when targetCharacter is punched by the character intTargets[0]. Fails at the end if
	/// that never happened.
	/// </summary>
	public class ObjGetPunchedByCharacter : StoryObjective
	{
		private ECharacter m_Character;
		private ECharacter m_Puncher;
		private bool m_WasPunched;

		public ObjGetPunchedByCharacter(templates.Story.Objective def) : base(def)
		{
			m_Character = (ECharacter)def.targetCharacter;
			m_Puncher = (ECharacter)def.intTargets[0];
		}

		protected override EObjectiveStatus EvaluateForCompletion()
		{
			return m_WasPunched ? EObjectiveStatus.Success : EObjectiveStatus.Failed;
		}

		protected override void RegisterEvents()
		{
			Messenger.AddListener<ECharacter, ECharacter>(EventMessages.CharacterGetsPunched, OnCharacterPunchedHandler);
		}

		protected override void UnregisterEvents()
		{
			Messenger.RemoveListener<ECharacter, ECharacter>(EventMessages.CharacterGetsPunched, OnCharacterPunchedHandler);
		}

		private void OnCharacterPunchedHandler(ECharacter aTarget, ECharacter aPuncher)
		{
			if (aTarget == m_Character && aPuncher == m_Puncher)
			{
				// The flag keeps EvaluateForCompletion returning Success if the goal is judged
				// again after this handler has already completed it.
				m_WasPunched = true;
				Status = EObjectiveStatus.Success;
				RaisedOnObjectiveCompleted();
			}
		}
	}
}
