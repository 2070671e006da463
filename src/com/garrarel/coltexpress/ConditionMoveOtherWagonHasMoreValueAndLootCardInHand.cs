/*
 * Adds a Loot-card-in-hand requirement before the inherited wagon-value check, which is built with
 * the default EWagonHeightLayer; without a Loot card the result is 0 and the base is never
 * consulted.
 */
using BelmeZa;

namespace com.garrarel.coltexpress
{
	public class ConditionMoveOtherWagonHasMoreValueAndLootCardInHand : ConditionMoveOtherWagonHasMoreValue
	{
		public ConditionMoveOtherWagonHasMoreValueAndLootCardInHand(int weight) : base(weight, default(EWagonHeightLayer))
		{
		}

		public override int Evaluate(AIGameState state, ECharacter executioner)
		{
			if (!MonoSingleton<Game>.Instance.Logic.GetPlayerWithCharacter(executioner, false).Hand.HasCard(EActionType.Loot))
			{
				return 0;
			}
			return base.Evaluate(state, executioner);
		}
	}
}
