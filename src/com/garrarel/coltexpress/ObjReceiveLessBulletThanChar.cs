namespace com.garrarel.coltexpress
{
	/// <summary>
	/// Goal judged at the end: targetCharacter must have been shot fewer times than the character
	/// intTargets[0] since activation (PlayerData.NumberOfTimeShot). Succeeds if strictly fewer,
	/// fails otherwise, ties included.
	/// </summary>
	public class ObjReceiveLessBulletThanChar : StoryObjective
	{
		private Player m_Player;
		private Player m_OtherPlayer;
		private int m_ShotCountAtStart;
		private int m_OtherShotCountAtStart;

		public ObjReceiveLessBulletThanChar(templates.Story.Objective def) : base(def)
		{
			m_Player = Game.Instance.Logic.GetPlayerWithCharacter((ECharacter)def.targetCharacter, true);
			m_OtherPlayer = Game.Instance.Logic.GetPlayerWithCharacter((ECharacter)def.intTargets[0], true);
			m_ShotCountAtStart = m_Player.Data.NumberOfTimeShot;
			m_OtherShotCountAtStart = m_OtherPlayer.Data.NumberOfTimeShot;
		}

		protected override EObjectiveStatus EvaluateForCompletion()
		{
			int shotCount = m_Player.Data.NumberOfTimeShot - m_ShotCountAtStart;
			int otherShotCount = m_OtherPlayer.Data.NumberOfTimeShot - m_OtherShotCountAtStart;
			return shotCount < otherShotCount ? EObjectiveStatus.Success : EObjectiveStatus.Failed;
		}
	}
}
