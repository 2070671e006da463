/*
 * Turns a human player's taps on cards, floating action buttons and world objects into the action
 * choices that AgentPlayer expects. The constructor subscribes to the player's HUD card events,
 * and Destroy unsubscribes from them. Each Setup method either skips its action at once or builds
 * ActionButtonCreator buttons whose callbacks write the pick into m_currentAction.Data. Multi-step
 * picks (punch: target, loot, wagon; loot: dynamite throw) chain one callback into the next and
 * clear the buttons at each step. OnlineMessage values are pushed in pick order, and SendAction
 * plus m_setupCallback usually close the flow.
 */
using allalor.coltexpress.input;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using BelmeZa;

namespace com.garrarel.coltexpress
{
	public class AgentHuman : AgentPlayer
	{
		/// <summary>
		/// Subscribes to the HUD card widget of this player, which must already exist in
		/// HUDManager.Players; Destroy removes the same handlers.
		/// </summary>
		public AgentHuman(Player player) : base(player)
		{
			MonoSingleton<Game>.Instance.Logic.HUDManager.Players[player].Cards.OnCardSelected += CardsOnCardSelected;
			MonoSingleton<Game>.Instance.Logic.HUDManager.Players[player].Cards.OnDeckClicked += CardsOnDeckClicked;
		}

		/// <summary>
		/// Each guard stops the unsubscribe when the game, its logic, the HUD or the player map is
		/// already gone, so teardown order does not throw. If the player has no HUD entry any more,
		/// nothing is removed.
		/// </summary>
		public override void Destroy()
		{
			if (!MonoSingleton<Game>.IsInstantiated)
				return;
			if (MonoSingleton<Game>.Instance.Logic == null)
				return;
			if (MonoSingleton<Game>.Instance.Logic.HUDManager == null)
				return;
			if (MonoSingleton<Game>.Instance.Logic.HUDManager.Players == null)
				return;
			if (MonoSingleton<Game>.Instance.Logic.HUDManager.Players.ContainsKey(m_player)) {
				MonoSingleton<Game>.Instance.Logic.HUDManager.Players [m_player].Cards.OnCardSelected -= CardsOnCardSelected;
				MonoSingleton<Game>.Instance.Logic.HUDManager.Players [m_player].Cards.OnDeckClicked -= CardsOnDeckClicked;
			}
		}

		/// <summary>
		/// Drawing is refused when the controller has NoDraw or SpiritGuide, or the deck is empty;
		/// the click is then ignored without any message. Otherwise a DrawCards action owned by
		/// this character goes through the same RaiseOnCardSelected path as a played card.
		/// </summary>
		void CardsOnDeckClicked()
		{
			Debug.Log("AgentHuman::CardsOnDeckClicked");
			if (m_player.Controller.AttributeSystem.HasAttribute(ECharacterAttribute.NoDraw) ||
			    m_player.Controller.AttributeSystem.HasAttribute(ECharacterAttribute.SpiritGuide) || m_player.Deck.IsEmpty) {
				return;
			}
			var data = new ActionData();
			data.ActionType = EActionType.DrawCards;
			data.Owner = m_player.Controller.Character;
			RaiseOnCardSelected(data);
		}

		/// <summary>
		/// Takes the card out of the hand by CardID and raises the copy that Hand.RemoveCard
		/// returns, not the HUD card's own data. In online games the portrait turn timer animation
		/// is stopped first.
		/// </summary>
		void CardsOnCardSelected(ActionCard aCard)
		{
			Debug.Log("AgentHuman::CardsOnCardSelected");
			ActionData card = m_player.Hand.RemoveCard(aCard.ActionData.CardID);
			if (MonoSingleton<Game>.Instance.Setup.IsOnline) {
				MonoSingleton<Game>.Instance.Logic.HUDManager.Portraits.Portraits[m_player].EndTimerAnimation();
			}
			RaiseOnCardSelected(card);
		}

		#region AgentPlayer

		/// <summary>
		/// Does nothing: a human's choices reach the base class through the card and deck handlers
		/// hooked in the constructor.
		/// </summary>
		public override void SelectCardToPlay(int numberOfCards)
		{
		}

		/// <summary>
		/// Discards the whole hand whatever cardsToKeep is, and hands the result to the callback
		/// before returning.
		/// </summary>
		public override void DiscardCards(int cardsToKeep, Action<List<ActionData>> callback)
		{
			callback(m_player.Hand.DiscardHand());
		}

		/// <summary>
		/// Builds one floating button per possible punch target, plus a brake button in the special
		/// objective case, and waits for a tap.
		/// </summary>
		protected override void SetupPunchAction (ActionPunch action)
		{
			List<BaseController> targets = action.GetPossiblesTargets();
			// In wagon 0, inside, with the CharacterPullsBrake objective, a brake button is
			// offered above that wagon's punch position. With no targets the action is stored and
			// the method returns, so the brake is the only choice. With targets, target buttons
			// are added beside it.
			if (m_player.Controller.Position.WagonIndex == 0 && !m_player.Controller.Position.IsOnTop
				&& MonoSingleton<StoryObjectiveManager>.Instance.HasObjective(EStoryObjective.CharacterPullsBrake)) {
				ActionButtonCreator.CreateNewActionButton(EActionButtonType.PunchTarget,
					MonoSingleton<Game>.Instance.Logic.Train.Wagons [0].m_PunchPos.position, new List<ECharacterAttribute>(), () => {
						OnPunchBrakes();
					});
				if (targets.Count == 0) {
					m_currentAction = action;
					return;
				}
			} else if (targets.Count == 0 || m_player.Controller.AttributeSystem.HasAttribute(ECharacterAttribute.NoPunch)) {
				OnlineMessage.PushNoParam();
				OnlineMessage.SendAction();
				m_setupCallback();
				return;
			}
			// Under NightTime one target is drawn at random here, before the buttons, so every
			// button below punches this same character.
			BaseController randomTarget = null;
			if (m_player.Controller.AttributeSystem.HasAttribute(ECharacterAttribute.NightTime)) {
				randomTarget = RandomUtils.GetRandomUnity<BaseController>(targets);
			}

			m_currentAction = action;
			// Lets the player tap a character's body as well as a button; OnPunchTargetSelected
			// and OnPunchBrakes detach this listener.
			MonoSingleton<InputManager>.Instance.AttachListener(EInputSelectionOrder.Desperado, ESelectionTriggerType.OnUp, OnPunchTargetClicked);
			targets = targets.OrderBy(x => x.transform.position.x).ToList();

			// Spreads buttons over the targets' span, but never closer than minRange. Example with
			// 3 targets at x = 0, 1, 4: slots = 2.25, d = 4*0.75+0.75 = 3.75 > 2.25, so xOffset =
			// 3/2 = 1.5. middle.x = 2 and the first button sits at 2 - 2.25 + 0.75 = 0.5, then 2.0
			// and 3.5.
			float minRange = 0.75f;
			float currentTotalSlot = targets.Count * minRange;
			float d = Mathf.Abs(targets.First().transform.position.x - targets.Last().transform.position.x) * minRange + minRange;
			// Mathf.Max keeps the divisor at least 1. A single target gives d = slots = 0.75, so
			// xOffset falls back to minRange.
			float xOffset = d > currentTotalSlot ? (d - minRange) / Mathf.Max(1, targets.Count - 1) : minRange;
			
			Vector3 middle = (targets.First().transform.position + targets.Last().transform.position) / 2;
			Vector3 showPos = middle + Vector3.up * 1.55f + Vector3.left * ((targets.Count * xOffset) / 2) + Vector3.right * (xOffset / 2);
			
			Vector3 vector3 = Vector3.right * xOffset;

			for (int i = 0; i < targets.Count; i++) {
				var target =  targets[i];
				List<ECharacterAttribute> possibilities = new List<ECharacterAttribute>();
				// ChooseAnotherTarget, plus Amulet when the target carries one, is shown only when
				// there is more than one target to switch to.
				if (targets.Count > 1 && target.AttributeSystem.HasAttribute(ECharacterAttribute.ChooseAnotherTarget)) {
					possibilities.Add(ECharacterAttribute.ChooseAnotherTarget);
					if (target.AttributeSystem.HasAttribute(ECharacterAttribute.Amulet)) {
						possibilities.Add(ECharacterAttribute.Amulet);
					}
				}
				if (m_player.Controller.AttributeSystem.HasAttribute(ECharacterAttribute.NightTime)) {
					possibilities.Add(ECharacterAttribute.NightTime);
					// The target is swapped before the closure is built, so the callback punches
					// randomTarget while the icon and Character still show targets[i].
					target = randomTarget;
				}
				if (targets.Count == 1) {
					showPos.x = middle.x;
				}
				ActionButton button = ActionButtonCreator.CreateNewActionButton(EActionButtonType.PunchTarget,
					showPos, possibilities, () => {
						OnPunchTargetSelected(target.Character);
					});
				button.ShowIcon(targets [i].Character);
				button.Character = targets [i].Character;
				showPos += vector3;
			}
		}

		/// <summary>
		/// Second punch step. Records the single chosen target, clears the buttons and input
		/// listener, and offers loot choices from the target's inventory.
		/// </summary>
		void OnPunchTargetSelected(ECharacter selectedCharacter)
		{
			OnlineMessage.PushECharacter(selectedCharacter);
			ActionButtonCreator.ClearAllButtons();
			m_currentAction.Data.TargetCharacters.Clear();
			m_currentAction.Data.TargetCharacters.Add(selectedCharacter);
			MonoSingleton<InputManager>.Instance.DetachListener(EInputSelectionOrder.Desperado, ESelectionTriggerType.OnUp, OnPunchTargetClicked);

			var target = MonoSingleton<Game>.Instance.Logic.GetPlayerWithCharacter(selectedCharacter, false);
			var possiblesLoots = new List<ELootType>();
			// Only gems, pouches, both briefcase kinds, volley guns and amulets can be taken by a
			// punch. Each type is listed once even when the target holds several of it.
			foreach (LootData loot in target.Data.Loots) {
				if (loot.LootType != ELootType.Gem && loot.LootType != ELootType.Pouch && loot.LootType != ELootType.DocStoryBriefcase
				    && loot.LootType != ELootType.Briefcase && loot.LootType != ELootType.VolleyGun && loot.LootType != ELootType.Amulet) {
					continue;
				}
				if (!possiblesLoots.Contains(loot.LootType)) {
					possiblesLoots.Add(loot.LootType);
				}
			}

			// PunchAndLoot, and Amulet on top of it, is attached only to the pouch button below.
			var additionnalAttributes = new List<ECharacterAttribute>();
			if (m_player.Controller.AttributeSystem.HasAttribute(ECharacterAttribute.PunchAndLoot)) {
				additionnalAttributes.Add(ECharacterAttribute.PunchAndLoot);
				if (m_player.Controller.AttributeSystem.HasAttribute(ECharacterAttribute.Amulet)) {
					additionnalAttributes.Add(ECharacterAttribute.Amulet);
				}
			}
			// HasAmulet is read from the attacker's own data, not the target's. It adds a
			// GiveAmulet button in the first slot, which pushes the loot buttons one slot to the
			// right.
			var hasAmulet = m_player.Data.HasAmulet;
			if (possiblesLoots.Count > 0 || hasAmulet) {
				// The row is centred on possiblesLoots.Count alone, at 0.75 spacing. Example: 2
				// loots start 0.75 - 0.25 = 0.5 left of the target, then 0.25 to its right.
				Vector3 vector = target.Controller.transform.position + Vector3.up * 1.5f + (Vector3.left * ((possiblesLoots.Count * 0.75f) / 2) + Vector3.right * 0.25f);
				Vector3 vector3 = Vector3.right * 0.75f;
				if (hasAmulet) {
					ActionButtonCreator.CreateNewActionButton(EActionButtonType.GiveAmulet, vector, new List<ECharacterAttribute>(), () => {
						OnGiveAmuletSelected();
					});
					vector += vector3;
				}
				for (int i = 0; i < possiblesLoots.Count; i++) {
					switch (possiblesLoots[i]) {
					case ELootType.Amulet:
						ActionButtonCreator.CreateNewActionButton(EActionButtonType.LootAmulet, vector, new List<ECharacterAttribute>(), () => {
							OnPunchLootSelected(ELootType.Amulet);
						});
						break;
					case ELootType.Gem:
						ActionButtonCreator.CreateNewActionButton(EActionButtonType.LootGem, vector, new List<ECharacterAttribute>(), () => {
							OnPunchLootSelected(ELootType.Gem);
						});
						break;
					case ELootType.Pouch:
						ActionButtonCreator.CreateNewActionButton(EActionButtonType.LootPoucn, vector, additionnalAttributes, () => {
							OnPunchLootSelected(ELootType.Pouch);
						});
						break;
					case ELootType.Briefcase:
					// A story briefcase is offered as an ordinary Briefcase pick.
					case ELootType.DocStoryBriefcase:
						ActionButtonCreator.CreateNewActionButton(EActionButtonType.LootBriefcase, vector, new List<ECharacterAttribute>(), () => {
							OnPunchLootSelected(ELootType.Briefcase);
						});
						break;
					case ELootType.VolleyGun:
						ActionButtonCreator.CreateNewActionButton(EActionButtonType.LootVolleygun, vector, new List<ECharacterAttribute>(), () => {
							OnPunchLootSelected(ELootType.VolleyGun);
						});
						break;
					}
					vector += vector3;
				}
			} else {
				// With nothing to take and no amulet to give, the loot step is skipped and the
				// flow goes straight to the wagon choice.
				OnPunchLootSelected(ELootType.None);
			}
		}

		/// <summary>
		/// Brake path: clears the buttons and the body-tap listener, flags the punch as hitting the
		/// locomotive, and finishes without a target or message.
		/// </summary>
		void OnPunchBrakes()
		{
			ActionButtonCreator.ClearAllButtons();
			MonoSingleton<InputManager>.Instance.DetachListener(EInputSelectionOrder.Desperado, ESelectionTriggerType.OnUp, OnPunchTargetClicked);
			(m_currentAction as ActionPunch).m_PunchLocomotive = true;
			m_setupCallback();
		}

		/// <summary>
		/// Resets GiveAmulet so a stale true from an earlier punch cannot leak in. Pushes the loot
		/// type, or an empty parameter for None, followed by the amulet flag, so the message layout
		/// matches OnGiveAmuletSelected.
		/// </summary>
		void OnPunchLootSelected(ELootType selectedLoot = ELootType.None)
		{
			m_currentAction.Data.GiveAmulet = false;
			if (selectedLoot == ELootType.None) {
				OnlineMessage.PushNoParam();
			} else {
				OnlineMessage.PushELootType(selectedLoot);
			}
			OnlineMessage.PushLootParam(m_currentAction.Data.GiveAmulet);
			ChooseWagon(selectedLoot);
		}

		/// <summary>
		/// Sends Amulet as the loot type with the flag set to true. That is how giving an amulet is
		/// told apart from taking one online.
		/// </summary>
		void OnGiveAmuletSelected()
		{
			m_currentAction.Data.GiveAmulet = true;
			OnlineMessage.PushELootType(ELootType.Amulet);
			OnlineMessage.PushLootParam(m_currentAction.Data.GiveAmulet);
			ChooseWagon(ELootType.Amulet);
		}

		/// <summary>
		/// Third punch step. Drops every target but TargetCharacters[0] from the action, then draws
		/// one arrow per wagon the target can be knocked into.
		/// </summary>
		void ChooseWagon(ELootType selectedLoot = ELootType.None)
		{
			ActionButtonCreator.ClearAllButtons();
			m_currentAction.Data.TargetLoot = selectedLoot;
			ActionPunch concreteAction = m_currentAction as ActionPunch;
			concreteAction.DiscardNonSelectedCharacters(new List<BaseController> { MonoSingleton<Game>.Instance.Logic.Desperados[m_currentAction.Data.TargetCharacters[0]] });

			var possibleWagons = concreteAction.GetPossibleWagons(MonoSingleton<Game>.Instance.Logic.Desperados[m_currentAction.Data.TargetCharacters[0]]);
			var attackerPos = MonoSingleton<Game>.Instance.Logic.Desperados[m_currentAction.Data.Owner];
			for (int i = 0; i < possibleWagons.Count; i++) {
				var wagon = possibleWagons[i];
				// Arrows sit in the attacker's wagon, at top or inside height. Each points right
				// when the destination index is greater than the attacker's, and left otherwise.
				ActionButtonCreator.CreateNewActionButton(attackerPos.Position.WagonIndex < wagon.WagonIndex ? EActionButtonType.MoveRight : EActionButtonType.MoveLeft, attackerPos.Position.WagonIndex, attackerPos.Position.IsOnTop ? EWagonHeightLayer.Top : EWagonHeightLayer.Inside, new List<ECharacterAttribute>(), () => {
					OnPunchWagonPositionSelected(wagon);
				});
			}

			// The attacker's wagon is added so that both fighters and every destination fit on
			// screen.
			var wagons = possibleWagons.Select (w => w.WagonIndex).ToList();
			wagons.Add(attackerPos.Position.WagonIndex);
			CameraUtils.GameplayCamera.ShowWagonsOnScreen (wagons);
		}

		/// <summary>
		/// Tap handler for the punch phase. A tap with no selectable object is ignored, and so is
		/// one whose first object is not a current target's game object.
		/// </summary>
		void OnPunchTargetClicked(TouchInfo aTouchInfo)
		{
			var concreteAction = m_currentAction as ActionPunch;
			if (aTouchInfo.HighestSelectionOrderObjects.Count == 0) {
				return;
			}
			if (concreteAction != null) {
				var possibleTargets = concreteAction.GetPossiblesTargets();
				int targetsCount = possibleTargets.Count;
				for (int j = 0; j < targetsCount; j++) {
					if (aTouchInfo.HighestSelectionOrderObjects [0] == MonoSingleton<Game>.Instance.Logic.Desperados[possibleTargets [j].Character].gameObject) {
						OnPunchTargetSelected(possibleTargets [j].Character);
					}
				}
			} else {
				Debug.LogError("## OnPunchTargetClicked: current action cannot be cast in ActionPunch! ##");
			}
		}

		/// <summary>
		/// Last punch step: pushes the position, sends the whole punch message (target, loot,
		/// amulet flag, position) and continues the turn.
		/// </summary>
		void OnPunchWagonPositionSelected(CharacterPosition wagon)
		{
			OnlineMessage.PushCharacterPosition(wagon);
			OnlineMessage.SendAction();
			m_currentAction.Data.TargetCharacterPosition = wagon;
			ActionButtonCreator.ClearAllButtons();
			var target = MonoSingleton<Game>.Instance.Logic.GetPlayerWithCharacter(m_currentAction.Data.TargetCharacters[0], false);
			var possiblesLoots = ActionPunch.GetPossiblesLoot(target.Controller.Character, target.Data.Loots);
			m_setupCallback();
		}

		/// <summary>
		/// Offers one button per handgun target, grouped by wagon. No bullets, no targets or
		/// NoShoot sends an empty parameter and skips.
		/// </summary>
		protected override void SetupShootAction (ActionShootHandGun action)
		{
			var attacker = MonoSingleton<Game>.Instance.Logic.Desperados[action.Data.Owner];
			var targets = action.GetPossibleTargets();
			// Taken before the grouping loop below empties targets; ChooseAnotherTarget is offered
			// only when more than one target exists in all wagons.
			var hasBunchOfTargets = targets.Count > 1;
			if (attacker.Player.Data.BulletsLeft == 0 || targets.Count == 0 || m_player.Controller.AttributeSystem.HasAttribute(ECharacterAttribute.NoShoot)) {
				OnlineMessage.PushNoParam();
				OnlineMessage.SendAction();
				m_setupCallback();
				return;
			}
			// The random pick is also made before targets is emptied.
			BaseController randomTarget = null;
			if (m_player.Controller.AttributeSystem.HasAttribute(ECharacterAttribute.NightTime)) {
				randomTarget = RandomUtils.GetRandomUnity<BaseController>(targets);
			}

			// Groups targets by wagon in first-seen order, each group sorted by x. Example: A(w1),
			// B(w2), C(w1) gives [A, C] then [B]. Each pass removes its group from targets, so the
			// loop ends once every target is placed.
			var sortedTargets = new List<List<BaseController>>();
			while (targets.Count > 0) {
				var target = targets[0];
				var wagonTargets = new List<BaseController>();
				sortedTargets.Add(wagonTargets);
				var current = sortedTargets[sortedTargets.Count - 1];
				current.Add(target);
				foreach (var t in targets) {
					if (t != target && t.Position.WagonIndex == target.Position.WagonIndex) {
						current.Add(t);
					}
				}
				foreach (var t in current) {
					targets.Remove(t);
				}
				sortedTargets[sortedTargets.Count - 1] = current.OrderBy(e => e.transform.position.x).ToList();
			}

			float minRange = 0.75f;
			// Each wagon group gets its own centred row, using the spacing rule of the punch
			// setup.
			foreach (var targetsInWagons in sortedTargets) {
				float currentTotalSlot = targetsInWagons.Count * minRange;
				float d = Mathf.Abs(targetsInWagons.First().transform.position.x - targetsInWagons.Last().transform.position.x) * minRange + minRange;
				float xOffset = d > currentTotalSlot ? (d - minRange) / Mathf.Max(1, targetsInWagons.Count - 1) : minRange;

				Vector3 middle = (targetsInWagons.First().transform.position + targetsInWagons.Last().transform.position) / 2;
				Vector3 showPos = middle + Vector3.up * 1.55f + Vector3.left * ((targetsInWagons.Count * xOffset) / 2) + Vector3.right * (xOffset / 2);

				Vector3 vector3 = Vector3.right * xOffset;

				for (int i = 0; i < targetsInWagons.Count; i++) {
					var target = targetsInWagons[i];
					List<ECharacterAttribute> possibilities = new List<ECharacterAttribute>();
					// The priority is ChooseAnotherTarget, else PowerfullShot, else ShootUpDown on
					// a different floor. The first branch adds the shooter's perks only when the
					// target has Amulet.
					if (hasBunchOfTargets && target.AttributeSystem.HasAttribute(ECharacterAttribute.ChooseAnotherTarget)) {
						possibilities.Add(ECharacterAttribute.ChooseAnotherTarget);
						if (target.AttributeSystem.HasAttribute(ECharacterAttribute.Amulet)) {
							if (m_player.Controller.AttributeSystem.HasAttribute(ECharacterAttribute.PowerfullShot)) {
								possibilities.Add(ECharacterAttribute.PowerfullShot);
							}
							if (m_player.Controller.AttributeSystem.HasAttribute(ECharacterAttribute.ShootUpDown)) {
								possibilities.Add(ECharacterAttribute.ShootUpDown);
							}
							possibilities.Add(ECharacterAttribute.Amulet);
						}
					} else if (m_player.Controller.AttributeSystem.HasAttribute(ECharacterAttribute.PowerfullShot)) {
						possibilities.Add(ECharacterAttribute.PowerfullShot);
						if (m_player.Controller.AttributeSystem.HasAttribute(ECharacterAttribute.Amulet)) {
							possibilities.Add(ECharacterAttribute.Amulet);
						}
					} else if (m_player.Controller.AttributeSystem.HasAttribute(ECharacterAttribute.ShootUpDown)
					         && target.Position.Floor != m_player.Controller.Position.Floor) {
						possibilities.Add(ECharacterAttribute.ShootUpDown);
						if (m_player.Controller.AttributeSystem.HasAttribute(ECharacterAttribute.Amulet)) {
							possibilities.Add(ECharacterAttribute.Amulet);
						}
					}
					ActionButton button = ActionButtonCreator.CreateNewActionButton(EActionButtonType.ShootTarget,
						showPos, possibilities, () => {
						OnShootTargetSelected(target);
						});
					button.ShowIcon(target.Character);
					// target is captured by the closure above, so reassigning it here still makes
					// a NightTime shot hit randomTarget, while the icon shows the real target.
					if (m_player.Controller.AttributeSystem.HasAttribute(ECharacterAttribute.NightTime)) {
						possibilities.Add(ECharacterAttribute.NightTime);
						target = randomTarget;
					}
					if (targetsInWagons.Count == 1) {
						showPos.x = middle.x;
					}
					button.Character = targetsInWagons [i].Character;
					showPos += vector3;
				}
			}
		}

		/// <summary>
		/// Sends the chosen character and keeps only that controller on the action.
		/// </summary>
		void OnShootTargetSelected(BaseController target)
		{
			OnlineMessage.PushECharacter(target.Character);
			OnlineMessage.SendAction();
			ActionButtonCreator.ClearAllButtons();
			m_currentAction.Data.TargetCharacters.Clear();
			m_currentAction.Data.TargetControllers.Clear();
			m_currentAction.Data.TargetControllers.Add(target);
			(m_currentAction as ActionShootHandGun).DiscardNonSelectedCharacters(new List<BaseController> {
				target
			});
		}

		/// <summary>
		/// Volley gun setup: the same bullet, target and NoShoot checks, and the same wagon
		/// grouping and layout as the handgun. The button only picks the first target.
		/// </summary>
		protected override void SetupShootVolleyGunAction(ActionShootVolleyGun action)
		{
			var possibleTargets = action.GetPossibleTargets(false);
			if (MonoSingleton<Game>.Instance.Logic.GetPlayerWithCharacter(action.Data.Owner).Data.BulletsLeft == 0 || possibleTargets.Count == 0 || m_player.Controller.AttributeSystem.HasAttribute(ECharacterAttribute.NoShoot)) {
				OnlineMessage.PushNoParam();
				OnlineMessage.SendAction();
				m_setupCallback();
				return;
			}

			var sortedTargets = new List<List<BaseController>>();
			while (possibleTargets.Count > 0) {
				var target = possibleTargets[0];
				var wagonTargets = new List<BaseController>();
				sortedTargets.Add(wagonTargets);
				var current = sortedTargets[sortedTargets.Count - 1];
				current.Add(target);
				foreach (var t in possibleTargets) {
					if (t != target && t.Position.WagonIndex == target.Position.WagonIndex) {
						current.Add(t);
					}
				}
				foreach (var t in current) {
					possibleTargets.Remove(t);
				}
				sortedTargets[sortedTargets.Count - 1] = current.OrderBy(e => e.transform.position.x).ToList();
			}

			float minRange = 0.75f;
			foreach (var targetsInWagons in sortedTargets) {
				float currentTotalSlot = targetsInWagons.Count * minRange;
				float d = Mathf.Abs(targetsInWagons.First().transform.position.x - targetsInWagons.Last().transform.position.x) * minRange + minRange;
				float xOffset = d > currentTotalSlot ? (d - minRange) / Mathf.Max(1, targetsInWagons.Count - 1) : minRange;

				Vector3 middle = (targetsInWagons.First().transform.position + targetsInWagons.Last().transform.position) / 2;
				Vector3 showPos = middle + Vector3.up * 1.55f + Vector3.left * ((targetsInWagons.Count * xOffset) / 2) + Vector3.right * (xOffset / 2);

				Vector3 vector3 = Vector3.right * xOffset;

				for (int i = 0; i < targetsInWagons.Count; i++) {
					var target = targetsInWagons[i];
					List<ECharacterAttribute> possibilities = new List<ECharacterAttribute>();
					// Unlike the handgun, ChooseAnotherTarget depends on more than one target in
					// the same wagon group.
					if (targetsInWagons.Count > 1 && target.AttributeSystem.HasAttribute(ECharacterAttribute.ChooseAnotherTarget)) {
						possibilities.Add(ECharacterAttribute.ChooseAnotherTarget);
						if (target.AttributeSystem.HasAttribute(ECharacterAttribute.Amulet)) {
							if (m_player.Controller.AttributeSystem.HasAttribute(ECharacterAttribute.PowerfullShot)) {
								possibilities.Add(ECharacterAttribute.PowerfullShot);
							}
							if (m_player.Controller.AttributeSystem.HasAttribute(ECharacterAttribute.ShootUpDown)) {
								possibilities.Add(ECharacterAttribute.ShootUpDown);
							}
							possibilities.Add(ECharacterAttribute.Amulet);
						}
					} else if (m_player.Controller.AttributeSystem.HasAttribute(ECharacterAttribute.PowerfullShot)) {
						possibilities.Add(ECharacterAttribute.PowerfullShot);
						if (m_player.Controller.AttributeSystem.HasAttribute(ECharacterAttribute.Amulet)) {
							possibilities.Add(ECharacterAttribute.Amulet);
						}
					} else if (m_player.Controller.AttributeSystem.HasAttribute(ECharacterAttribute.ShootUpDown)
						&& target.Position.Floor != m_player.Controller.Position.Floor) {
						possibilities.Add(ECharacterAttribute.ShootUpDown);
						if (m_player.Controller.AttributeSystem.HasAttribute(ECharacterAttribute.Amulet)) {
							possibilities.Add(ECharacterAttribute.Amulet);
						}
					}
					if (targetsInWagons.Count == 1) {
						showPos.x = middle.x;
					}
					ActionButton button = ActionButtonCreator.CreateNewActionButton(EActionButtonType.ShootTarget,
						showPos, possibilities, () => {
							OnShootVolleyGunTargetSelected(target.Character);
						});
					button.ShowIcon(target.Character);
					button.Character = targetsInWagons [i].Character;
					showPos += vector3;
				}
			}
		}

		/// <summary>
		/// Adds the tapped character as the first volley target; SelectOtherVolleygunTargets adds
		/// the rest automatically.
		/// </summary>
		void OnShootVolleyGunTargetSelected(ECharacter target)
		{
			ActionButtonCreator.ClearAllButtons();
			var action = m_currentAction as ActionShootVolleyGun;
			action.Data.TargetCharacters.Add(target);
			SelectOtherVolleygunTargets(action, target);
		}

		/// <summary>
		/// Extra targets are drawn at random from characters in the first target's wagon and floor
		/// that are not yet chosen. The total is capped at min(bullets left, 3).
		/// </summary>
		void SelectOtherVolleygunTargets(ActionShootVolleyGun aAction, ECharacter aTarget)
		{
			var targetCharacter = MonoSingleton<Game>.Instance.Logic.Desperados [aTarget];
			var otherTargets = (m_currentAction as ActionShootVolleyGun).GetPossibleTargets (true);
			var usedTargets = aAction.Data.TargetCharacters;
			otherTargets = otherTargets.Where(t => !usedTargets.Contains (t.Character)).ToList ();
			otherTargets = otherTargets.Where (t => t.Position.WagonIndex == targetCharacter.Position.WagonIndex && t.Position.Floor == targetCharacter.Position.Floor).ToList ();

			// Example: 3 bullets, first target X and one other Y: Y is added (2), the pool is
			// empty, so it is refilled with X and Y and one of them is added again (3). Targets
			// can therefore repeat once the pool runs dry.
			while(aAction.Data.TargetCharacters.Count < Mathf.Min(MonoSingleton<Game>.Instance.Logic.GetPlayerWithCharacter(aAction.Data.Owner).Data.BulletsLeft, 3)) {
				if(otherTargets.Count > 0) {
					int targetIndex = UnityRandom.Value.NextInt(otherTargets.Count);
					aAction.Data.TargetCharacters.Add(otherTargets[targetIndex].Character);
					otherTargets.RemoveAt(targetIndex);
				}
				else {
					foreach(var previousTarget in aAction.Data.TargetCharacters) {
						otherTargets.Add (MonoSingleton<Game>.Instance.Logic.Desperados[previousTarget]);
					}
				}
			}
			// Every target, repeats included, is pushed in pick order before the single send.
			foreach (var target in aAction.Data.TargetCharacters) {
				OnlineMessage.PushECharacter(target);
			}
			OnlineMessage.SendAction();
			aAction.DiscardNonSelectedCharacters();
		}

		/// <summary>
		/// Offers the gatling button only when the attacker's wagon has a gatling gun and the
		/// action already holds targets. Otherwise it continues with no message.
		/// </summary>
		protected override void SetupShootGatlingGunAction (ActionShootGatlingGun action)
		{
			CharacterPosition attackerPosition = m_player.Controller.Position;
			Wagon wagon = MonoSingleton<Game>.Instance.Logic.Train.Wagons[attackerPosition.WagonIndex];
			if (wagon.GatlingGun == null || action.Data.TargetCharacters.Count == 0) {
				m_setupCallback();
				return;
			}

			// The button sits 1.4 units above the gun. Confirming sends an empty parameter, since
			// the targets were fixed beforehand.
			ActionButtonCreator.CreateNewActionButton(EActionButtonType.ShootGatlingGun,
				wagon.GatlingGun.transform.position + Vector3.up * 1.4f, new List<ECharacterAttribute>(), OnShootGatlingSelectionMade);
		}

		void OnShootGatlingSelectionMade()
		{
			OnlineMessage.PushNoParam();
			OnlineMessage.SendAction();
			ActionButtonCreator.ClearAllButtons();
			m_setupCallback();
		}


		/// <summary>
		/// One arrow per reachable position. No positions or NoMove sends an empty parameter and
		/// skips.
		/// </summary>
		protected override void SetupMoveAction (ActionMove action)
		{
			var possiblesPos = action.GetPossiblePositions();
			if (possiblesPos.Count == 0 || m_player.Controller.AttributeSystem.HasAttribute(ECharacterAttribute.NoMove)) {
				OnlineMessage.PushNoParam();
				OnlineMessage.SendAction();
				m_setupCallback();
				return;
			}
			var attackerPos = MonoSingleton<Game>.Instance.Logic.Desperados[action.Data.Owner];
			for (int i = 0; i < possiblesPos.Count; i++) {
				var pos = possiblesPos[i];
				if (pos.IsOnTop) {
					var wagon = MonoSingleton<Game>.Instance.Logic.Train.Wagons[pos.WagonIndex];
					// Roof arrows sit 0.5 above the destination's top icon, pulled 0.9 (0.6 on the
					// locomotive) toward the mover. Example: icon at x = 5, mover at x = 2, so the
					// arrow lands at x = 4.1.
					Vector3 posOffset = wagon.TopIconPosition.position + Vector3.up * 0.5f
						+ ((wagon.WagonTemplate.isLocomotive ? 0.6f : 0.9f) * (wagon.TopIconPosition.position.x > attackerPos.transform.position.x ? Vector3.left : Vector3.right));
					var arrow = ActionButtonCreator.CreateNewActionButton(attackerPos.Position.WagonIndex < pos.WagonIndex ? EActionButtonType.MoveTopRight : EActionButtonType.MoveTopLeft, posOffset, new List<ECharacterAttribute>(), () => {
						OnMoveTargetSelected(pos);
					});
					arrow.WagonIndex = pos.WagonIndex;
				} else {
					var arrowModel = attackerPos.Position.WagonIndex < pos.WagonIndex ? EActionButtonType.MoveRight : EActionButtonType.MoveLeft;
					// Inside moves place the arrow in the mover's own wagon, on the side it leaves by.
					ActionButtonCreator.CreateNewActionButton(arrowModel, attackerPos.Position.WagonIndex,
						EWagonHeightLayer.Inside, new List<ECharacterAttribute>(), () => {
						OnMoveTargetSelected(pos);
					});
				}
			}
			// Refreshes every shown button once all arrows exist.
			ActionButtonCreator.RefreshAllShowedButtons();
		}

		/// <summary>
		/// Sends and records the chosen position, then continues.
		/// </summary>
		void OnMoveTargetSelected(CharacterPosition pos)
		{
			OnlineMessage.PushCharacterPosition(pos);
			OnlineMessage.SendAction();
			ActionButtonCreator.ClearAllButtons();
			m_currentAction.Data.TargetPosition = pos;
			m_setupCallback();
		}

		/// <summary>
		/// Climbing is skipped with NoClimb or when the current wagon has no roof.
		/// </summary>
		protected override void SetupClimbAction (ActionClimb action)
		{
			if (m_player.Controller.AttributeSystem.HasAttribute(ECharacterAttribute.NoClimb)
			    || !MonoSingleton<Game>.Instance.Logic.Train.Wagons[m_player.Controller.Position.WagonIndex].HasRoof) {
				OnlineMessage.PushNoParam();
				OnlineMessage.SendAction();
				m_setupCallback();
				return;
			}
			DesperadoController controller = MonoSingleton<Game>.Instance.Logic.Desperados[action.Data.Owner];
			// From Under the only way is up to Inside, shown at the wagon's bottom icon.
			if (controller.Position.Floor == EWagonHeightLayer.Under) {
				ActionButtonCreator.CreateNewActionButton(EActionButtonType.MoveUp, MonoSingleton<Game>.Instance.Logic.Train.Wagons[controller.Position.WagonIndex].BottomIconPosition.position,
					new List<ECharacterAttribute>(), () => {
					OnClimbSelectionMade(EWagonHeightLayer.Inside);
				});
			}
			else {
				// Otherwise a single button toggles between roof and inside. Cover adds a move
				// down to Under from inside only.
				ActionButtonCreator.CreateNewActionButton(controller.Position.IsOnTop ? EActionButtonType.MoveDown : EActionButtonType.MoveUp,
					controller.Position.WagonIndex,
					EWagonHeightLayer.Inside, new List<ECharacterAttribute>(), () =>  {
					OnClimbSelectionMade(controller.Position.IsOnTop ? EWagonHeightLayer.Inside : EWagonHeightLayer.Top);
				});
				if (!controller.Position.IsOnTop && m_player.Controller.AttributeSystem.HasAttribute(ECharacterAttribute.Cover)) {
					ActionButtonCreator.CreateNewActionButton(EActionButtonType.MoveDown, MonoSingleton<Game>.Instance.Logic.Train.Wagons[controller.Position.WagonIndex].BottomIconPosition.position,
						new List<ECharacterAttribute>(), () =>  {
						OnClimbSelectionMade(EWagonHeightLayer.Under);
					});
				}
			}
		}

		/// <summary>
		/// Only the height layer is meaningful to the pick; wagon index 0 and the Back depth layer
		/// are fixed. An empty parameter is sent, because the receiver gets the layer some other
		/// way.
		/// </summary>
		void OnClimbSelectionMade(EWagonHeightLayer aWagonHeight)
		{
			m_currentAction.Data.TargetPosition = new CharacterPosition(0, aWagonHeight, EWagonDepthLayer.Back);
			OnlineMessage.PushNoParam();
			OnlineMessage.SendAction();
			ActionButtonCreator.ClearAllButtons();
			m_setupCallback();
		}

		/// <summary>
		/// No marshal, no reachable positions, or NoMoveSheriff sends an empty parameter and skips.
		/// </summary>
		protected override void SetupSheriffAction (ActionMoveSheriff action)
		{
			MarshalController controller = MonoSingleton<Game>.Instance.Logic.Marshal;
			if (controller == null) {
				OnlineMessage.PushNoParam();
				OnlineMessage.SendAction();
				m_setupCallback();
				return;
			}
			List<CharacterPosition> sheriffPossiblesPos = action.GetPossiblesPositions();
			if (sheriffPossiblesPos.Count == 0 || m_player.Controller.AttributeSystem.HasAttribute(ECharacterAttribute.NoMoveSheriff)) {
				OnlineMessage.PushNoParam();
				OnlineMessage.SendAction();
				m_setupCallback();
				return;
			}
			var currentWagonIndex = controller.Position.WagonIndex;
			for (int i = 0; i < sheriffPossiblesPos.Count; i++) {
				var pos = sheriffPossiblesPos[i];
				var goingRight = currentWagonIndex < pos.WagonIndex;
				// Arrows are drawn in the marshal's wagon and on its floor, pointing toward each
				// destination index.
				ActionButtonCreator.CreateNewActionButton(goingRight ? EActionButtonType.MoveRight : EActionButtonType.MoveLeft, currentWagonIndex, controller.Position.Floor,
					new List<ECharacterAttribute>(), () => {
					OnSheriffNewLocationSelected(pos);
				});
			}
		}

		void OnSheriffNewLocationSelected(CharacterPosition pos)
		{
			OnlineMessage.PushCharacterPosition(pos);
			ActionButtonCreator.ClearAllButtons();
			m_currentAction.Data.TargetPosition = pos;
			OnlineMessage.SendAction();
			m_setupCallback();
		}


		/// <summary>
		/// Offers the loot types on the player's floor. No loot or NoLoot sends an empty parameter
		/// and skips.
		/// </summary>
		protected override void SetupLootAction (ActionLoot action)
		{
			List<ELootType> targetableLoot = action.GetPossibleLoots();
			if (targetableLoot.Count == 0 || m_player.Controller.AttributeSystem.HasAttribute(ECharacterAttribute.NoLoot)) {
				OnlineMessage.PushNoParam();
				OnlineMessage.SendAction();
				m_setupCallback();
				return;
			}

			List<ECharacterAttribute> additionalPossibilities = new List<ECharacterAttribute>();
			ELootType unknownLoot = ELootType.None;
			// NightTime draws one loot type up front, and every button then takes that type.
			if (m_player.Controller.AttributeSystem.HasAttribute(ECharacterAttribute.NightTime)) {
				unknownLoot = RandomUtils.GetRandomUnity<ELootType>(targetableLoot);
				additionalPossibilities.Add(ECharacterAttribute.NightTime);
			}

			Wagon wagon = MonoSingleton<Game>.Instance.Logic.Train.Wagons[m_player.Controller.Position.WagonIndex];
			// A player Under the wagon loots the Inside layer. Loot guarded by another character's
			// amulet is removed.
			List<ELootType> orderedLootType = wagon.GetOrderedLootType (m_player.Controller.Position.Floor == EWagonHeightLayer.Under ? EWagonHeightLayer.Inside : m_player.Controller.Position.Floor);
			orderedLootType = ActionLoot.RemoveLootWithAmulet(orderedLootType, m_player.Data.Character);
			if (orderedLootType.Count > 0) {
				// Buttons start 0.75*count/2 - 0.25 left of the player, 0.75 apart. A single
				// button is centred on the player.
				Vector3 showPos = m_player.Controller.transform.position + Vector3.up * 1.5f + (Vector3.left * ((orderedLootType.Count * 0.75f) / 2) + Vector3.right * 0.25f);
				for (int i = 0; i < orderedLootType.Count; i++) {
					var possibleLoot = orderedLootType[i];
					if (unknownLoot != ELootType.None) {
						possibleLoot = unknownLoot;
					}
					Vector3 vector3 = Vector3.right * 0.75f;
					Vector3 finalPos = showPos + vector3 * i;
					if (orderedLootType.Count == 1) {
						finalPos.x = m_player.Controller.transform.position.x;
					}
					// The icon follows the real type at index i, while the callback takes
					// possibleLoot, which NightTime may have replaced.
					switch (orderedLootType[i]) {
					case ELootType.Gem:
						ActionButtonCreator.CreateNewActionButton(EActionButtonType.LootGem, finalPos, additionalPossibilities, () => {
							OnLootSelected(possibleLoot);
						});
						break;
					case ELootType.Pouch:
						ActionButtonCreator.CreateNewActionButton(EActionButtonType.LootPoucn, finalPos, additionalPossibilities, () => {
							OnLootSelected(possibleLoot);
						});
						break;
					case ELootType.DocStoryBriefcase:
						ActionButtonCreator.CreateNewActionButton(EActionButtonType.LootBriefcase, finalPos, additionalPossibilities, () => {
							OnLootSelected(possibleLoot);
						});
						break;
					case ELootType.Briefcase:
						ActionButtonCreator.CreateNewActionButton(EActionButtonType.LootBriefcase, finalPos, additionalPossibilities, () => {
							OnLootSelected(possibleLoot);
						});
						break;
					case ELootType.VolleyGun:
						ActionButtonCreator.CreateNewActionButton(EActionButtonType.LootVolleygun, finalPos, additionalPossibilities, () => {
							OnLootSelected(possibleLoot);
						});
						break;
					case ELootType.Amulet:
						ActionButtonCreator.CreateNewActionButton(EActionButtonType.LootAmulet, finalPos, additionalPossibilities, () => {
							OnLootSelected(possibleLoot);
						});
						break;
					case ELootType.Dynamite:
						ActionButtonCreator.CreateNewActionButton(EActionButtonType.LootDynamite, finalPos, additionalPossibilities, () => {
							OnLootSelected(possibleLoot);
						});
						break;
					}
				}
			} else {
				// With no ordered loot but possible loot, the player taps a loot object in the
				// world instead.
				MonoSingleton<InputManager>.Instance.AttachListener(EInputSelectionOrder.Loot, ESelectionTriggerType.OnUp, OnLootSelected);
			}
		}

		void OnLootSelected(ELootType aLoot)
		{
			MonoSingleton<InputManager>.Instance.DetachListener(EInputSelectionOrder.Loot, ESelectionTriggerType.OnUp, OnLootSelected);
			OnLoot(aLoot);
		}

		/// <summary>
		/// Accepts a tap only off the GUI, on a ClickDetector whose target is a Loot. That loot
		/// must lie in the attacker's wagon, on the attacker's floor, under its own type; taps that
		/// fail are ignored and the listener stays attached.
		/// </summary>
		void OnLootSelected(allalor.coltexpress.input.TouchInfo info)
		{
			if (info.m_IsOverGUI || info.HighestSelectionOrderObjects.Count == 0) {
				return;
			}
			ClickDetector click = info.HighestSelectionOrderObjects[0].GetComponent<ClickDetector>();
			if (click != null && click.TargetObject != null) {
				Loot loot = click.TargetObject.GetComponent<Loot>();
				if (loot) {
					DesperadoController attacker = MonoSingleton<Game>.Instance.Logic.Desperados[m_currentAction.Data.Owner];
					if (MonoSingleton<Game>.Instance.Logic.Train.Wagons[attacker.Position.WagonIndex].Loots[attacker.Position.Floor][loot.LootData.LootType].Contains(loot)) {
						MonoSingleton<InputManager>.Instance.DetachListener(EInputSelectionOrder.Loot, ESelectionTriggerType.OnUp, OnLootSelected);
						OnLoot(loot.LootData.LootType);
					}
				}
			}
		}

		/// <summary>
		/// Records and pushes the loot type. Dynamite needs a throw position next, so its message
		/// is sent in OnDynamiteTargetSelected; every other type is sent now and the flow
		/// continues.
		/// </summary>
		void OnLoot(ELootType aLootType)
		{
			ActionButtonCreator.ClearAllButtons();
			m_currentAction.Data.TargetLoot = aLootType;
			OnlineMessage.PushELootType(aLootType);

			if (m_currentAction.Data.TargetLoot == ELootType.Dynamite) {
				ShowMoveDynamiteArrow();
				SetCameraDynamiteView();
			} else {
				OnlineMessage.SendAction();
				m_setupCallback();
			}
		}

		/// <summary>
		/// Only for human intelligence. On the roof the view spans up to 3 wagons each way, clamped
		/// to the train; inside it spans the neighbours. Example: roof at wagon 1 with
		/// LastWagonIndex 5 gives [1, 0, 4].
		/// </summary>
		void SetCameraDynamiteView()
		{
			if (m_player.IntelligenceLevel == EPlayerIntelligenceLevel.Human) {
				Train train = MonoSingleton<Game>.Instance.Logic.Train;
				List<int> wagonListToShow = new List <int> ();
				wagonListToShow.Add (m_player.Controller.Position.WagonIndex);

				if (m_player.Controller.Position.IsOnTop) {
					wagonListToShow.Add (Mathf.Max (0, m_player.Controller.Position.WagonIndex - 3));
					wagonListToShow.Add (Mathf.Min (train.LastWagonIndex, m_player.Controller.Position.WagonIndex + 3));
				} else {
					if (m_player.Controller.Position.WagonIndex < train.LastWagonIndex) {
						wagonListToShow.Add (m_player.Controller.Position.WagonIndex + 1);
					}
					if (m_player.Controller.Position.WagonIndex > 0) {
						wagonListToShow.Add (m_player.Controller.Position.WagonIndex - 1);
					}
				}

				// Distinct drops repeats from clamping; a one-element list changes the last
				// argument to 1.
				wagonListToShow = wagonListToShow.Distinct ().ToList ();


				CameraUtils.GameplayCamera.ShowWagonsOnScreen (wagonListToShow, m_player.Controller.Position.IsOnTop, wagonListToShow.Count == 1 ? 1 : 0);
			}
		}

		/// <summary>
		/// Frames every throw destination plus the attacker's wagon, then draws one arrow per
		/// destination in the attacker's wagon and floor.
		/// </summary>
		protected void ShowMoveDynamiteArrow()
		{
			var targetPositions = (m_currentAction as ActionLoot).GetPossibleThrowDynamitePositions();
			var attackerPos = MonoSingleton<Game>.Instance.Logic.Desperados[m_currentAction.Data.Owner];

			var wagonsToShow = targetPositions.Select( (p) => p.WagonIndex).OfType<int>().ToList();
			wagonsToShow.Add(attackerPos.Position.WagonIndex);
			wagonsToShow = wagonsToShow.Distinct().ToList();

			CameraUtils.GameplayCamera.ShowWagonsOnScreen (wagonsToShow, m_player.Controller.Position.IsOnTop, wagonsToShow.Count == 1 ? 1 : 0);

			for (int i = 0; i < targetPositions.Count; i++) {
				var pos = targetPositions[i];
				var arrowModel = attackerPos.Position.WagonIndex < pos.WagonIndex ? EActionButtonType.MoveRight : EActionButtonType.MoveLeft;
				ActionButtonCreator.CreateNewActionButton(arrowModel, attackerPos.Position.WagonIndex,
					attackerPos.Position.Floor, new List<ECharacterAttribute>(), () => {
					OnDynamiteTargetSelected(pos);
				});
			}
		}

		/// <summary>
		/// Completes the dynamite loot: the position goes after the Dynamite loot type already
		/// pushed, then the message is sent.
		/// </summary>
		void OnDynamiteTargetSelected(CharacterPosition pos)
		{
			ActionButtonCreator.ClearAllButtons();
			m_currentAction.Data.TargetPosition = pos;
			OnlineMessage.PushCharacterPosition(pos);
			OnlineMessage.SendAction();
			m_setupCallback();
		}
		#endregion
	}
}
