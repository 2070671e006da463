// Stand-in for the Fabric audio middleware's Fabric.EventAction: what a posted event asks its listeners to do.
namespace Fabric
{
	public enum EventAction
	{
		PlaySound,
		StopSound,
		PauseSound,
		UnpauseSound
	}
}
