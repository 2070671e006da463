/// <summary>
/// Each value is a bit index in AttributeSystem's mask, so values stay below 32.
/// </summary>
public enum ECharacterAttribute
{
	NightTime = 0,
	Amulet,
	Charmed,
	Cover,
	CanBeKickOff,
	DontComeBackFromKickOff,
	ChooseAnotherTarget,
	PowerfullShot,
	PunchAndLoot,
	ShootUpDown,
	UpDownShot,
	SpiritGuide,
	TakesNoDamage,
	FirstCardBackFace,
	NoMove,
	NoClimb,
	NoShoot,
	NoPunch,
	NoLoot,
	NoDraw,
	NoMoveSheriff
}
