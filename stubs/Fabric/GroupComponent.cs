// Stand-in for the Fabric audio middleware's Fabric.GroupComponent: a Fabric component grouping child sound components.
namespace Fabric
{
	public class GroupComponent : Component
	{
	}
}
