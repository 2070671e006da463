using BelmeZa;

namespace com.garrarel.coltexpress
{
	/// <summary>
	/// Goal met when targetCharacter pulls the brake (the punch on the locomotive's brakes). It
	/// never fails by itself; judged at the end without that, it fails.
	/// </summary>
	public class ObjCharacterPullsBrake : StoryObjective
	{
		private ECharacter m_character;

		public ObjCharacterPullsBrake(templates.Story.Objective def) : base(def)
		{
			m_character = (ECharacter)def.targetCharacter;
		}

		protected override EObjectiveStatus EvaluateForCompletion()
		{
			// Still undecided means the brake was not pulled while the goal was active.
			return EObjectiveStatus.Failed;
		}

		protected override void RegisterEvents()
		{
			Messenger.AddListener<ECharacter>(EventMessages.CharacterPulledBrakes, OnCharacterPulledBrakesHandler);
		}

		protected override void UnregisterEvents()
		{
			Messenger.RemoveListener<ECharacter>(EventMessages.CharacterPulledBrakes, OnCharacterPulledBrakesHandler);
		}

		private void OnCharacterPulledBrakesHandler(ECharacter aCharacter)
		{
			if (aCharacter == m_character)
			{
				Status = EObjectiveStatus.Success;
				RaisedOnObjectiveCompleted();
			}
		}
	}
}
