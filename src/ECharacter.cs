/// <summary>
/// The six bandits come first, in the order of the selection slots (CharacterSelection indexes its slots by value); values stay below 31 for the character bit masks.
/// </summary>
public enum ECharacter
{
	Belle = 0,
	Cheyenne = 1,
	Django = 2,
	Doc = 3,
	Ghost = 4,
	Tuco = 5,
	Marshal = 6,
	Deputy = 7,
	Sniper = 8,
	None = 9
}
