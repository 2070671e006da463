using DG.Tweening;
using UnityEngine;

namespace com.garrarel.coltexpress
{
	/// <summary>
	/// A player's deck on the HUD, from which drawn cards fly into the hand.
	/// </summary>
	public class HudDeck : MonoBehaviour
	{
		public Sequence DrawFromDeck(ActionData aCard)
		{
			throw new System.NotImplementedException();
		}
	}
}
