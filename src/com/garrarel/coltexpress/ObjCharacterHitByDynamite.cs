namespace com.garrarel.coltexpress
{
	/// <summary>
	/// Goal met once targetCharacter (ECharacter.None: any bandit) has been hit by exploding
	/// dynamite intTargets[0] times (missing = once), counted from the goal's activation. An
	/// explosion hits the bandits inside the dynamited wagon or a neighbouring one and those on the
	/// dynamited wagon's roof. Fails when evaluated short of that.
	/// </summary>
	public class ObjCharacterHitByDynamite : ObjCharacterHitCount
	{
		public ObjCharacterHitByDynamite(templates.Story.Objective def) : base(def)
		{
		}

		protected override EventMessages HitMessage
		{
			get { return EventMessages.CharacterHitByDynamiteEvent; }
		}
	}
}
