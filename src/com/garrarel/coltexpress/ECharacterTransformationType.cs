/*
 * Twelve character transformation kinds, numbered 0 to 11 starting with Translation.
 */
namespace com.garrarel.coltexpress
{
	public enum ECharacterTransformationType
	{
		Translation = 0,
		RotateLeft,
		RotateRight,
		MoveLeft,
		MoveRight,
		Climb,
		HitClimb,
		ChangeDepth,
		Animation,
		CharacterAlert,
		CharacterConfused,
		ComeBackOnHorse
	}
}
