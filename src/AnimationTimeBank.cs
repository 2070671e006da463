/*
 * Singleton holding tunable durations and pauses for move, climb, punch, shoot, marshal and loot
 * sequences. Values come from the component's serialized fields, so Init needs no setup.
 */
using UnityEngine;
using BelmeZa;

public class AnimationTimeBank : MonoSingleton<AnimationTimeBank>
{
	/// <summary>
	/// Base durations come first, followed by groups of pauses that each follow a Show flag of the
	/// same topic.
	/// </summary>
	public float DesperadoMoveAnimationTime = 1;
	public float MarshalMoveAnimationTime = 1;

	/// <summary>
	/// Climb sequence: move to the wagon edge, rotate, then climb.
	/// </summary>
	public float MoveToEdgeOfWagonTime = 0.75f;
	public float RotateToClimbTime = 0.25f;
	public float RotateToClimbPunchRotationTime = 0.15f;
	public float ClimbAnimationTime = 0.75f;

	/// <summary>
	/// Punch timings, with PunchFailTimeWait used for the failed case.
	/// </summary>
	public float PunchTargetMovementTime = 0.5f;
	public float PunchPauseAfterTargetMovement = 0.5f;
	public float PunchFailTimeWait = 1f;

	/// <summary>
	/// Shoot timings for the Django power and failed shoot-start cases.
	/// </summary>
	public float ShootTargetMovementTimeDjangoPower = 0.5f;
	public float ShootPauseAfterTargetMovement = 0.5f;
	public float ShootPauseAfterShootStartFail = 0.5f;

	/// <summary>
	/// Marshal translation and the wait between marshal and desperado shots.
	/// </summary>
	public float MarshalMovementTranslationTime = 1;
	public float MarshalMoveWaitTimeBetweenMarshalShootDesperado = 0.5f;
	
	/// <summary>
	/// Loot move, start and end durations.
	/// </summary>
	public float LootMoveLootAnimationTime = 1;
	public float LootStartTime = 1;
	public float LootEndTime = 1;

	public float TimeToGetToGun = 1;

	// Move Animation Settings
	public bool ShowMoveAnimationSettings = false;
	/// <summary>
	/// Pause fields without an initializer start at 0 until they are set on the component.
	/// </summary>
	public float AfterTranslationPauseTime;
	public float MovePauseAfterAlert;
	public float MovePauseBetweenShootStartAndShootAnim;
	public float MovePauseBetweenShootAndShootEndAnim;
	public float MovePauseAfterHitClimbAnim;
	public float MovePauseAfterMarshalLookAround;

	// Climb Animation Settings
	public bool ShowClimbAnimationSettings = false;
	/// <summary>
	/// Pauses for the climb sequence, including the marshal's alert and shoot reactions.
	/// </summary>
	public float MoveToEdgeOfWagonPause;
	public float AfterClimbRotationPause;
	public float PauseTimeAfterClimb;
	public float PauseAfterAlertAnimation;
	public float PauseAfterMarshalStartShootAnimation;
	public float PauseBetweenMarshalShootAndShootEnd;
	public float PauseAfterCharacterFinishHitClimbAnimation;

	// Punch Animation Settings
	public bool ShowPunchAnimationSettings = false;
	/// <summary>
	/// Punch-sequence pauses, from facing each other through the marshal's shot.
	/// </summary>
	public float PauseAfterCharacterFaceEachOtherBeforePunch;
	public float PunchPauseBetweenPunchStartAndPunch;
	public float PunchPauseAfterMarshalAlert;
	public float PunchPauseBetweenMarshalStartShootAndShoot;
	public float PunchPauseBetweenMarshalShootAndShootEnd;
	public float PunchPauseAfterMarshalShootEnd;

	// Shoot Animation Settings
	public bool ShowShootAnimationSettings = false;
	/// <summary>
	/// Shoot-sequence pauses for the Django power, punch and marshal reactions.
	/// </summary>
	public float PauseAfterCharacterFaceEachOtherBeforeShoot;
	public float ShootPauseBetweenDjangoPowerStartShootAndShoot;
	public float ShootPauseBetweenDjangoPowerShootAndShootEnd;
	public float ShootPauseBetweenPunchStartAndPunch;
	public float ShootPauseAfterMarshalAlert;
	public float ShootPauseBetweenMarshalStartShootAndShoot;
	public float ShootPauseBetweenMarshalShootAndShootEnd;
	public float ShootPauseAfterCharacterHitClimbEnd;

	// Marshal Move Animation Settings
	public bool ShowMoveMarshalAnimationSettings = false;
	/// <summary>
	/// Pauses between the marshal's two moves and the character's reaction.
	/// </summary>
	public float MarshalMoveAfterMarshalFirstAlertPauseTime;
	public float MarshalPauseAfterFirstMovement;
	public float MarshalMovePauseAfterCharacterAlert;
	public float MarshalMovePauseBetweenShootStartAndShoot;
	public float MarshalMovePauseTimeAfterMarshalSecondMove;	

	// Loot Animation Settings
	public bool ShowLootAnimationSettings = false;
	/// <summary>
	/// Loot-sequence pauses after the start and end animations.
	/// </summary>
	public float LootPauseAfterLootStart;
	public float LootPauseAfterLootEnd;

	protected override void Init()
	{
	}
}
