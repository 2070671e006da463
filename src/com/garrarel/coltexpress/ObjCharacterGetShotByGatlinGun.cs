using System.Collections.Generic;
using BelmeZa;

namespace com.garrarel.coltexpress
{
	/// <summary>
	/// Goal met when targetCharacter is among the targets of a gatling gun shot, whoever fires it.
	/// Fails at the end if that never happened.
	/// </summary>
	public class ObjCharacterGetShotByGatlinGun : StoryObjective
	{
		private ECharacter m_Character;
		private bool m_WasShot;

		public ObjCharacterGetShotByGatlinGun(templates.Story.Objective def) : base(def)
		{
			m_Character = (ECharacter)def.targetCharacter;
		}

		protected override EObjectiveStatus EvaluateForCompletion()
		{
			return m_WasShot ? EObjectiveStatus.Success : EObjectiveStatus.Failed;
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
			if (aTargets.Contains(m_Character))
			{
				m_WasShot = true;
				Status = EObjectiveStatus.Success;
				RaisedOnObjectiveCompleted();
			}
		}
	}
}
