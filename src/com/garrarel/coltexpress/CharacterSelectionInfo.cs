namespace com.garrarel.coltexpress
{
	/// <summary>
	/// One seat chosen before a game: the character, who plays it and the player's local id.
	/// </summary>
	public class CharacterSelectionInfo
	{
		public ECharacter Character { get; private set; }

		public EPlayerIntelligenceLevel PlayerIntelligenceLevel { get; private set; }

		public int LocalPlayerId { get; private set; }

		public CharacterSelectionInfo(ECharacter aCharacter, EPlayerIntelligenceLevel aPlayerIntelligenceLevel, int aLocalPlayerId)
		{
			this.Character = aCharacter;
			this.PlayerIntelligenceLevel = aPlayerIntelligenceLevel;
			this.LocalPlayerId = aLocalPlayerId;
		}
	}
}
