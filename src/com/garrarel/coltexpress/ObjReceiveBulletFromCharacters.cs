using System.Collections.Generic;
using System.Linq;
using BelmeZa;

namespace com.garrarel.coltexpress
{
	/// <summary>
	/// Goal met once targetCharacter has been shot at least once by each character listed in
	/// intTargets (ECharacter values; Marshal and Deputy count as shooters). Fails at the end if one
	/// of them has not shot it.
	/// </summary>
	public class ObjReceiveBulletFromCharacters : StoryObjective
	{
		private ECharacter m_Character;
		private List<ECharacter> m_ShootersLeft;

		public ObjReceiveBulletFromCharacters(templates.Story.Objective def) : base(def)
		{
			m_Character = (ECharacter)def.targetCharacter;
			m_ShootersLeft = def.intTargets.Select(x => (ECharacter)x).ToList();
		}

		protected override EObjectiveStatus EvaluateForCompletion()
		{
			return m_ShootersLeft.Count == 0 ? EObjectiveStatus.Success : EObjectiveStatus.Failed;
		}

		protected override void RegisterEvents()
		{
			Messenger.AddListener<BaseController, ECharacter>(EventMessages.CharacterShootsOtherCharacter, OnCharacterShotHandler);
		}

		protected override void UnregisterEvents()
		{
			Messenger.RemoveListener<BaseController, ECharacter>(EventMessages.CharacterShootsOtherCharacter, OnCharacterShotHandler);
		}

		private void OnCharacterShotHandler(BaseController aTarget, ECharacter aShooter)
		{
			if (aTarget.Character != m_Character || !m_ShootersLeft.Remove(aShooter))
			{
				return;
			}

			if (m_ShootersLeft.Count == 0)
			{
				Status = EObjectiveStatus.Success;
				RaisedOnObjectiveCompleted();
			}
		}
	}
}
