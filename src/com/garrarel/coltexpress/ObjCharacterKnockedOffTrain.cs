using BelmeZa;

namespace com.garrarel.coltexpress
{
	/// <summary>
	/// Goal met when targetCharacter is knocked off either end of the train. It never fails by
	/// itself; judged at the end without that, it fails.
	/// </summary>
	public class ObjCharacterKnockedOffTrain : StoryObjective
	{
		private ECharacter m_character;

		public ObjCharacterKnockedOffTrain(templates.Story.Objective def) : base(def)
		{
			m_character = (ECharacter)def.targetCharacter;
		}

		protected override EObjectiveStatus EvaluateForCompletion()
		{
			// Still undecided means the knock-off did not happen while the goal was active.
			return EObjectiveStatus.Failed;
		}

		protected override void RegisterEvents()
		{
			Messenger.AddListener<ECharacter>(EventMessages.CharacterKickedOffTrain, OnCharacterKickedOffTrainHandler);
		}

		protected override void UnregisterEvents()
		{
			Messenger.RemoveListener<ECharacter>(EventMessages.CharacterKickedOffTrain, OnCharacterKickedOffTrainHandler);
		}

		private void OnCharacterKickedOffTrainHandler(ECharacter aCharacter)
		{
			if (aCharacter == m_character)
			{
				Status = EObjectiveStatus.Success;
				RaisedOnObjectiveCompleted();
			}
		}
	}
}
