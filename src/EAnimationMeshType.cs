/// <summary>
/// Animation mesh variants: the idle pose and the roof idle pose.
/// </summary>
public enum EAnimationMeshType
{
	Idle = 0,
	RoofIdle
}
