namespace com.garrarel.coltexpress
{
	/// <summary>
	/// Goal met once targetCharacter (ECharacter.None: any character) has been hit by flames
	/// (standing inside a burning wagon after the last card of a turn) intTargets[0] times
	/// (missing = once), counted from the goal's activation. Fails when evaluated short of that.
	/// </summary>
	public class ObjCharacterGetsHitByFlames : ObjCharacterHitCount
	{
		public ObjCharacterGetsHitByFlames(templates.Story.Objective def) : base(def)
		{
		}

		protected override EventMessages HitMessage
		{
			get { return EventMessages.CharacterHitByFlames; }
		}
	}
}
