using System.Collections.Generic;
using BelmeZa;

namespace com.garrarel.coltexpress
{
	/// <summary>
	/// Goal met once every bandit of the chapter other than targetCharacter has been shot by
	/// targetCharacter (by anyone when targetCharacter is None). intTargets[0] is the last round
	/// index allowed (from 0; absent or -1: no limit): the goal fails at the start of the next
	/// round, or at the end, if a bandit is still unshot.
	/// </summary>
	public class ObjBanditsNeedToReceiveBulletByRound : StoryObjective
	{
		private ECharacter m_Shooter;
		private int m_RoundIndex;
		private List<ECharacter> m_BanditsLeft = new List<ECharacter>();

		public ObjBanditsNeedToReceiveBulletByRound(templates.Story.Objective def) : base(def)
		{
			m_Shooter = (ECharacter)def.targetCharacter;
			m_RoundIndex = -1;
			if (def.intTargets.Count > 0)
			{
				m_RoundIndex = def.intTargets[0];
			}

			foreach (PlayerEntity player in Game.Instance.Logic.AllPlayers)
			{
				if (player.Data.Character != m_Shooter)
				{
					m_BanditsLeft.Add(player.Data.Character);
				}
			}
		}

		protected override EObjectiveStatus EvaluateForCompletion()
		{
			return m_BanditsLeft.Count == 0 ? EObjectiveStatus.Success : EObjectiveStatus.Failed;
		}

		protected override void OnRoundBegin(Round round)
		{
			if (m_RoundIndex != -1 && m_RoundIndex < Game.Instance.Logic.CurrentRoundIndex)
			{
				Status = EvaluateForCompletion();
				RaisedOnObjectiveCompleted();
			}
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
			if (m_Shooter != ECharacter.None && aShooter != m_Shooter)
			{
				return;
			}

			if (m_BanditsLeft.Remove(aTarget.Character) && m_BanditsLeft.Count == 0)
			{
				Status = EObjectiveStatus.Success;
				RaisedOnObjectiveCompleted();
			}
		}
	}
}
