using System;
using UnityEngine;

namespace com.garrarel.coltexpress
{
	/// <summary>
	/// The pile of cards played during the scheming phase, revealed one by one in the action
	/// phase.
	/// </summary>
	public class Pile : MonoBehaviour
	{
		public void Add(GameObject aCard, bool aAnimate)
		{
			throw new NotImplementedException();
		}

		public GameObject PopAndPresent(ActionData aAction, Action aCallback)
		{
			throw new NotImplementedException();
		}

		public void Flip(Action aCallback)
		{
			throw new NotImplementedException();
		}

		public void RemoveAllCardsOfType(ECharacter aCharacter)
		{
			throw new NotImplementedException();
		}

		public void MoveAllCardsToBasePosition()
		{
			throw new NotImplementedException();
		}

		public void ResetRotation()
		{
			throw new NotImplementedException();
		}

		public float GetNextCardZPos()
		{
			throw new NotImplementedException();
		}

		public Transform GetNextCardTransform(ActionCard aCard)
		{
			throw new NotImplementedException();
		}
	}
}
