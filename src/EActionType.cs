/// <summary>
/// Kinds of game action, with None as zero and the others in declared order.
/// </summary>
public enum EActionType
{
	None = 0,
	Move,
	Climb,
	Shoot,
	Punch,
	Loot,
	MoveSheriff,
	Bullet,
	DrawCards,
	ShootVolleyGun,
	HorseComeBack,
	RideHorse,
	ShootGatlingGun,
	MoveDeputies
}
