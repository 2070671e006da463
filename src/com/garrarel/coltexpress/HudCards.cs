/*
 * Lays out, animates and handles touch input for one player's hand of action cards on the HUD.
 * Cards are kept in m_cards, grouped by action type. ReorganizeCards sorts the groups by
 * GetActionOrder and stacks each group into a column. Update eases the whole hand's scale and
 * offset between a collapsed and an extended layout, following TargetCardChangePercentage. Input
 * listeners registered in Awake turn a press on a card into a drag: releasing it higher than a
 * third of the screen raises OnCardSelected, while a short tap toggles the extended layout.
 * PlayCard, DrawFromDeck and AnimCardToDeck build DOTween sequences that move cards between hand,
 * pile and deck, raising OnCardPlayedStarted and OnCardPlayedEnded around them, using the player
 * and camera that Initialize supplies.
 */
using DG.Tweening;
using allalor.coltexpress.input;
using BelmeZa;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace com.garrarel.coltexpress
{
    public class HudCards : MonoBehaviour
    {
        #region Anim Settings
        /// <summary>
        /// Seconds a drawn card takes to fly from the deck to the centre row in
        /// GetDrawFromDeckSequence.
        /// </summary>
        public float DrawCardTime = 0.5f;
        /// <summary>
        /// Duration of each card's move when ReorganizeCards is asked to animate.
        /// </summary>
        public float OnDrawReorganizeTime = 0.5f;
        /// <summary>
        /// Duration of the scale-up from 0.1 to 1 in GetZoomInSeq.
        /// </summary>
        public float m_ScaleTime;
        /// <summary>
        /// Duration of the position tween in both AnimateCard overloads; m_RotateTime is the
        /// matching rotation duration.
        /// </summary>
        public float m_MoveTime;
        public float m_RotateTime;
        /// <summary>
        /// Delay before a non-human player's card flies to the pile; the deck animation uses it for
        /// every card.
        /// </summary>
        public float m_WaitTimeAI;

        #endregion

        #region Configuration
        /// <summary>
        /// Update scales the hand by NormalScale + AdditiveScale * blend, so with the defaults a
        /// fully extended hand has scale (1.5, 1.5, 1).
        /// </summary>
        public Vector3 NormalScale = Vector3.one;
        public Vector3 AdditiveScale = new Vector3(0.5f, 0.5f, 0);
        /// <summary>
        /// Added to NormalPosition (0, 0, 5) in proportion to the blend, so with the defaults a
        /// fully extended hand sits at local (-4.5, 1, 5).
        /// </summary>
        public Vector3 AdditiveTurnOffset = new Vector3(-4.5f, 1, 0);
        /// <summary>
        /// Y step between stacked cards of the same type; HorizontalSpacing is the X step between
        /// type columns before the screen-ratio factor.
        /// </summary>
        public float VerticalSpacing = 0.25f;
        public float HorizontalSpacing = 0.5f;

        #endregion

        #region Members
        private const float CARD_PERCENT_OUT = 0.7f;
        private bool m_isAllowedToPlay;
        /// <summary>
        /// Combined with the player's own PlayCardFaceDown flag in PlayCard; either one being true
        /// sends the card face down.
        /// </summary>
        private bool m_isPlayingFaceDown;
        private bool m_isSpiritGuideActive;

        private Camera m_Camera;
        /// <summary>
        /// Blend between collapsed (0) and extended (1); Update moves the current value toward the
        /// target a little each frame.
        /// </summary>
        private float m_TargetCardChangePercentage;
        private float CurrentCardChangePercentage;

        /// <summary>
        /// True only while the target is exactly 1. GetCardPositionLocalPos reads it at once, so
        /// the layout switches immediately while the scale is still easing.
        /// </summary>
        public bool m_isExtended;
        /// <summary>
        /// Set when grabbing a card collapses an extended hand, so that a tap release keeps the
        /// hand collapsed instead of toggling it back open.
        /// </summary>
        private bool m_WasBigCards = false;

        /// <summary>
        /// Drag state: m_draggedObject is the card picked on press, and m_touchId is the touch that
        /// picked it (reset to -1 after release).
        /// </summary>
        private bool m_isDragging;
        private ActionCard m_draggedObject;
        private int m_touchId;

        /// <summary>
        /// Cards in hand keyed by action type; each list's order is the stacking order.
        /// RemoveFromDictionary drops empty lists, so a present key means at least one card.
        /// </summary>
        private Dictionary<EActionType, List<ActionCard>> m_cards = new Dictionary<EActionType, List<ActionCard>>();
        /// <summary>
        /// Union of the hand's card colliders, refreshed after each reorganize.
        /// </summary>
        private Bounds m_boundingBox;
        public event Action<ActionData> OnCardPlayedStarted;
        public event Action<ActionData> OnCardPlayedEnded;
        public event Action<ActionCard> OnCardSelected;
        public event Action OnDeckClicked;
        /// <summary>
        /// When not None, only cards of this type can be picked, and GetCardPositionLocalPos lifts
        /// them and pulls them forward.
        /// </summary>
        private EActionType tutorialCardBlock = EActionType.None;
        /// <summary>
        /// Setting the target also updates m_isExtended, which only an exact 1 turns on.
        /// </summary>
        public float TargetCardChangePercentage
        {
            get { return m_TargetCardChangePercentage; }
            set
            {
                m_TargetCardChangePercentage = value;
                m_isExtended = (m_TargetCardChangePercentage == 1.0f);
            }
        }

        /// <summary>
        /// Setting false also disables the HUD's draw-cards button; setting true does not enable it
        /// again.
        /// </summary>
        public bool IsAllowedToPlay
        {
            get 
            { 
                return m_isAllowedToPlay; 
            }
            set
            {
                
                if (!value)
                {
                    Game.Instance.Logic.HUDManager.DisableDrawCardsButton();
                }
                m_isAllowedToPlay = value; 
            }
        }

        /// <summary>
        /// Setting the flag reapplies the particle effect to every card currently in m_cards.
        /// </summary>
        public bool IsSpiritGuideActive
        {
            get { return m_isSpiritGuideActive; }
            set
            {
                m_isSpiritGuideActive = value;
                ProcessSpiritGuide();
            }
        }

        public bool IsPlayingFaceDown
        {
            get { return m_isPlayingFaceDown; }
            set { m_isPlayingFaceDown = value; }
        }

        #endregion

        #region Gameplay
        /// <summary>
        /// Returns the sequence of moves when animate is true; otherwise it moves cards at once and
        /// returns an empty sequence. The early exit checks the transform's children rather than
        /// m_cards.
        /// </summary>
        public Sequence ReorganizeCards(bool animate = false, bool widenSpacing = false)
        {
            Sequence aSeq = DOTween.Sequence();

            if (transform.childCount == 0)
                return aSeq;

            var cardKeyValuePairs = m_cards.ToList();
            // positionIndex is a type's rank among the types present, not its order value, so
            // columns pack without gaps: a hand with only Move and Punch puts them in columns 0
            // and 1.
            cardKeyValuePairs.Sort((x, y) => GetActionOrder(x.Key).CompareTo(GetActionOrder(y.Key)));

            for (int positionIndex = 0; positionIndex < cardKeyValuePairs.Count; positionIndex++)
            {
                List<ActionCard> actionCards = cardKeyValuePairs[positionIndex].Value;
                // layerIndex follows list order, so the first card of a type is at the bottom of
                // its stack.
                for (int layerIndex = 0; layerIndex < cardKeyValuePairs[positionIndex].Value.Count; layerIndex++)
                {
                    ActionCard card = actionCards[layerIndex];
                    Vector3 targetPos = GetCardPositionLocalPos(positionIndex, layerIndex, card.ActionData.ActionType, widenSpacing);
                    if (animate)
                        aSeq.Join(card.Visual.transform.DOLocalMove(targetPos, OnDrawReorganizeTime));
                    else
                        card.Visual.transform.localPosition = targetPos;
                }
            }

            // Collapsed bullets all sit at y = 0 and overlap, so every count label is cleared
            // first, and then the first bullet shows the total when there is more than one.
            if (m_cards.ContainsKey(EActionType.Bullet))
            {
                foreach (ActionCard card in m_cards[EActionType.Bullet])
                {
                    ActionCardComponent component = card.Visual.GetComponent<ActionCardComponent>();
                    component.HideCountNumber();
                }
                if (!m_isExtended && m_cards[EActionType.Bullet].Count > 1)
                {
                    m_cards[EActionType.Bullet][0].Visual.GetComponent<ActionCardComponent>().ShowCountNumber(m_cards[EActionType.Bullet].Count);
                }
            }

            // When animating, the bounds are measured only after the moves finish, so the
            // colliders are at their final places.
            if (animate)
                aSeq.AppendCallback(() => ComputeBoundingBox());
            else
                ComputeBoundingBox();

            return aSeq;
        }

        /// <summary>
        /// Sort key for the type columns. DrawCards, HorseComeBack and None get negative keys and
        /// sort before Bullet. Shoot and ShootVolleyGun share key 4, so their relative order is not
        /// fixed by this key. Any other type throws.
        /// </summary>
        private int GetActionOrder(EActionType aActionType)
        {
            switch (aActionType)
            {
                case EActionType.None: return -1;

                case EActionType.Bullet: return 0;
                case EActionType.Move: return 1;
                case EActionType.Climb: return 2;
                case EActionType.Loot: return 3;

                case EActionType.Shoot:
                case EActionType.ShootVolleyGun:
                    return 4;

                case EActionType.Punch: return 5;
                case EActionType.MoveSheriff: return 6;
                case EActionType.RideHorse: return 7;

                case EActionType.DrawCards:
                    return -2;

                case EActionType.HorseComeBack: return -3;

                default: throw new ArgumentOutOfRangeException("action", aActionType, null);
            }
        }

        private Vector3 NormalPosition = new Vector3(0, 0, 5);
        /// <summary>
        /// Local position of one card. Collapsed on a 16:9 screen (ratio about 1.778) with
        /// HorizontalSpacing 0.5 and column 2: x = 0.5*1.778*2 + 0.5*(3 - 1.778) ≈ 2.389. Extended,
        /// the ratio is 1, so x = 1.0, or 1.25 with widenSpacing. z grows by 0.1 per column and per
        /// layer.
        /// </summary>
        private Vector3 GetCardPositionLocalPos(int positionIndex, int layerIndex, EActionType aActionType, bool widenSpacing = false)
        {
            Vector3 TargetPos;
            TargetPos = new Vector3();
            float screenRatio = (Screen.width / (float)Screen.height);
            if (m_isExtended) screenRatio = 1f;


            TargetPos.x = (widenSpacing ? 1.25f : 1f) * HorizontalSpacing * screenRatio * positionIndex
                          + (!m_isExtended ? HorizontalSpacing * (3.0f - screenRatio) : 0.0f);
            TargetPos.y = layerIndex * VerticalSpacing;
            TargetPos.z = positionIndex * 0.1f + layerIndex * 0.1f;

            if (aActionType == EActionType.Bullet)
            {
                // Extended bullets share a fixed 2.5 height, capped at VerticalSpacing per card:
                // 20 bullets get 0.125 each, while 5 would get 0.5 and are capped to 0.25. The
                // count is never zero because the key exists only with cards.
                if (m_isExtended)
                {
                    int count = m_cards[EActionType.Bullet].Count;
                    float occupiedRange = 2.5f;
                    float spread = occupiedRange / count;
                    spread = spread > VerticalSpacing ? VerticalSpacing : spread;
                    TargetPos.y = layerIndex * spread;
                }
                else
                {
                    TargetPos.y = 0;
                }
            }

            // OnInputDown picks the lowest z first, so the -2 shift puts the tutorial card ahead
            // of the others for selection as well as display.
            if (aActionType == tutorialCardBlock)
            {
                TargetPos.y += 0.2f;
                TargetPos.z += -2.0f;
            }

            return TargetPos;
        }



        /// <summary>
        /// Only a non-None block triggers an animated reorganize; clearing the block leaves lifted
        /// cards where they are until the next reorganize.
        /// </summary>
        public void SetTutorialCardSelectionBlock(EActionType aActionType)
        {
            tutorialCardBlock = aActionType;

            if (aActionType != EActionType.None)
            {
                ReorganizeCards(true);
            }
        }

        /// <summary>
        /// Plays the flip of every hand card and returns a yield instruction, so a coroutine can
        /// wait for all the flips.
        /// </summary>
        public YieldInstruction ShowCardsFrontFace()
        {
            Sequence aTotalSequence = GetShowCardsFrontFaceSequence();
            aTotalSequence.Play();

            return aTotalSequence.WaitForCompletion();
        }

        /// <summary>
        /// Children with no registered card are skipped, as are cards whose ShowFrontFace returns
        /// no sequence. The rest are joined so they flip together.
        /// </summary>
        private Sequence GetShowCardsFrontFaceSequence()
        {
            Sequence aTotalSequence = DOTween.Sequence();

            for (int i = 0; i < transform.childCount; i++)
            {
                Transform child = transform.GetChild(i);
                ActionCard card = CardManager.Instance.GetCard(child.gameObject);
                if (card == null)
                {
                    continue;
                }

                Sequence aSequence = card.ShowFrontFace(true);
                if (aSequence != null)
                {
                    aTotalSequence.Join(aSequence);
                }
            }

            return aTotalSequence;
        }

        /// <summary>
        /// When no card matches the data, both events are still raised back to back, so listeners
        /// see a complete play.
        /// </summary>
        public void PlayCard(ActionData cardData, bool zoomInAndAnimate = true)
        {
            Debug.Log("HudCards::PlayCard");
            ActionCard aCard = CardManager.Instance.GetCard(cardData);

            if (aCard == null)
            {
                
                Debug.Log("HudCards::PlayCard card is null");
                RaiseCardPlayedStartedEvent(null, cardData);
                RaiseCardPlayedEndedEvent(null, cardData);
                return;
            }
            
            if (Game.Instance.Logic.GetPlayerWithCharacter(cardData.Owner).IntelligenceLevel == EPlayerIntelligenceLevel.Human)
            {
                Game.Instance.Logic.HUDManager.DisableDrawCardsButton();
            }

            // Removing first takes the card out of the hand and closes the gap before the flight
            // starts.
            Remove(aCard);

            // The player's face-down flag is consumed here, so it covers a single card.
            if (IsPlayingFaceDown || m_Player.Data.PlayCardFaceDown)
            {
                m_Player.Data.PlayCardFaceDown = false;
                aCard.ShowBackFace(false);
            }
            else
            {
                aCard.ShowFrontFace(false);
            }

            Sequence aTotalSequence = DOTween.Sequence();
            // Only plays by the locally selected human character reset the pile's card positions.
            if (Game.Instance.Logic.GetPlayerWithCharacter(cardData.Owner).IntelligenceLevel == EPlayerIntelligenceLevel.Human &&
                cardData.Owner == Game.Instance.Setup.SelectedCharacter)
            {
                Game.Instance.Logic.HUDManager.Pile.MoveAllCardsToBasePosition();
            }

            // Both paths append their steps into aTotalSequence; the zoom variant first snaps the
            // card to screen centre and scales it up.
            if (zoomInAndAnimate)
            {
                ZoomInAndAnimateToPile(aCard, aTotalSequence);
            }
            else
            {
                AnimateToPile(aCard, aTotalSequence);
            }



            // The extra card is drawn after the pile animation and the field is cleared so it is
            // drawn once. The ended event waits until that card has reached the hand.
            if (cardData.SpiritCardToDraw != null)
            {
                aTotalSequence.Append(GetDrawFromDeckSequence(new List<ActionData>() { cardData.SpiritCardToDraw }));
                cardData.SpiritCardToDraw = null;

                aTotalSequence.OnComplete(() =>
                {
                    AnimateDrawnCardToHand().OnComplete(() =>
                    {
                        RaiseCardPlayedEndedEvent(aCard.Visual.transform, aCard.ActionData);
                    });
                });

            }
            else
            {
                aTotalSequence.OnComplete(() => RaiseCardPlayedEndedEvent(aCard.Visual.transform, aCard.ActionData));
            }
        }

        /// <summary>
        /// A card still listed in the hand is removed first. It is then unparented, turned face up
        /// and flown to the draw-cards button. A missing card logs a warning and yields an empty
        /// sequence, so callers can still chain.
        /// </summary>
        public Sequence AnimCardToDeck(ActionData cardData, Sequence aSequence)
        {
            ActionCard aCard = CardManager.Instance.GetCard(cardData);

            if (aCard == null)
            {
                Debug.LogWarning("AnimCardToDeck - Cannot retrieve card " + cardData.ActionType + " for character " + cardData.Owner);
                return DOTween.Sequence();
            }

            if (m_cards.ContainsKey(aCard.ActionData.ActionType))
            {
                if (m_cards[aCard.ActionData.ActionType].Contains(aCard))
                    Remove(aCard);
            }

            aCard.Visual.transform.SetParent(null);
            aCard.ShowFrontFace(false);
            return ZoomInAndAnimateToDeck(aCard);
        }

        /// <summary>
        /// Finds the world point at viewport centre at the card's depth from the camera. For
        /// example, a card at z 5 with the camera at z -10 gives a distance of 15. With no card the
        /// distance is 0.
        /// </summary>
        private Vector3 GetCenterPosition(ActionCard card = null)
        {
            float cardDistToCam = 0;
            if (card != null)
            {
                cardDistToCam = card.Visual.transform.position.z - m_Camera.transform.position.z;
            }
            Vector3 centerPos = m_Camera.ViewportToWorldPoint(new Vector3(0.5f, 0.5f, cardDistToCam));

            return centerPos;
        }

        /// <summary>
        /// No real card is played, so a synthetic DrawCards action owned by this player carries the
        /// start and end events. Play is disabled for the draw, and the face-down flag is cleared.
        /// </summary>
        public void DrawFromDeck(List<ActionData> cards)
        {
            ActionData tempData = new ActionData();
            tempData.ActionType = EActionType.DrawCards;
            tempData.Owner = m_Player.Controller.Character;
            RaiseCardPlayedStartedEvent(null, tempData);
            IsAllowedToPlay = false;
            
            
            m_Player.Data.PlayCardFaceDown = false;

            Sequence aTotalSequence = GetDrawFromDeckSequence(cards);

            aTotalSequence.OnComplete(() =>
            {
                AnimateDrawnCardToHand().OnComplete(() =>
                {
                    ActionData tempData2 = new ActionData();
                    tempData2.ActionType = EActionType.DrawCards;
                    tempData2.Owner = m_Player.Controller.Character;
                    RaiseCardPlayedEndedEvent(null, tempData2);

                    
                });
            });
        }

        /// <summary>
        /// Each card's deck sequence starts 0.5 s after the previous one, whatever DrawCardTime is.
        /// The offset uses integer math: with 3 cards, -(2*3)/2 = -3, so the cards land at x -3, -1
        /// and +1 around centre.
        /// </summary>
        Sequence GetDrawFromDeckSequence(List<ActionData> cards)
        {
            Sequence aTotalSequence = DOTween.Sequence();
            float time = 0f;
            for (int cardIndex = 0; cardIndex < cards.Count; cardIndex++)
            {

                Sequence innerSequence;
                
                    innerSequence = Game.Instance.Logic.HUDManager.Players[m_Player].Deck.DrawFromDeck(cards[cardIndex]);
                

                ActionCard aCard = CardManager.Instance.GetCard(cards[cardIndex]);

                //2 is average card size
                int standardCardWidth = 2;

                Vector3 dest = GetCenterPosition(aCard);
                dest.x += -(standardCardWidth * cards.Count) / 2 + standardCardWidth * cardIndex;

                // Join returns the inner sequence, so the delayed flip sound is tied to the start
                // of each card's own draw.
                innerSequence.Join(
                    aCard.Visual.transform.DOMove(dest, DrawCardTime))
                        .OnStart(() => { BelmeZa.MonoSingleton<SoundManager>.Instance.PlaySoundWithDelay(0.45f,"SFX_Card_PileFlip"); });
                        

                aTotalSequence.Insert(time, innerSequence);
                time += 0.5f;
            }

            return aTotalSequence;
        }

        /// <summary>
        /// The HUD's player view re-parents the drawn cards into the hand, and then they animate
        /// into their slots. The trailing non-animated reorganize snaps every card to its exact
        /// slot and re-measures the bounds once the tweens end.
        /// </summary>
        Sequence AnimateDrawnCardToHand()
        {
            Game.Instance.Logic.HUDManager.Players[m_Player].RefreshCardsParents();
            Sequence aSequence = ReorganizeCards(true);
            aSequence.AppendCallback(() => ReorganizeCards()); // resync for sure
            return aSequence;
        }

        /// <summary>
        /// No card is animated here; the HUD plays its draw display. Play is enabled again and the
        /// ended event is raised with the same data object once that display finishes.
        /// </summary>
        public void OpponentDraw3Cards(int numbCardsDrawn)
        {
            ActionData tempData = new ActionData();
            tempData.ActionType = EActionType.DrawCards;
            tempData.Owner = m_Player.Controller.Character;
            RaiseCardPlayedStartedEvent(null, tempData);
            m_Player.Data.PlayCardFaceDown = false;
            
            IsAllowedToPlay = false;
            Game.Instance.Logic.HUDManager.ShowDraw3Cards(numbCardsDrawn, () => //Action That will be executed at the end of the hud anim
            {
                IsAllowedToPlay = true;
                
                RaiseCardPlayedEndedEvent(null, tempData);
            });
        }


        Sequence ZoomInAndAnimateToPile(ActionCard aCard, Sequence aSequence)
        {
            return GetZoomInSeq(aCard).Append(AnimateToPile(aCard, aSequence));
        }

        /// <summary>
        /// The started event fires while the sequence is being built, not when it plays. The card
        /// goes to the pile's next slot one unit in front of the pile's next z; humans get no
        /// delay.
        /// </summary>
        Sequence AnimateToPile(ActionCard aCard, Sequence aSequence)
        {
            RaiseCardPlayedStartedEvent(aCard.Visual.transform, aCard.ActionData);
            Vector3 targetPos = Vector3.zero;
            targetPos.z += Game.Instance.Logic.HUDManager.Pile.GetNextCardZPos() - 1;
            float waitTime = m_Player.IntelligenceLevel == EPlayerIntelligenceLevel.Human ? 0f : m_WaitTimeAI;

            Transform parent = Game.Instance.Logic.HUDManager.Pile.GetNextCardTransform(aCard);
            return AnimateCard(aCard, parent, targetPos, waitTime, aSequence)
                .OnPlay(() =>BelmeZa.MonoSingleton<SoundManager>.Instance.PlaySound("SFX_Card_Draw")); 
        }

        /// <summary>
        /// The card is pushed to z 15 before the zoom. After it reaches the button, the hand's
        /// parents are refreshed, skipping cards still being drawn.
        /// </summary>
        Sequence ZoomInAndAnimateToDeck(ActionCard aCard)
        {
            Vector3 startPos = aCard.Visual.transform.position;
            startPos.z = 15;
            aCard.Visual.transform.position = startPos;

            Vector3 targetPos = Game.Instance.Logic.HUDManager.m_DrawCardsButton.transform.position;

            return GetZoomInSeq(aCard).Append(AnimateCard(aCard, targetPos, m_WaitTimeAI).AppendCallback(() => Game.Instance.Logic.HUDManager.Players[m_Player].RefreshCardsParents(skipBeingDrawn: true)));
        }

        /// <summary>
        /// Killing running tweens keeps earlier moves from fighting this one. The zero-length move
        /// sets the centre position again when the sequence actually plays, which may be after a
        /// delay.
        /// </summary>
        Sequence GetZoomInSeq(ActionCard aCard)
        {
            aCard.Visual.transform.localScale = new Vector3(0.1f, 0.1f, 1);

            aCard.Visual.transform.DOKill();

            Vector3 destination = GetCenterPosition(aCard);
            aCard.Visual.transform.position = destination;

            return DOTween.Sequence()
                .Append(aCard.Visual.transform.DOMove(destination, 0))
                .Append(aCard.Visual.transform.DOScale(new Vector3(1, 1, 1), m_ScaleTime));
        }


        /// <summary>
        /// When the pile's top card belongs to the same owner, the target shifts 0.5 in x so
        /// consecutive cards from one player fan out.
        /// </summary>
        Sequence AnimateCard(ActionCard aCard, Transform aParent, Vector3 targetPos, float waitTime, Sequence aSequence)
        {
            if (aParent.childCount > 0)
            {
                if (aParent.GetChild(aParent.childCount - 1).GetComponent<ActionCardComponent>().ActionCard.ActionData.Owner == aCard.ActionData.Owner)
                {
                    targetPos.x += 0.5f;
                }
            }

            Vector3 savedCardWorldPos = aCard.Visual.transform.position;
            // The removal runs at playback time. The world position read just before Remove is
            // written back, so reparenting under the pile starts the flight from where the card
            // was shown.
            aSequence.AppendCallback(() =>
            {
                Vector3 tempsavedPos = aCard.Visual.transform.position;
                Remove(aCard);
                aCard.Visual.transform.position = tempsavedPos;

                aCard.Visual.transform.SetParent(aParent, true);
            });
            // A near-instant move back to the world position captured at build time, before the
            // local move into the pile slot.
            aSequence.Append(aCard.Visual.transform.DOMove(savedCardWorldPos, 0.0001f));
            aSequence.Append(aCard.Visual.transform.DOLocalMove(targetPos, m_MoveTime).OnPlay(() =>  BelmeZa.MonoSingleton<SoundManager>.Instance.PlaySound("SFX_Card_ToPile")));
            // Tilt z = sign * Random.Range(0, 20) - 5, where the sign is +1 when the y angle is
            // within ±1. Face-up cards get -5..14 and flipped cards -24..-5; a draw of 12 gives 7
            // or -17.
            aSequence.Join(aCard.Visual.transform.DORotate(new Vector3(aCard.Visual.transform.eulerAngles.x, aCard.Visual.transform.eulerAngles.y,
                                                                          (aCard.Visual.transform.eulerAngles.y < 1 && aCard.Visual.transform.eulerAngles.y > -1 ? 1 : -1) * UnityEngine.Random.Range(0, 20) - 5), m_RotateTime));

            if (waitTime > 0)
                aSequence.PrependInterval(waitTime);

            // Wrapping gives the caller a fresh outer sequence holding aSequence.
            Sequence aTotalSequence = DOTween.Sequence();
            aTotalSequence.Append(aSequence);
            return aTotalSequence;
        }

        /// <summary>
        /// World-space variant with no reparenting; the interval is prepended even when it is zero.
        /// </summary>
        Sequence AnimateCard(ActionCard aCard, Vector3 targetPos, float waitTime)
        {

            Sequence aSequence = DOTween.Sequence();
            aSequence.Append(aCard.Visual.transform.DOMove(targetPos, m_MoveTime).OnPlay(() => BelmeZa.MonoSingleton<SoundManager>.Instance.PlaySound("SFX_Card_ToPile")));
            aSequence.Join(aCard.Visual.transform.DORotate(new Vector3(aCard.Visual.transform.eulerAngles.x, aCard.Visual.transform.eulerAngles.y,
                                                                          (aCard.Visual.transform.eulerAngles.y < 1 && aCard.Visual.transform.eulerAngles.y > -1 ? 1 : -1) * UnityEngine.Random.Range(0, 20) - 5), m_RotateTime));
            aSequence.PrependInterval(waitTime);

            return aSequence;
        }

        #endregion

        #region Unity Methods

        /// <summary>
        /// Setting IsAllowedToPlay here already reaches Game.Instance, so the game object must
        /// exist when this component wakes.
        /// </summary>
        private void Awake()
        {
            IsAllowedToPlay = false;
            InputManager.Instance.AttachListener(allalor.coltexpress.input.EInputSelectionOrder.Card, ESelectionTriggerType.OnDown, OnInputDown);
            InputManager.Instance.AttachListener(allalor.coltexpress.input.EInputSelectionOrder.Card, ESelectionTriggerType.OnMove, OnInputMove);
            InputManager.Instance.AttachListener(allalor.coltexpress.input.EInputSelectionOrder.Card, ESelectionTriggerType.OnUp, OnInputUp);
        }

        private void OnDestroy()
        {
            InputManager.Instance.DetachListener(allalor.coltexpress.input.EInputSelectionOrder.Card, ESelectionTriggerType.OnDown, OnInputDown);
            InputManager.Instance.DetachListener(allalor.coltexpress.input.EInputSelectionOrder.Card, ESelectionTriggerType.OnMove, OnInputMove);
            InputManager.Instance.DetachListener(allalor.coltexpress.input.EInputSelectionOrder.Card, ESelectionTriggerType.OnUp, OnInputUp);
        }

        /// <summary>
        /// The target is forced to 0 unless it is this human player's turn and play is allowed.
        /// Lerp with deltaTime*10 closes about 17% of the remaining gap per frame at 60 fps.
        /// </summary>
        private void Update()
        {
            if (!Game.Instance.Logic.CurrentPlayer ||
                Game.Instance.Logic.CurrentPlayer != m_Player ||
                Game.Instance.Logic.CurrentPlayer.IntelligenceLevel != EPlayerIntelligenceLevel.Human || !m_isAllowedToPlay)
            {
                TargetCardChangePercentage = 0;
            }

            CurrentCardChangePercentage = Mathf.Lerp(CurrentCardChangePercentage, TargetCardChangePercentage, Time.deltaTime*10);
            gameObject.transform.localScale = NormalScale + AdditiveScale * CurrentCardChangePercentage;
            gameObject.transform.localPosition = NormalPosition + AdditiveTurnOffset * CurrentCardChangePercentage;
        }
        #endregion Unity Methods

        #region Inputs

        /// <summary>
        /// Ignores multi-touch, turns other than this human player's, a drag already running, and a
        /// disallowed play.
        /// </summary>
        private void OnInputDown(TouchInfo info)
        {
            if (Input.touchCount > 1)
                return;

            if (!Game.Instance.Logic.CurrentPlayer ||
                Game.Instance.Logic.CurrentPlayer != m_Player ||
                Game.Instance.Logic.CurrentPlayer.IntelligenceLevel != EPlayerIntelligenceLevel.Human)
            {
                return;
            }

            if (m_isDragging || !m_isAllowedToPlay)
                return;

            m_draggedObject = null;

            if (info.HighestSelectionOrderObjects.Count == 0)
                return;


            m_touchId = info.m_TouchID;

            // Ascending z, so the object with the lowest z counts as nearest; tutorial-lifted
            // cards win this.
            GameObject nearestCardObject = info.HighestSelectionOrderObjects.OrderBy(x => x.transform.position.z).ElementAt(0);
            ActionCard aCard = CardManager.Instance.GetCard(nearestCardObject);

            if (aCard != null && tutorialCardBlock != EActionType.None && tutorialCardBlock != aCard.ActionData.ActionType)
            {
                return;
            }

            if (aCard != null)
            {
                OnCardClicked(aCard);
            }
        }

        /// <summary>
        /// If play becomes disallowed mid-gesture, the drag is cancelled and the hand is laid out
        /// again. The dragged card keeps its own z while following the touch.
        /// </summary>
        private void OnInputMove(TouchInfo info)
        {
            if (Game.Instance.Logic.CurrentPlayer != m_Player)
            {
                return;
            }

            if (!IsAllowedToPlay)
            {
                m_isDragging = false;
                ReturnCardToHand(true);
                return;
            }

            if (m_isDragging && info.m_TouchID == m_touchId)
            {
                Vector3 worldPos = m_Camera.ScreenToWorldPoint(info.m_ScreenPosCur);
                
                Vector3  dragObjectPos = new Vector3(worldPos.x, worldPos.y, m_draggedObject.Visual.transform.position.z);
                m_draggedObject.Visual.transform.position = dragObjectPos;
            }

        }


        /// <summary>
        /// Only the touch that started the press is handled here.
        /// </summary>
        private void OnInputUp(TouchInfo info)
        {
            if (Game.Instance.Logic.CurrentPlayer != m_Player)
            {
                return;
            }

            if (m_touchId != info.m_TouchID)
                return;

            if (!IsAllowedToPlay)
            {
                ReturnCardToHand(true);
                m_isDragging = false;
                return;
            }

            // Without a drag, a press on a card that OnCardClicked recorded but did not grab (the
            // current player's deck reports it as in deck) counts as a deck click when released
            // over that same card. Bullet and None never do.
            if (!m_isDragging)
            {
                if (m_draggedObject != null && info.HighestSelectionOrderObjects.Count > 0 && info.HighestSelectionOrderObjects[0] == m_draggedObject.Visual
                    && m_draggedObject.ActionData.ActionType != EActionType.Bullet && m_draggedObject.ActionData.ActionType != EActionType.None)
                {
                    ClickOnDeck();
                }

                return;
            }

            m_isDragging = false;

            // Released higher than 33% of screen height: the card is offered through
            // OnCardSelected and left out of the hand; this method does nothing more with it.
            if (info.m_ScreenPosCur.y > Screen.height * 0.33f)
            {
                if (OnCardSelected != null)
                {
                    Debug.Log("HudCards::OnInputUp player released the card");
                    OnCardSelected(m_draggedObject);
                }
                
            }
            else
            {
                if (m_draggedObject != null)
                {
                    m_draggedObject.Visual.transform.SetParent(transform);
                    // Undoes the one-unit z lift from pickup; reparenting keeps the world
                    // position.
                    m_draggedObject.Visual.transform.position -= Vector3.back;
                    m_draggedObject = null;

                    //no drag ? expand the cards
                    if (info.m_ScreenDistanceTraveled <= 40.0f)
                    {
                        // Example: tapping a card in an extended hand first collapses it and sets
                        // m_WasBigCards. The toggle here would reopen it, but the flag forces 0,
                        // so the hand stays collapsed.
                        TargetCardChangePercentage = (TargetCardChangePercentage == 1 ? 0 : 1);
                        if (m_WasBigCards)
                        {
                            TargetCardChangePercentage = 0;
                        }
                    }

                    m_WasBigCards = false;
                }

                ReturnCardToHand(true);
            }

            m_touchId = -1;
        }

        #endregion Inputs

        /// <summary>
        /// An extended target gets an animated layout with widened spacing; otherwise cards snap
        /// into place.
        /// </summary>
        private void ReturnCardToHand(bool animate)
        {
            if (TargetCardChangePercentage == 1)
            {
                ReorganizeCards(true, true);
                
            }
            else
            {
                ReorganizeCards();

            }
        }

        /// <summary>
        /// The card is always recorded, but it is grabbed only when it is not a Bullet and the
        /// current player's deck does not report it as in deck. A grabbed card is detached at unit
        /// scale, collapses an extended hand and moves one unit lower in z.
        /// </summary>
        private void OnCardClicked(ActionCard card)
        {
            m_draggedObject = card;
            PlayerEntity currentPlayer = Game.Instance.Logic.GetCurrentPlayer();
            if (!currentPlayer.Deck.IsCardInDeck(card.ActionData.CardID) && card.ActionData.ActionType != EActionType.Bullet)
            {
                // let's remove it from the player turn control seeding and grab it
                {
                    card.Visual.transform.DOKill();
                    card.Visual.transform.SetParent(null);
                    card.Visual.transform.localScale = Vector3.one;

                    if (TargetCardChangePercentage == 1)
                    {
                        m_WasBigCards = true;
                        TargetCardChangePercentage = 0;
                    }

                    


                    if (card.ActionData.ActionType != EActionType.Bullet)
                    {
                        m_isDragging = true;
                        m_draggedObject.Visual.transform.position += Vector3.back;
                        BelmeZa.MonoSingleton<SoundManager>.Instance.PlaySound("SFX_Card_pickup");
                    }
                
                }
            }
        }


        #region Interface
        private Player m_Player;


        /// <summary>
        /// The first screen camera is used for the centre positions and for drag conversion.
        /// </summary>
        public void Initialize(Player aPlayer)
        {
            m_Player = aPlayer;

            m_Camera = Game.Instance.Logic.HUDManager.m_ScreenCameras[0];
        }
        #endregion

        /// <summary>
        /// Show and Hide both just lay the hand out again.
        /// </summary>
        public void Show()
        {
            ReorganizeCards();
        }

        public void Hide()
        {
            ReorganizeCards();
        }

        /// <summary>
        /// Parents the card, turns it to 180° y, enables its collider and registers it. It does not
        /// reorganize, so the card keeps its position until the next layout.
        /// </summary>
        public void Add(ActionCard card)
        {
            AddGameObject(card.Visual);
            AddToDictionary(card);

            SetCardSpirit(card, m_isSpiritGuideActive);
        }

        /// <summary>
        /// Walks the children backwards because each unparenting shrinks childCount.
        /// </summary>
        public void RemoveAll()
        {
            m_cards.Clear();
            for (int i = transform.childCount - 1; i >= 0; i--)
            {
                SetCardSpirit(transform.GetChild(i).gameObject, false);
                RemoveGameObject(transform.GetChild(i).gameObject);
            }
        }

        /// <summary>
        /// The rest of the hand is laid out again before the removed card's particle effect is
        /// switched off.
        /// </summary>
        public void Remove(ActionCard card)
        {
            RemoveGameObject(card.Visual);
            RemoveFromDictionary(card);
            ReorganizeCards();

            SetCardSpirit(card, false);
        }

        /// <summary>
        /// Add a gameobject that is an actionCard.
        /// You still need to use AddToDictionary.
        /// </summary>
        /// <param name="card"></param>
        private void AddGameObject(GameObject card)
        {
            card.transform.SetParent(transform);
            card.transform.eulerAngles = new Vector3(0, 180, 0);
            card.GetComponent<Collider>().enabled = true;
            card.SetActive(true);
        }

        /// <summary>
        /// Remove a gameobject that is an actionCard.
        /// You still need to use RemoveFromDictionary
        /// </summary>
        /// <param name="card"></param>
        private void RemoveGameObject(GameObject card)
        {
            card.transform.SetParent(null, true);
            card.GetComponent<Collider>().enabled = false;
        }

        /// <summary>
        /// Drops a type's list once it is empty, so ReorganizeCards only sees types that have
        /// cards.
        /// </summary>
        private void RemoveFromDictionary(ActionCard card)
        {
            if (null == card)
                return;

            if (!m_cards.ContainsKey(card.ActionData.ActionType))
                return;

            List<ActionCard> actionCards = m_cards[card.ActionData.ActionType];
            actionCards.Remove(card);

            if (actionCards.Count == 0)
                m_cards.Remove(card.ActionData.ActionType);
        }

        /// <summary>
        /// Adding the same card twice leaves one entry.
        /// </summary>
        private void AddToDictionary(ActionCard card)
        {
            if (null == card)
                return;

            EActionType Type = card.ActionData.ActionType;
            if (!m_cards.ContainsKey(Type))
            {
                m_cards.Add(Type, new List<ActionCard>());
            }

            if (!DicContainCard(card))
                m_cards[Type].Add(card);
        }

        private bool DicContainCard(ActionCard card)
        {
            if (!m_cards.ContainsKey(card.ActionData.ActionType))
                return false;

            List<ActionCard> actionCards = m_cards[card.ActionData.ActionType];
            return actionCards.Contains(card);
        }

        /// <summary>
        /// Cards without a collider are skipped. With no cards, the box keeps its previous value.
        /// </summary>
        private void ComputeBoundingBox()
        {
            bool boundsInitialized = false;

            foreach (var cards in m_cards)
            {
                for (int i = 0; i < cards.Value.Count; i++)
                {
                    var collider = cards.Value[i].Visual.GetComponent<Collider>();
                    if (!collider)
                        continue;

                    if (!boundsInitialized)
                    {
                        m_boundingBox = collider.bounds;
                        boundsInitialized = true;
                    }
                    else
                    {
                        m_boundingBox.Encapsulate(collider.bounds);
                    }
                }
            }
        }

        /// <summary>
        /// Reached from the public API and from a tap release in OnInputUp.
        /// </summary>
        public void ClickOnDeck()
        {
            // During a tutorial lock on another card type, a draw is refused as those cards are.
            if (tutorialCardBlock != EActionType.None && tutorialCardBlock != EActionType.DrawCards)
            {
                return;
            }
            if (OnDeckClicked != null)
            {
                OnDeckClicked();
            }
        }

        public void MoveToPile(GameObject card)
        {
            ActionCard aCard = CardManager.Instance.GetCard(card);
            BelmeZa.MonoSingleton<Game>.Instance.Logic.HUDManager.Pile.Add(card, true);
        }

        private void ProcessSpiritGuide()
        {
            foreach (var cardList in m_cards)
            {
                for (var i = 0; i < cardList.Value.Count; i++)
                {
                    var c = cardList.Value[i];
                    SetCardSpirit(c, m_isSpiritGuideActive);
                }
            }
        }

        private void SetCardSpirit(ActionCard card, bool active)
        {
            SetCardSpirit(card.Visual, active);
        }

        /// <summary>
        /// Includes inactive children, so a hidden effect can be found and switched back on; cards
        /// without a particle system are left alone.
        /// </summary>
        private void SetCardSpirit(GameObject cardObj, bool active)
        {
            var particle = cardObj.GetComponentInChildren<ParticleSystem>(true);
            if (particle)
                particle.gameObject.SetActive(active);
        }

        /// <summary>
        /// Listeners receive only the action data; the transform is not passed on.
        /// </summary>
        void RaiseCardPlayedStartedEvent(Transform aTransform, ActionData card)
        {
            if (OnCardPlayedStarted != null)
                OnCardPlayedStarted(card);
        }

        /// <summary>
        /// A null transform, as in draws, raises the event without moving anything to the pile.
        /// </summary>
        void RaiseCardPlayedEndedEvent(Transform aTransform, ActionData card)
        {
            Debug.Log("HudCards::RaiseCardPlayedEndedEvent");
            if (OnCardPlayedEnded != null)
                OnCardPlayedEnded(card);

            if (aTransform != null)
            {
                MoveToPile(aTransform.gameObject);
            }
        }
    }
}
