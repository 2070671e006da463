/*
 * Drives a computer player that makes every choice at random, with two set preferences.
 * SelectCardToPlay plays random playable cards or asks to draw, raising one card-selected event
 * per requested card. The Setup methods fill in an action's targets by picking at random from the
 * lists the action offers, and on every path each ends by calling m_setupCallback once. Sheriff
 * moves favour a position shared with a desperado, and looting takes the loot LootData ranks
 * highest rather than a random one.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

namespace com.garrarel.coltexpress
{
	public class AIAgentRandom : AgentPlayer
	{
		public AIAgentRandom(Player player)
			: base(player)
		{
			
		}
		
		public override void SelectCardToPlay(int numberOfCards)
		{
			Debug.Log("AIAgentRandom::SelectCardToPlay " + numberOfCards);
			// Each pass recomputes the playable list, since the previous pass removed a card and
			// shifted the hand's indexes.
			for (int i = 0; i < numberOfCards; i++)
			{
				ActionData _data;
				// With an empty hand or no playable card, the agent emits a bare DrawCards action
				// owned by its own character instead of a card.
				if (m_player.Hand.CardCount <= 0 || !m_player.Hand.HasPlayableCard())
				{
					_data = new ActionData();
					_data.ActionType = EActionType.DrawCards;
					_data.Owner = m_player.Controller.Character;
				}
				else
				{
					List<int> _cards = m_player.Hand.GetPlayableCardsIndex();
					// _cards holds hand positions, so the roll indexes into that list and is then
					// mapped to a real hand position. Example: playable positions 0, 3 and 4 with
					// a roll of 1 give hand position 3.
					int _index = UnityRandom.Value.NextInt(_cards.Count);
					_index = _cards[_index];
					_data = m_player.Hand.RemoveCard(_index);
				}

				this.RaiseOnCardSelected(_data);
			}
		}

		public override void DiscardCards(int cardsToKeep, Action<List<ActionData>> callback)
		{
			// The callback runs before this method returns and receives whatever DiscardHand
			// returns.
			callback(m_player.Hand.DiscardHand());
		}

		protected override void SetupPunchAction(ActionPunch action)
		{
			List<BaseController> _targets = action.GetPossiblesTargets();
			// With no one to punch, the target list and position are reset so no earlier values
			// remain, and the action goes ahead without a target.
			if (_targets.Count == 0)
			{
                action.Data.TargetCharacters.Clear();
				action.Data.TargetCharacterPosition = null;
				m_setupCallback();
				return;
			}

			action.Data.TargetCharacters.Clear();
			// The chosen character is stored first because the next lines key the desperado and
			// player lookups on TargetCharacters[0].
			action.Data.TargetCharacters.Add(_targets[UnityRandom.Value.NextInt(_targets.Count)].Character);

			List<CharacterPosition> _targetWagons = action.GetPossibleWagons(BelmeZa.MonoSingleton<Game>.Instance.Logic.Desperados[action.Data.TargetCharacters[0]]);
			action.Data.TargetCharacterPosition = _targetWagons[UnityRandom.Value.NextInt(_targetWagons.Count)];

			PlayerEntity _target = BelmeZa.MonoSingleton<Game>.Instance.Logic.GetPlayerWithCharacter(action.Data.TargetCharacters[0], false);
			List<ELootType> _loots = ActionPunch.GetPossiblesLoot(_target.Controller.Character, _target.Data.Loots);
			// If the target holds no eligible loot, TargetLoot keeps whatever value it already
			// had.
			if (_loots.Count > 0)
			{
				action.Data.TargetLoot = _loots[UnityRandom.Value.NextInt(_loots.Count)];
			}

			m_setupCallback();
		}

		protected override void SetupShootAction(ActionShootHandGun action)
		{
			List<BaseController> _targets = action.GetPossibleTargets();
            action.Data.TargetCharacters.Clear();
            action.Data.TargetControllers.Clear();
            // TargetCharacters always ends with exactly one entry, ECharacter.None when there is
            // no target, while TargetControllers stays empty in that case.
            BaseController _target = _targets.Count > 0 ? _targets[UnityRandom.Value.NextInt(_targets.Count)] : null;
            action.Data.TargetCharacters.Add(_target != null ? _target.Character : ECharacter.None);
            if (_target != null)
            {
                action.Data.TargetControllers.Add(_target);
            }
			m_setupCallback();
		}
		protected override void SetupShootVolleyGunAction(ActionShootVolleyGun action)
		{
			List<BaseController> _targets = action.GetPossibleTargets(false);
			// Adds one entry, ECharacter.None when the action offers no target.
			action.Data.TargetCharacters.Add(_targets.Count > 0 ? _targets[UnityRandom.Value.NextInt(_targets.Count)].Character : ECharacter.None);
			m_setupCallback();
		}
		protected override void SetupShootGatlingGunAction (ActionShootGatlingGun action)
		{
			// There is no choice to make, so setup completes at once.
			m_setupCallback();
		}
		protected override void SetupMoveAction(ActionMove action)
		{
			List<CharacterPosition> _targets = action.GetPossiblePositions();
			// TargetPosition is null when the action offers no position.
			action.Data.TargetPosition = _targets.Count > 0 ? _targets[UnityRandom.Value.NextInt(_targets.Count)] : null;
			m_setupCallback();
		}
		protected override void SetupClimbAction(ActionClimb action)
		{
			m_setupCallback();
		}
		protected override void SetupSheriffAction(ActionMoveSheriff action)
		{
			List<CharacterPosition> _targets = action.GetPossiblesPositions();

			CharacterPosition _target = null;
			// Every possible position is checked against every desperado that has a position;
			// later matches overwrite earlier ones, so the last matching position in the list
			// wins.
			foreach (var _pos in _targets)
			{
				foreach (DesperadoController _desperado in BelmeZa.MonoSingleton<Game>.Instance.Logic.Desperados.Values)
				{
					if (_desperado.Position != null && _desperado.Position.WagonIndex == _pos.WagonIndex && _desperado.Position.Floor == _pos.Floor)
					{
						_target = _pos;
					}
				}
			}
			
			// A position is chosen at random only when no position holds a desperado.
			if (_target == null)
			{
				_target = _targets[UnityRandom.Value.NextInt(_targets.Count)];
			}
			
			action.Data.TargetPosition = _target;
			m_setupCallback();
		}
		protected override void SetupLootAction(ActionLoot action)
		{
			List<ELootType> _loots = action.GetPossibleLoots();

			// Take the loot with the highest value
			ELootType _selected = ELootType.None;
			for (int i = 0; i < _loots.Count; i++)
			{
				// _selected starts at ELootType.None and TargetLoot is written together with it,
				// so TargetLoot ends as the best loot found, or keeps its earlier value when no
				// loot beats None.
				if (LootData.IsMoreInterestingThan(_loots[i], _selected))
				{
					_selected = _loots[i];
					action.Data.TargetLoot = _loots[i];
				}
			}

			m_setupCallback();
		}
	}
}
