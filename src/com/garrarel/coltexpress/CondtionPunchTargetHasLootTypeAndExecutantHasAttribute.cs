/*
 * Behaves as its parent under another name: attribute and loot type pass straight to the inherited
 * constructor.
 */
namespace com.garrarel.coltexpress
{
	public class CondtionPunchTargetHasLootTypeAndExecutantHasAttribute : ConditionPunchAndHasAbilityAndOpponentHasLootType
	{
		public CondtionPunchTargetHasLootTypeAndExecutantHasAttribute(int weight, ELootType loot, ECharacterAttribute attribute) : base(weight, loot, attribute)
		{
		}
	}
}
