/*
 * Kinds of turn: character choice, played card and played action, numbered 0–2.
 */
namespace com.garrarel.coltexpress
{
	public enum TurnType
	{
		ChooseCharacter,
		PlayedCard,
		PlayedAction
	}
}
