// Stand-in for the Unity UI Extensions library (UnityEngine.UI.Extensions): imported but unused by the game, so only one empty type makes the namespace exist.
namespace UnityEngine.UI.Extensions
{
	public static class UIExtensionMethods
	{
	}
}
