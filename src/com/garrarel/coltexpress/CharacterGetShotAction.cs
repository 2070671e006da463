using DG.Tweening;

namespace com.garrarel.coltexpress
{
	/// <summary>
	/// Gives a player the bullet card of a shot and reports once its card animation has ended.
	/// </summary>
	public class CharacterGetShotAction : CharacterAction
	{
		private Player m_Player;

		private ECharacter m_Shooter;

		public CharacterGetShotAction(Player aPlayer, ECharacter aShooter = ECharacter.None)
		{
			this.m_Player = aPlayer;
			this.m_Shooter = aShooter;
		}

		public override void Execute()
		{
			this.m_Player.Data.NumberOfTimeShot++;
			Sequence lSequence = this.m_Player.GetShot(this.m_Shooter);
			lSequence.OnComplete(() => this.RaiseCallback());
		}
	}
}
