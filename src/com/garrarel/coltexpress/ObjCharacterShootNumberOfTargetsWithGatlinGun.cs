using System.Collections.Generic;
using BelmeZa;

namespace com.garrarel.coltexpress
{
	/// <summary>
	/// Goal met once targetCharacter's gatling gun shots have hit at least intTargets[0] distinct
	/// characters in total since activation. Fails at the end if the count was not reached.
	/// </summary>
	public class ObjCharacterShootNumberOfTargetsWithGatlinGun : StoryObjective
	{
		private ECharacter m_Shooter;
		private int m_TargetCountRequired;
		private List<ECharacter> m_TargetsShot = new List<ECharacter>();

		public ObjCharacterShootNumberOfTargetsWithGatlinGun(templates.Story.Objective def) : base(def)
		{
			m_Shooter = (ECharacter)def.targetCharacter;
			m_TargetCountRequired = def.intTargets[0];
		}

		protected override EObjectiveStatus EvaluateForCompletion()
		{
			return m_TargetsShot.Count >= m_TargetCountRequired ? EObjectiveStatus.Success : EObjectiveStatus.Failed;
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
			if (aShooter != m_Shooter)
			{
				return;
			}

			foreach (ECharacter target in aTargets)
			{
				if (!m_TargetsShot.Contains(target))
				{
					m_TargetsShot.Add(target);
				}
			}

			if (m_TargetsShot.Count >= m_TargetCountRequired)
			{
				Status = EObjectiveStatus.Success;
				RaisedOnObjectiveCompleted();
			}
		}
	}
}
