using System;
using BelmeZa;

namespace com.garrarel.coltexpress
{
	/// <summary>
	/// Moves two characters into their face-off slots, the first one on the left.
	/// </summary>
	public class InteractionPositionCharacterAction : CharacterAction
	{
		private BaseController m_LeftController;

		private BaseController m_RightController;

		public InteractionPositionCharacterAction(BaseController aLeftController, BaseController aRightController, Action aCallback = null)
		{
			this.m_LeftController = aLeftController;
			this.m_RightController = aRightController;
			this.Callback = aCallback;
		}

		/// <summary>
		/// Both characters must stand on the same floor of one wagon; otherwise they keep their places.
		/// </summary>
		public override void Execute()
		{
			CharacterPosition lLeft = this.m_LeftController.Position;
			CharacterPosition lRight = this.m_RightController.Position;
			if (lLeft == null || lRight == null || lLeft.WagonIndex != lRight.WagonIndex || lLeft.Floor != lRight.Floor)
			{
				this.RaiseCallback();
				return;
			}
			Wagon lWagon = MonoSingleton<Game>.Instance.Logic.Train.Wagons[lLeft.WagonIndex];
			float lTime = MonoSingleton<AnimationTimeBank>.Instance.PunchTargetMovementTime;
			int lPending = 2;
			Action lOnPlaced = delegate
			{
				lPending--;
				if (lPending == 0)
				{
					this.RaiseCallback();
				}
			};
			lWagon.RepositionDesperado(this.m_LeftController.gameObject, lLeft.Floor, lLeft.Depth, 0, lTime, lOnPlaced);
			lWagon.RepositionDesperado(this.m_RightController.gameObject, lRight.Floor, lRight.Depth, 1, lTime, lOnPlaced);
		}
	}
}
