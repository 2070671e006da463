using BelmeZa;

namespace com.garrarel.coltexpress
{
	/// <summary>
	/// Goal for targetCharacter to be shot fewer times than intTargets[0] from activation on
	/// (PlayerData.NumberOfTimeShot: bandits' guns, Marshal, deputies, dynamite; not flames). Fails
	/// as soon as that count is reached; otherwise judged at the end, when it succeeds.
	/// </summary>
	public class ObjGetShotLessThan : StoryObjective
	{
		private Player m_Player;
		private int m_MaxShotCount;
		private int m_ShotCountAtStart;

		public ObjGetShotLessThan(templates.Story.Objective def) : base(def)
		{
			m_Player = Game.Instance.Logic.GetPlayerWithCharacter((ECharacter)def.targetCharacter, true);
			m_MaxShotCount = def.intTargets[0];
			m_ShotCountAtStart = m_Player.Data.NumberOfTimeShot;
		}

		protected override EObjectiveStatus EvaluateForCompletion()
		{
			return GetWoundCount() < m_MaxShotCount ? EObjectiveStatus.Success : EObjectiveStatus.Failed;
		}

		public override int GetMaxWoundCount()
		{
			return m_MaxShotCount;
		}

		public override int GetWoundCount()
		{
			return m_Player.Data.NumberOfTimeShot - m_ShotCountAtStart;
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
			if (aTarget.Character != m_Player.Data.Character)
			{
				return;
			}

			if (GetWoundCount() >= m_MaxShotCount)
			{
				Status = EObjectiveStatus.Failed;
				RaisedOnObjectiveCompleted();
			}
		}
	}
}
