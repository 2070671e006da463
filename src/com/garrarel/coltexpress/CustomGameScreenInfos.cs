/*
 * Carries the player count and online flag that CustomGameScreen.InitInfos reads, clamps and
 * applies.
 */
namespace com.garrarel.coltexpress
{
	public class CustomGameScreenInfos
	{
		public int nbPlayer;
		public bool isOnline;
	}
}
