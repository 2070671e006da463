// Stand-in for Unity's UnityEngine.SocialPlatforms.GameCenter.GameCenterPlatform (engine not rebuilt): the namespace is imported; nothing is called.
namespace UnityEngine.SocialPlatforms.GameCenter
{
	public class GameCenterPlatform
	{
	}
}
