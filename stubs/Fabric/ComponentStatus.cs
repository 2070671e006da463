// Stand-in for the Fabric audio middleware's Fabric.ComponentStatus: where a sound component is in its playback.
namespace Fabric
{
	public enum ComponentStatus
	{
		Playing,
		Stopping,
		Done,
		Stopped
	}
}
