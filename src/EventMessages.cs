/// <summary>
/// Names of the events sent through Messenger.
/// </summary>
public enum EventMessages
{
	OnPlayerGainLoot = 0,
	OnPlayerLoseLoot,
	OnPlayerTurnEndedSchemingPhase,
	OnSchemingPhaseEnded,
	OnActionPhaseEnded,
	OnEndOfRoundEventPhaseEnded,
	CharacterShootsOtherCharacter,
	CharacterGetsPunched,
	CharacterPulledBrakes,
	CharacterKickedOffTrain,
	CharacterHitByFlames,
	CharacterHitByDynamiteEvent,
	DynamiteExplodeEvent,
	GatlinGunUsed
}
