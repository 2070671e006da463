/*
 * An AI agent that keeps a list of predicted game states and picks its cards by evaluating the
 * most probable one. The constructor subscribes to game logic events. Game start hooks every other
 * player's card-selected event, each round resets the predictions to one copy of the real state,
 * and horse arrivals write the new character's position into every prediction. Each card played,
 * by this agent or another player, expands every prediction through ActionEvaluator, and the list
 * is then pruned to MaxNumberOfPredicate by Probability. Initialize covers joining a game that is
 * already running, and Destroy unsubscribes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Bossa.Online.DataObjects;
using com.garrarel.coltexpress.prediction;
using BelmeZa;


namespace com.garrarel.coltexpress
{
    public class AgentArcher : AgentEntity, IAIParams
    {
        /// <summary>
        /// Stores the tuning values and subscribes to three game logic events, which Destroy
        /// removes again.
        /// </summary>
        public AgentArcher(Player player, int baseWeight, int maxNbrPredicates, int drawThreshold, float randomizerPercent) : base(player)
        {
            BaseActionWeight = baseWeight;
            DrawThreshold = drawThreshold;
            MaxNumberOfPredicate = maxNbrPredicates;
            RandomizerSelectionPercent = randomizerPercent;

            MonoSingleton<Game>.Instance.Logic.OnStartOfRoundEventPhaseCompleted += OnRoundLoaded;
            MonoSingleton<Game>.Instance.Logic.OnGameStarted += OnGameStarted;
            MonoSingleton<Game>.Instance.Logic.HorseManager.OnCharacterArrivedByHorse += OnNewCharacterJoined;
        }

        public int BaseActionWeight { get; set; }

        /// <summary>
        /// Depends only on the player's intelligence level; the setter discards any assigned value.
        /// </summary>
        public bool IsAlwaysUsingBestAction
        {
            get { return m_player.IntelligenceLevel == EPlayerIntelligenceLevel.AI_Hard; }
            set { }
        }

        public int DrawThreshold { get; set; }
        public float RandomizerSelectionPercent { get; set; }
        public int MaxNumberOfPredicate { get; set; }

        /// <summary>
        /// Null until OnGameStarted runs and again after Destroy; RebuildStates and CleanStates
        /// replace the list instead of editing it in place.
        /// </summary>
        private List<AIGameState> m_predictedStates;

        /// <summary>
        /// For a game already in progress, does what the missed events would have done. The order
        /// matters: OnGameStarted creates the list that OnRoundLoaded clears and seeds, and the
        /// seed must exist before the played pile is replayed on top of it.
        /// </summary>
        public void Initialize()
        {
            if (MonoSingleton<Game>.Instance.Logic.IsRunning)
            {
                OnGameStarted();
                OnRoundLoaded(null);
                CreateStatesFromPile();
            }
        }

        public override void Destroy()
        {
            if (MonoSingleton<Game>.IsInstantiated && MonoSingleton<Game>.Instance.Logic != null)
            {
                MonoSingleton<Game>.Instance.Logic.OnGameStarted -= OnGameStarted;

                MonoSingleton<Game>.Instance.Logic.OnStartOfRoundEventPhaseCompleted -= OnRoundLoaded;

                // Skips this agent's own player because OnGameStarted never subscribed to it.
                foreach (PlayerEntity t in MonoSingleton<Game>.Instance.Logic.Players)
                {
                    if (t.Agent == this)
                    {
                        continue;
                    }

                    t.OnCardSelected -= OnCardPlayedByOtherPlayer;
                }

                MonoSingleton<Game>.Instance.Logic.HorseManager.OnCharacterArrivedByHorse -= OnNewCharacterJoined;
            }

            m_predictedStates = null;
        }

        private void OnGameStarted()
        {
            m_predictedStates = new List<AIGameState>();

            foreach (var t in MonoSingleton<Game>.Instance.Logic.Players)
            {
                if (t.Agent == this)
                {
                    continue;
                }

                t.OnCardSelected += OnCardPlayedByOtherPlayer;
            }
        }

        private void OnRoundLoaded(Round r)
        {
            // Seeds the predictions with a single state copied from the real game as seen from
            // this agent's character, so every later rebuild branches from actual positions.
            var initState = new AIGameState();
            initState.CopyActualGameState(m_player.Controller.Character);

            m_predictedStates.Clear();
            m_predictedStates.Add(initState);
        }

        private void OnNewCharacterJoined(BaseController controller)
        {
            // Arrivals before the game starts or after Destroy are ignored.
            if (m_predictedStates == null)
            {
                return;
            }


            for (int i = 0; i < m_predictedStates.Count; i++)
            {
                // Overwrites the character's position in every prediction, whatever each branch
                // had assumed.
                m_predictedStates[i].CharacterPositions[controller.Character] = controller.Position;
            }
        }

        private void CreateStatesFromPile()
        {
            // Replays the cards already played, in pile order, each credited to its owner.
            var pile = MonoSingleton<Game>.Instance.Logic.CardPlayed.GetCards();

            foreach (var actionData in pile)
            {
                RebuildStates(actionData.Owner, actionData.ActionType);
            }
        }

        private void OnCardPlayedByOtherPlayer(List<ActionData> actions, ECharacter executant)
        {
            // One rebuild per action, in order, so each action branches the states produced by the
            // one before.
            for (int i = 0; i < actions.Count; i++)
            {
                RebuildStates(executant, actions[i].ActionType);
            }
        }

        public override void SelectCardToPlay(int numberOfCards)
        {
            Debug.Log("AgentArcher::SelectCardToPlay " + numberOfCards);
            for (int i = 0; i < numberOfCards; i++)
            {
                // Aggregate throws on an empty list, so at least one prediction must exist. On
                // equal CombinedProbability the later state wins, because the comparison keeps b
                // unless a is strictly greater.
                AIGameState bestState = m_predictedStates.Aggregate((a, b) => a.CombinedProbability > b.CombinedProbability ? a : b);

                var cards = m_player.Hand.GetPossiblesAction();
                // Drawing is always offered as a candidate and then filtered like the hand cards.
                cards.Add(EActionType.DrawCards);
                RemoveUnplayableCards(cards);

                EActionType action = CardEvaluator.EvaluateBestCard(m_player.Controller.Character, bestState, cards);
                // The agent's own choice is fed back into the predictions, so the next card in
                // this loop is evaluated against states that include it.
                RebuildStates(m_player.Controller.Character, action);

                if (action == EActionType.DrawCards)
                {
                    // Drawing is not a card in the hand, so a new ActionData is built instead of
                    // removing one from the hand.
                    ActionData drawCardAction = new ActionData();
                    drawCardAction.ActionType = EActionType.DrawCards;
                    drawCardAction.Owner = m_player.Controller.Character;
                    RaiseOnCardSelected(drawCardAction);
                }
                else
                {
                    RaiseOnCardSelected(m_player.Hand.RemoveCard(m_player.Hand.GetCardID(action)));
                }
                
            }        
        }



        /// <summary>
        /// Walks backwards so that RemoveAt does not shift entries that are still to be checked.
        /// Each action type is removed when the matching No* attribute is present. Drawing is also
        /// removed under SpiritGuide or when the deck is empty. Any action type not listed throws,
        /// so a new action type must get a case here.
        /// </summary>
        private void RemoveUnplayableCards(List<EActionType> cards)
        {
            AttributeSystem attributeSystem = m_player.Controller.AttributeSystem;

            for (int i = cards.Count - 1; i >= 0; i--)
            {
                switch (cards[i])
                {
                    case EActionType.Loot:
                        if (attributeSystem.HasAttribute(ECharacterAttribute.NoLoot))
                        {
                            cards.RemoveAt(i);
                        }
                        break;
                    case EActionType.Punch:
                        if (attributeSystem.HasAttribute(ECharacterAttribute.NoPunch))
                        {
                            cards.RemoveAt(i);
                        }
                        break;
                    case EActionType.Shoot:
                        if (attributeSystem.HasAttribute(ECharacterAttribute.NoShoot))
                        {
                            cards.RemoveAt(i);
                        }
                        break;
                    case EActionType.Move:
                        if (attributeSystem.HasAttribute(ECharacterAttribute.NoMove))
                        {
                            cards.RemoveAt(i);
                        }
                        break;
                    case EActionType.Climb:
                        if (attributeSystem.HasAttribute(ECharacterAttribute.NoClimb))
                        {
                            cards.RemoveAt(i);
                        }
                        break;
                    case EActionType.MoveSheriff:
                        if (attributeSystem.HasAttribute(ECharacterAttribute.NoMoveSheriff))
                        {
                            cards.RemoveAt(i);
                        }
                        break;
                    case EActionType.DrawCards:
                        if (attributeSystem.HasAttribute(ECharacterAttribute.NoDraw) || attributeSystem.HasAttribute(ECharacterAttribute.SpiritGuide) || m_player.Deck.IsEmpty)
                        {
                            cards.RemoveAt(i);
                        }
                        break;

                    default:
                        throw new ArgumentOutOfRangeException();
                }
            }
        }

        private void RebuildStates(ECharacter executioner, EActionType action)
        {
            // Leaves the predictions unchanged while this agent's character has no position.
            if (m_player.Controller.Position == null)
            {
                return;
            }
            
            List<AIGameState> predictedStates = new List<AIGameState>(m_predictedStates.Count);

            for (int i = 0; i < m_predictedStates.Count; i++)
            {
                // Each prior state is replaced by all the predicates ActionEvaluator returns for
                // it. For example, 3 states that each yield 4 give 12 before pruning.
                var states = ActionEvaluator.CreatePredicateForMove(executioner, m_predictedStates[i], action);
                predictedStates.AddRange(states);   
            }

            m_predictedStates = predictedStates;
            CleanStates();
        }

        private void CleanStates()
        {
            // Pruning keeps the highest Probability. For example, with MaxNumberOfPredicate 10 and
            // 12 states, the list is sorted descending and the first 10 are kept. SelectCardToPlay
            // ranks by CombinedProbability instead.
            if (m_predictedStates.Count <= MaxNumberOfPredicate)
            {
                return;
            }


            m_predictedStates = m_predictedStates.OrderByDescending(x => x.Probability).ToList();
            m_predictedStates = m_predictedStates.GetRange(0, MaxNumberOfPredicate);
        }

        public override void SetupAction(GameAction action, Action callback)
        {
            // Resolves the action for this agent's character, sends it through the online message,
            // and only then invokes the callback.
            ActionEvaluator.SetupAction(action.Data, m_player.Controller.Character);

            OnlineMessage.SendAction();

            callback.Invoke();
        }

        public override void DiscardCards(int cardsToKeep, Action<List<ActionData>> callback)
        {
            // The callback receives whatever DiscardHand returns.
            callback.Invoke(m_player.Hand.DiscardHand());
        }
    }
}
