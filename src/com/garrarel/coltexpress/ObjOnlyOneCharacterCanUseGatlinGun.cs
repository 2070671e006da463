using System.Collections.Generic;
using BelmeZa;

namespace com.garrarel.coltexpress
{
	/// <summary>
	/// Goal that fails as soon as a character other than targetCharacter fires a gatling gun (with
	/// or without targets). Succeeds at the end otherwise; targetCharacter need not use it.
	/// </summary>
	public class ObjOnlyOneCharacterCanUseGatlinGun : StoryObjective
	{
		private ECharacter m_Character;
		private bool m_UsedByOther;

		public ObjOnlyOneCharacterCanUseGatlinGun(templates.Story.Objective def) : base(def)
		{
			m_Character = (ECharacter)def.targetCharacter;
		}

		protected override EObjectiveStatus EvaluateForCompletion()
		{
			return m_UsedByOther ? EObjectiveStatus.Failed : EObjectiveStatus.Success;
		}

		protected override void RegisterEvents()
		{
			Messenger.AddListener<ECharacter, List<ECharacter>>(EventMessages.GatlinGunUsed, OnGatlinGunUsedHandler);
		}

		protected override void UnregisterEvents()
		{
			Messenger.RemoveListener<ECharacter, List<ECharacter>>(EventMessages.GatlinGunUsed, OnGatlinGunUsedHandler);
		}

		private void OnGatlinGunUsedHandler(ECharacter aShooter, List<ECharacter> aTargets)
		{
			if (aShooter != m_Character)
			{
				m_UsedByOther = true;
				Status = EObjectiveStatus.Failed;
				RaisedOnObjectiveCompleted();
			}
		}
	}
}
