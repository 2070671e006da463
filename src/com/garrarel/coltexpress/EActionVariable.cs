/*
 * Action variables: None is zero, followed by CameraWaitTime.
 */
namespace com.garrarel.coltexpress
{
	public enum EActionVariable
	{
		None = 0,
		CameraWaitTime
	}
}
