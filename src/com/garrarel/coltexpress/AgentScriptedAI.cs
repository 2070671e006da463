namespace com.garrarel.coltexpress
{
	/// <summary>
	/// Story agent that plays the cards its round script hands it, in order.
	/// </summary>
	public class AgentScriptedAI : AgentReplay
	{
		public AgentScriptedAI(Player player) : base(player)
		{
		}
	}
}
