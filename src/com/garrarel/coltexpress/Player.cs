/*
 * Abstract Unity component for one seat in the card game: it owns the character's PlayerData
 * (deck, hand, discard pile, loot, bullets) and links to a controller whose attribute changes it
 * listens for. SetupCharacter must run first; it builds the data, registers the player with the
 * HUD and subscribes to game start, whose handler then hooks the HUD card-played events. At each
 * round start the hand is refilled, and BeginTurn runs a coroutine that readies the HUD and hands
 * selection to the subclass. Every finished HUD card lowers m_NumCardsToPlay until CheckEndOfTurn
 * raises OnCardSelected with copies of the played cards. Loot and bullet changes refresh the HUD
 * portrait and are broadcast through Messenger.
 */
using System.Collections.Generic;
using System.Linq;
using BelmeZa;
using UnityEngine;
using System.Collections;
using DG.Tweening;
using com.garrarel.coltexpress.templates;
using com.garrarel.coltexpress.templates.Card;
using com.garrarel.coltexpress.templates.Character;
using com.garrarel.coltexpress.templates.Story;

namespace com.garrarel.coltexpress
{
    public abstract class Player : MonoBehaviour
    {
        /// <summary>
        /// Read as bit flags by IsAI, IsHuman and IsOnline, but GetShot compares it to Human by
        /// exact equality.
        /// </summary>
        public abstract EPlayerIntelligenceLevel IntelligenceLevel { get; set; }

        public CharacterSetup Setup { get; set; }

        /// <summary>
        /// Assigned only in SetupCharacter; Data, Hand, Deck, Discard and nearly every method
        /// dereference it, so they fail with a null reference before setup.
        /// </summary>
        private PlayerData m_data;
        /// <summary>
        /// Cards chosen this turn; RaiseOnCardSelected copies the non-null entries and then clears
        /// the list.
        /// </summary>
        protected List<ActionData> m_cardsPlayed;
        /// <summary>
        /// Set by SelectCardsToPlay and lowered by one per finished HUD card; at zero or below,
        /// CheckEndOfTurn ends the selection.
        /// </summary>
        protected int m_NumCardsToPlay;

		/// <summary>
		/// Lowered by one in OnHudCardPlayedEnded for each card that counts toward the turn.
		/// </summary>
		protected int m_cardsAnimating = 0;

        public BaseController Controller { get; private set; }
        public int PlayerLocalId { get; set; }


        /// <summary>
        /// Starts with a no-op handler, so the null check below passes while that handler is still
        /// attached.
        /// </summary>
        public event System.Action<Player, LootData> OnLootGained = (a, b) => { };
        /// <summary>
        /// Order matters: the HUD portrait is refreshed before subscribers run, then the loot
        /// object is broadcast. The cast works because Controller is only assigned through
        /// SetDesperadoController.
        /// </summary>
        public void RaiseOnLootGained(LootData aLootGained)
        {
            if (OnLootGained != null)
            {
                if (MonoSingleton<Game>.Instance != null)
                {
                    if (MonoSingleton<Game>.Instance.Logic.HUDManager.Portraits.Portraits[this] != null)
                    {
                        MonoSingleton<Game>.Instance.Logic.HUDManager.Portraits.Portraits[this].UpdateLootAmounts(this, true);
                    }
                }

                OnLootGained(this, aLootGained);
                Messenger.Broadcast(EventMessages.OnPlayerGainLoot, this, ((DesperadoController)(Controller)).GetLootObject(aLootGained));
            }
        }

        public event System.Action<Player, LootData> OnLootLost = (a, b) => { };
        /// <summary>
        /// Unlike the gain path, the Messenger broadcast here runs even when OnLootLost is null.
        /// </summary>
        public void RaiseOnLootLost(LootData aLootLost)
        {
            if (MonoSingleton<Game>.Instance != null)
            {
                if (MonoSingleton<Game>.Instance.Logic.HUDManager.Portraits.Portraits[this] != null)
                {
                    MonoSingleton<Game>.Instance.Logic.HUDManager.Portraits.Portraits[this].UpdateLootAmounts(this, true);
                }
            }

            if (OnLootLost != null)
            {
                OnLootLost(this, aLootLost);
            }

            Messenger.Broadcast(EventMessages.OnPlayerLoseLoot, this, ((DesperadoController)(Controller)).GetLootObject(aLootLost));
        }

        public event System.Action<Player, int> OnBulletCount = (a, b) => { };
        /// <summary>
        /// Reports Data.BulletsLeft rather than its argument; RemoveBullet passes the same value.
        /// </summary>
        private void RaiseOnBulletCount(int nbBullets)
        {
            if (OnBulletCount != null)
            {
                OnBulletCount(this, m_data.BulletsLeft);
            }
        }

        /// <summary>
        /// Has no default handler, so RaiseOnCardSelected must check it for null.
        /// </summary>
        public event System.Action<List<ActionData>, ECharacter> OnCardSelected;

        /// <summary>
        /// Each test needs the flag's full bit pattern to be set, so a combined level can report
        /// more than one kind at once.
        /// </summary>
        public bool IsAI { get { return (IntelligenceLevel & EPlayerIntelligenceLevel.AI) == EPlayerIntelligenceLevel.AI; } }
        public bool IsHuman { get { return (IntelligenceLevel & EPlayerIntelligenceLevel.Human) == EPlayerIntelligenceLevel.Human; } }
        public bool IsOnline { get { return (IntelligenceLevel & EPlayerIntelligenceLevel.Online) == EPlayerIntelligenceLevel.Online; } }


        public EAIGameStyle GameStyle { get; set; }

        public PlayerData Data { get { return m_data; } }
        public Hand Hand { get { return Data.Hand; } }
        public Deck Deck { get { return Data.Deck; } }
        public Deck Discard { get { return Data.Discard; } }

        protected virtual void Awake()
        {
            m_cardsPlayed = new List<ActionData>();
        }

        /// <summary>
        /// IsInstantiated is checked before Instance, so teardown only unsubscribes from a game
        /// that already exists.
        /// </summary>
        protected virtual void OnDestroy()
        {
            if (MonoSingleton<Game>.IsInstantiated)
            {
                if (MonoSingleton<Game>.Instance.Logic != null) //< it's possible we removed the script not from Play mode
                {
                    MonoSingleton<Game>.Instance.Logic.OnGameStarted -= OnGameStarted;
                }
            }
            
            if (Controller != null)
            {
                Controller.AttributeSystem.OnAttributeChanged -= OnAttributeChanged;
                Controller = null;
            }
        }

        /// <summary>
        /// Unsubscribes from the previous controller so it no longer calls OnAttributeChanged, then
        /// links player and controller in both directions. A null argument throws at the
        /// subscription.
        /// </summary>
        public void SetDesperadoController(DesperadoController aController)
        {
            if (Controller != null)
            {
                Controller.AttributeSystem.OnAttributeChanged -= OnAttributeChanged;
            }

            Controller = aController;
            Controller.AttributeSystem.OnAttributeChanged += OnAttributeChanged;
            aController.SetPlayer(this);
        }

        public int CurVersion { get { return 1; } }

        /// <summary>
        /// Needs the HUD entry added by SetupCharacter; it connects HUD card animations to the turn
        /// counters.
        /// </summary>
        private void SpawnHand()
        {
            MonoSingleton<Game>.Instance.Logic.HUDManager.Players[this].Cards.OnCardPlayedStarted += OnHudCardPlayedStarted;
            MonoSingleton<Game>.Instance.Logic.HUDManager.Players[this].Cards.OnCardPlayedEnded += OnHudCardPlayedEnded;
        }

        /// <summary>
        /// This function returns the animation effect needed when you get shot by another player
        /// We'll use Sequence.Append() or Sequence.Join() to create other animations from this one
        /// </summary>
        public Sequence GetShot(ECharacter aShooter)
        {
            Debug.Log("Player::GetShot " + aShooter);
            Sequence sequence = DOTween.Sequence();
            ECharacter shooter = aShooter;

            Messenger.Broadcast(EventMessages.CharacterShootsOtherCharacter, Controller, aShooter);

            // Marshal and Deputy shots produce a neutral bullet card created for ECharacter.None
            // instead of one tied to a character.
            switch (aShooter)
            {
                case ECharacter.Marshal:
                case ECharacter.Deputy:
                    shooter = ECharacter.None;
                    break;
            }

            ActionData bulletCard = MonoSingleton<CardManager>.Instance.CreateActionCard(shooter, EActionType.Bullet);
            // The bullet card goes into the deck, not the hand, so it clogs later draws.
            Deck.ReturnCard(bulletCard);

            // Only a level exactly equal to Human gets the animation and the discard sound on
            // sequence start; every other level just refreshes card parents and gets an empty
            // sequence.
            if (IntelligenceLevel == EPlayerIntelligenceLevel.Human)
            {
                MonoSingleton<Game>.Instance.Logic.HUDManager.Players[this].Cards.AnimCardToDeck(bulletCard, sequence);
                TweenSettingsExtensions.OnStart(sequence, () =>
                {
                    MonoSingleton<SoundManager>.Instance.PlaySound("SFX_Card_Discard");
                });

                return sequence;
            }

            MonoSingleton<Game>.Instance.Logic.HUDManager.Players[this].RefreshCardsParents();

            return sequence;
        }

        /// <summary>
        /// Order: the data, then the deck from the game settings' default deck template, then HUD
        /// registration, which SpawnHand later relies on, then the game-start subscription.
        /// </summary>
        public virtual void SetupCharacter(ECharacter character, int maxBullet, int maxCardInHand, CharacterPosition position)
        {
            Debug.Log("Player::SetupCharacter " + character);
            m_data = new PlayerData(character, maxBullet, maxCardInHand, position);

            Data.CreateDeck(TemplateManagerExtensions.GetTemplate<TDeck>(MonoSingleton<TemplateManager>.Instance, MonoSingleton<Game>.Instance.Setup.GameSettings.defaultDeck));
            // The list DiscardHand returns is ignored here, so those cards are dropped rather than
            // returned to the deck.
            Hand.DiscardHand();

            MonoSingleton<Game>.Instance.Logic.HUDManager.AddPlayer(this);
            MonoSingleton<Game>.Instance.Logic.OnGameStarted += OnGameStarted;
        }

        public void RemoveBestShotAward()
        {
            Data.HasBestShotAward = false;
        }
        public void GiveBestShotAward()
        {
            Data.HasBestShotAward = true;
        }

        /// <summary>
        /// CountLoot counts items; GetLootValue sums their values for one type.
        /// </summary>
        public int CountLoot(ELootType type)
        {
            return Data.Loots.FindAll(x => x.LootType == type).Count;
        }

        public int GetLootValue(ELootType type)
        {
            return (from LootData m_lootCard in Data.Loots where m_lootCard.LootType == type select m_lootCard.LootValue).Sum();
        }

        /// <summary>
        /// The best shot award is worth a flat 1000; for example, loot of 250 and 500 with the
        /// award gives 1750, or 750 when includeBestShotAward is false.
        /// </summary>
        public int GetTotalLootValue(bool includeBestShotAward = true)
        {
            int loots = Data.Loots.Sum(x => x.LootValue);
            if (includeBestShotAward)
                loots += Data.HasBestShotAward ? 1000 : 0;
            return loots;
        }

        /// <summary>
        /// An Amulet also grants the Amulet attribute, which OnRoundStarted checks to cancel the
        /// face-down first card.
        /// </summary>
        public void AddLoot(LootData aLootToAdd)
        {
            if (aLootToAdd.LootType == ELootType.Amulet)
            {
                Controller.AttributeSystem.AddAttribute(ECharacterAttribute.Amulet);
            }
            
            Data.Loots.Add(aLootToAdd);
            RaiseOnLootGained(aLootToAdd);
        }

        /// <summary>
        /// Find returns null when there is no volley gun, so RemoveVolleyGunLoot then does nothing,
        /// through the early return in RemoveLoot.
        /// </summary>
        public LootData GetVolleyGunLootData()
        {
            return Data.Loots.Find(x => x.LootType == ELootType.VolleyGun);
        }

        public void RemoveVolleyGunLoot()
        {
            RemoveLoot(GetVolleyGunLootData());
        }

        public void RemoveLoot(LootData aLootToRemove)
        {
            if (aLootToRemove == null)
                return;

            if (aLootToRemove.LootType == ELootType.Amulet)
            {
                Controller.AttributeSystem.RemoveAttribute(ECharacterAttribute.Amulet);
            }
            
            // List.Remove takes out the first matching entry; the lost event is raised whatever
            // Remove returns.
            Data.Loots.Remove(aLootToRemove);
            RaiseOnLootLost(aLootToRemove);
            Debug.Log("Loot removed from player " + Data.Character + ": " + aLootToRemove.LootID + ", with loot value: " + aLootToRemove.LootValue);
        }

        /// <summary>
        /// Returns a new list, so callers may change it without touching Data.Loots.
        /// </summary>
        public List<LootData> GetLootData(ELootType aLootType)
        {
            List<LootData> lootFound = new List<LootData>();
            for (int i = 0; i < Data.Loots.Count; ++i)
            {
                var lootData = Data.Loots[i];
                if (lootData.LootType != aLootType)
                    continue;
                lootFound.Add(lootData);
            }
            return lootFound;
        }

        public bool HasLootOfType(ELootType type)
        {
            return Data.Loots.Find(x => x.LootType == type) != null;
        }

        /// <summary>
        /// Subtracts from BulletsLeft, notifies listeners, updates the portrait text, marks that a
        /// shot happened this turn and plays the shoot particle.
        /// </summary>
        public void RemoveBullet(int nbBullets = 1)
        {
            Debug.Log("Player::RemoveBullet " + nbBullets);
            Data.BulletsLeft -= nbBullets;
            RaiseOnBulletCount(Data.BulletsLeft);

            if (MonoSingleton<Game>.Instance != null)
            {
                if (MonoSingleton<Game>.Instance.Logic.HUDManager.Portraits.Portraits[this] != null)
                {
                    MonoSingleton<Game>.Instance.Logic.HUDManager.Portraits.Portraits[this].UpdateBulletText(Data.BulletsLeft);
                }
            }

            MonoSingleton<Game>.Instance.Logic.DidShotHappenInTurn = true;
            MonoSingleton<Game>.Instance.Logic.HUDManager.Portraits.Portraits[this].OnShootParticle.Play();
        }

        /// <summary>
        /// Resets the award, copies the SpiritGuide attribute into the HUD card row's flag, then
        /// hooks the HUD card events.
        /// </summary>
        public virtual void OnGameStarted()
        {
            Debug.Log("Player::OnGameStarted");
            Data.HasBestShotAward = false;
            MonoSingleton<Game>.Instance.Logic.HUDManager.Players[this].Cards.IsSpiritGuideActive = Controller.AttributeSystem.HasAttribute(ECharacterAttribute.SpiritGuide);

            SpawnHand();
        }

        /// <summary>
        /// Blocks further plays while a card animates; OnHudCardPlayedEnded turns play back on if
        /// cards remain.
        /// </summary>
        protected virtual void OnHudCardPlayedStarted(ActionData card)
        {
            Debug.Log("Player::OnHudCardPlayedStarted " + card.ActionType);
            MonoSingleton<Game>.Instance.Logic.HUDManager.Players[this].Cards.IsAllowedToPlay = false;
        }
        
        protected virtual void OnHudCardPlayedEnded(ActionData card)
        {
            Debug.Log("Player::OnHudCardPlayedEnded" + (card != null ? card.ActionType.ToString() : "null"));
            // With SpiritGuide, a null card or a DrawCards action returns before the counters
            // change, so it does not use up one of the turn's plays.
            if (card == null || card.ActionType == EActionType.DrawCards)
            {
                if (Controller.AttributeSystem.HasAttribute(ECharacterAttribute.SpiritGuide))
                     return;
            }

			// Example: with two cards to play, the first card leaves 1, play is re-enabled and
			// CheckEndOfTurn signals the next pick; the second leaves 0, play stays blocked and
			// OnCardSelected is raised.
			m_cardsAnimating--;
			m_NumCardsToPlay--;
            if (m_NumCardsToPlay > 0)
            {
                MonoSingleton<Game>.Instance.Logic.HUDManager.Players[this].Cards.IsAllowedToPlay = true;
            }
			
            CheckEndOfTurn();
        }

        public void OnRoundStarted()
        {
            Debug.Log("Player::OnRoundStarted");
			// A player with no position on the train is skipped unless it is a standby player.
			if (Controller.Position == null && !MonoSingleton<Game>.Instance.Logic.StandbyPlayers.Contains((PlayerEntity)this))
					return;
			
            // The first card is played face down only with FirstCardBackFace and no Amulet.
            m_data.PlayCardFaceDown = !Controller.AttributeSystem.HasAttribute(ECharacterAttribute.Amulet) &&
                                      Controller.AttributeSystem.HasAttribute(ECharacterAttribute.FirstCardBackFace);
            MonoSingleton<SoundManager>.Instance.PlaySound("SFX_Card_Shuffle");
            Deck.Shuffle();

            EGameMode gameMode = MonoSingleton<Game>.Instance.Setup.GameMode;
            switch (gameMode)
            {
                case EGameMode.Story:
                    TRoundSetup roundSetup = MonoSingleton<Game>.Instance.Logic.Rounds[MonoSingleton<Game>.Instance.Logic.CurrentRoundIndex].StoryRoundSetup;
                    bool cardSetup = false;

                    // In story mode a SpiritGuide player who still holds cards draws nothing this
                    // round.
                    if (m_data.Hand.CardCount != 0 && Controller.AttributeSystem.HasAttribute(ECharacterAttribute.SpiritGuide))
                        break;

                    // Uses the round setup entry for this character, if any: SpiritGuide draws one
                    // distinct card, otherwise the listed card amounts are drawn.
                    foreach (CharacterHandSetup setup in roundSetup.characterHand)
                    {
                        if (setup.character == (int)Data.Character)
                        {
                            if (Controller.AttributeSystem.HasAttribute(ECharacterAttribute.SpiritGuide))
                            {
                                Hand.AddCard(Deck.DrawDisctinctCard());
                            }
                            else
                            {
                                DrawCards(setup.cards);
                            }
                            
                            cardSetup = true;
                            break;
                        }
                    }

                    // Without an entry the hand is topped up; for example, a limit of 6 with 2 in
                    // hand draws 4.
                    if (!cardSetup)
                    {
                        int numCards = Data.MaxCardInHand - Hand.CardCount;
                        DrawCards(numCards);
                    }
                    break;
                default:
                    int missingCards = Data.MaxCardInHand - Hand.CardCount;
                    DrawCards(missingCards);
                    break;
            }

            MonoSingleton<Game>.Instance.Logic.HUDManager.Players[this].RefreshCardsParents();
        }

        /// <summary>
        /// Under ExpertRules the hand is first returned with MaxCardInHand kept, then again with
        /// cardToKeep.
        /// </summary>
        public void OnRoundEnded(int cardToKeep)
        {
            Debug.Log("Player::OnRoundEnded " + cardToKeep);
            if (MonoSingleton<Game>.Instance.Setup.OptionIsActive(EGameOption.ExpertRules))
            {
                ReturnHandToDeck(Data.MaxCardInHand);
            }
            
            ReturnHandToDeck(cardToKeep);
        }

        protected virtual void OnAttributeChanged(ECharacterAttribute aAttribute)
        {

        }

        /// <summary>
        /// StartCoroutine needs this component's GameObject to be active.
        /// </summary>
        public virtual void BeginTurn(int numberOfCards, bool faceDown = false)
        {
            Debug.Log("Player::BeginTurn " + numberOfCards + " " +  faceDown);
            StartCoroutine(StartTurnCoroutine(numberOfCards, faceDown));
        }

        public virtual void BeginActionPhase()
        { }

        /// <summary>
        /// Each yield null waits one frame so the HUD swap and the parent refresh take effect
        /// before the next step; the last yield waits for the cards to finish showing their front
        /// face.
        /// </summary>
        IEnumerator StartTurnCoroutine(int numcards, bool facedown)
        {
            Debug.Log("Player::StartTurnCoroutine() - 1");
            MonoSingleton<Game>.Instance.Logic.HUDManager.SwapPlayer(this);

            yield return null;
            Debug.Log("Player::StartTurnCoroutine() - 2");
            MonoSingleton<Game>.Instance.Logic.HUDManager.Players[this].RefreshCardsParents();

            yield return null;
            Debug.Log("Player::StartTurnCoroutine() - 3");
            yield return MonoSingleton<Game>.Instance.Logic.HUDManager.Players[this].Cards.ShowCardsFrontFace();
            Debug.Log("Player::StartTurnCoroutine() - 4");
            SelectCardsToPlay(numcards, facedown);
        }

        void SelectCardsToPlay(int numberOfCards, bool faceDown)
        {
            Debug.Log("<color=red>Player::SelectCardsToPlay CLEARING CARDS:</color> " + numberOfCards + " " + faceDown);
            // Set before the coroutine starts so OnHudCardPlayedEnded counts against the new
            // total.
            m_NumCardsToPlay = numberOfCards;
            StartCoroutine(WaitAndSelectCard(numberOfCards, faceDown));
        }

        /// <summary>
        /// Waits a frame, sets the face-down mode and allows play, then hands control to the
        /// subclass.
        /// </summary>
        IEnumerator WaitAndSelectCard(int numberOfCards, bool faceDown)
        {
            Debug.Log("Player::WaitAndSelectCard" + numberOfCards + " " + faceDown);
            yield return null;
            Debug.Log("Player::WaitAndSelectCard after yield");
            MonoSingleton<Game>.Instance.Logic.HUDManager.Players[this].Cards.IsPlayingFaceDown = faceDown;
            MonoSingleton<Game>.Instance.Logic.HUDManager.Players[this].Cards.IsAllowedToPlay = true;
            WaitForCardSelection(numberOfCards);
        }

        /// <summary>
        /// Sends copies rather than the stored cards, and all of them get the same
        /// WasPlayedFaceDown value from the HUD flag. The list is cleared even when no one is
        /// subscribed.
        /// </summary>
        protected void RaiseOnCardSelected()
        {
            Debug.Log(string.Format("Player::RaiseOnCardSelected::cards.Count == {0}", m_cardsPlayed.Count));
            List<ActionData> data = new List<ActionData>();

            
            for (int i = 0; i < m_cardsPlayed.Count; ++i)
            {
                if (m_cardsPlayed[i] == null)
                {
                    continue;
                }
                
                Debug.Log(string.Format("Player::RaiseOnCardSelected::AddingCard( {0} ) -------> {1}", i, m_cardsPlayed[i].ActionType));
                ActionData newData = new ActionData(m_cardsPlayed[i]);
                newData.WasPlayedFaceDown = MonoSingleton<Game>.Instance.Logic.HUDManager.Players[this].Cards.IsPlayingFaceDown;
                data.Add(newData);
            }

            if (OnCardSelected != null)
            {
                Debug.Log(string.Format("Player::RaiseOnCardSelected::OnCardSelected ----> data.Count = {0} ---- Data.Character = {1}", data.Count, Data.Character));
                OnCardSelected(data, Data.Character);
            }

            m_cardsPlayed.Clear();
        }

        public void DrawCards(int count)
        {
            Hand.AddCard(Deck.DrawCard(count));
        }

        /// <summary>
        /// Changes the caller's list in place: the first entry with cardType 0 moves to the end, so
        /// specific cards are taken before random draws can use them up. For example, a list of two
        /// type-0 cards followed by one other type is reordered with the other type first.
        /// </summary>
        public void DrawCards(List<CardAmount> aCardsToDraw)
        {
            Deck.Shuffle();
			
			//We reorder the cards in order to get the DrawCards cards at the end of the list (to ensure correct card disponibility)
			int indexOfDrawCards = aCardsToDraw.FindIndex(x => x.cardType == 0);
			// Moves the entry only when it was found and is not already last.
			if (indexOfDrawCards >= 0 && indexOfDrawCards < aCardsToDraw.Count - 1)
			{
				CardAmount cardAmountToSwap = aCardsToDraw[indexOfDrawCards];
				aCardsToDraw.RemoveAt(indexOfDrawCards);
				aCardsToDraw.Add(cardAmountToSwap);
			}
			
            foreach (var cardAmount in aCardsToDraw)
            {
                for (int i = 0; i < cardAmount.quantity; ++i)
                {

                    EActionType actionType = (EActionType)cardAmount.cardType;
                    // Type 0 or DrawCards draws any card; any other type draws a card of that
                    // action type.
                    var card = (actionType == EActionType.DrawCards || (int)actionType == 0) ? Deck.DrawCard(null) : Deck.DrawCardByActionType(actionType);
                    Hand.AddCard(card);   
                }
            }
        }

        /// <summary>
        /// Keeping 0 sends the whole hand back to the deck at once; otherwise the subclass picks
        /// the discards and OnDiscardCardSelected receives them.
        /// </summary>
        protected void ReturnHandToDeck(int cardToKeep)
        {
            if (cardToKeep == 0)
            {
                List<ActionData> discarded = Hand.DiscardHand();
                Deck.ReturnCard(discarded);
            }
            else
                WaitForDiscardedCards(cardToKeep, OnDiscardCardSelected);
        }

        void OnDiscardCardSelected(List<ActionData> discardedCards)
        {
            // Under ExpertRules discarded cards go to the discard pile instead of back into the
            // deck.
            if (MonoSingleton<Game>.Instance.Setup.OptionIsActive(EGameOption.ExpertRules))
            {
                Discard.ReturnCard(discardedCards);
            }
            else
            {
                Deck.ReturnCard(discardedCards);
            }
        }

        /// <summary>
        /// When cards remain, signals that this character's turn continues, and in online games
        /// marks the event queue as ready.
        /// </summary>
        protected void CheckEndOfTurn()
        {
            Debug.Log("Player::CheckEndOfTurn");
            if (m_NumCardsToPlay <= 0)
            {
                RaiseOnCardSelected();
            }
            else
            {
                MonoSingleton<Game>.Instance.Logic.RaiseOnPlayerTurn(Controller.Character, true);
                if (MonoSingleton<Game>.Instance.Setup.IsOnline)
                {
                    MonoSingleton<DoWOnlineManager>.Instance.Lobby.Gameplay.SetEventQueueAvailable();
                    Debug.Log("Player::CheckEndOfTurn ProcessEventQueue is now ready");
                }
            }
        }

        /// <summary>
        /// Subclasses decide how cards are chosen; the base class reacts to the HUD card events and
        /// reports m_cardsPlayed.
        /// </summary>
        protected abstract void WaitForCardSelection(int numberOfCards);
        /// <summary>
        /// The implementation must invoke callback with the discarded cards so they are routed
        /// back.
        /// </summary>
        protected abstract void WaitForDiscardedCards(int cardToKeep, System.Action<List<ActionData>> callback);
    }
}
