using BelmeZa;

namespace com.garrarel.coltexpress
{
	/// <summary>
	/// Goal on the first punch targetCharacter receives after activation: met if it comes from the
	/// character intTargets[0], failed if it comes from anyone else. Fails at the end if
	/// targetCharacter was never punched.
	/// </summary>
	public class ObjGetPunchedFirstByCharacter : StoryObjective
	{
		private ECharacter m_Character;
		private ECharacter m_Puncher;
		private bool m_WasPunchedFirstByPuncher;

		public ObjGetPunchedFirstByCharacter(templates.Story.Objective def) : base(def)
		{
			m_Character = (ECharacter)def.targetCharacter;
			m_Puncher = (ECharacter)def.intTargets[0];
		}

		protected override EObjectiveStatus EvaluateForCompletion()
		{
			return m_WasPunchedFirstByPuncher ? EObjectiveStatus.Success : EObjectiveStatus.Failed;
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
			if (aTarget != m_Character)
			{
				return;
			}

			m_WasPunchedFirstByPuncher = aPuncher == m_Puncher;
			Status = EvaluateForCompletion();
			RaisedOnObjectiveCompleted();
		}
	}
}
