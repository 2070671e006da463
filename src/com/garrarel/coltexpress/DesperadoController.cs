/*
 * Runs one desperado character in the scene: its skin materials, gun and effect objects, hidden
 * loot children, and the charmed effect, which is synced each frame. It also builds static action
 * sequences for knockbacks and officer fire. MoveOfficerSeq walks an officer to a wagon, gathers
 * the desperados on that wagon and floor, and stores them with the wagon index in static fields.
 * It then calls OfficerShoot, which fires at one target per call and advances the shared index.
 * Each shot chains into KnockBack or GetOfficerSeq, whose callback calls OfficerShoot again until
 * it returns null. KnockBack ends by appending GetOfficerSeq for the landing spot, and
 * GetOfficerSeq can call KnockBack or itself, so a single hit can cascade across wagons and
 * floors.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

using BelmeZa;

namespace com.garrarel.coltexpress
{
    /// <summary>
    /// Manager for the desperado type of characters.
    /// </summary>
    public class DesperadoController : BaseController
    {
        /// <summary>
        /// Raised on the targeted desperado inside OfficerShoot as soon as its shot sequence has
        /// been built, which is before that sequence plays.
        /// </summary>
        public event Action OnNeutralBulletFired;

        //display and position
        [SerializeField]
        public Transform TargetDesperadoPositioning;

        [SerializeField]
        public Transform TargetLootPosition;

        [SerializeField]
        public Transform LootContainer;


        //active gun object
        [SerializeField]
        public GameObject ShootOneVolleyGun;

        [SerializeField]
        public GameObject ShootTwoVolleyGun;

        [SerializeField]
        public List<GameObject> ExtraVolleyGuns;

        [SerializeField]
        public GameObject m_AmuletFX;

        [SerializeField]
        public GameObject CharmedVFX;

        [SerializeField]
        public List<RData> m_Skins;

        [SerializeField]
        public List<RData> m_TucoShootUpDownSkins;

        /// <summary>
        /// Targets of the current officer volley, filled by MoveOfficerSeq and read by
        /// OfficerShoot. It is static, so every instance shares it, and each MoveOfficerSeq call
        /// replaces the list.
        /// </summary>
        static public List<DesperadoController> m_DesperadoTarget;
        /// <summary>
        /// Index of the next target in m_DesperadoTarget. MoveOfficerSeq resets it to 0, and each
        /// OfficerShoot call that finds a target adds one.
        /// </summary>
        static public int m_DesperadoIndex = 0;
        /// <summary>
        /// Wagon the current volley takes place in, set by MoveOfficerSeq. OfficerShoot uses it for
        /// the roof check and the knockback indices.
        /// </summary>
        static public int m_WagonIndex = 0;
        /// <summary>
        /// Null until SetPlayer runs, which is why OnDestroy checks it before unsubscribing.
        /// </summary>
        public Player Player { get; private set; }


        /// <summary>
        /// The search includes inactive children because AttachLoot deactivates every loot it
        /// stores. It returns the first loot whose LootData compares equal with ==, or null if none
        /// does.
        /// </summary>
        public Loot GetLootObject( LootData data )
        {
            // Inactive children are included, otherwise attached loot would never be found.
            Loot[] lootArr = LootContainer.GetComponentsInChildren<Loot>( true );

            foreach( var loot in lootArr )
            {
                if ( loot.LootData == data )
                {
                    return loot;
                }
            }

            return null;
        }

        public Loot[] GetAllLoots()
        {
            // Inactive children are included so that loot hidden by AttachLoot is part of the
            // result.
            return LootContainer.GetComponentsInChildren<Loot>( true );
        }

        /// <summary>
        /// Carries loot as a hidden child: it is re-parented under LootContainer, set to the
        /// container's origin and deactivated. GetAllLoots and GetLootObject can still find it
        /// afterwards.
        /// </summary>
        public void AttachLoot( Loot loot )
        {
            loot.transform.SetParent( LootContainer );
            loot.transform.localPosition = Vector3.zero;
            loot.gameObject.SetActive( false );
        }

        /// <summary>
        /// Subscribed in SetPlayer. Only Amulet loot turns the amulet effect on; any other loot
        /// type is ignored.
        /// </summary>
        private void OnLootGainedHandler( Player aPlayer, LootData aLootData )
        {
            if ( aLootData.LootType == ELootType.Amulet )
            {
                m_AmuletFX.SetActive( true );
            }
        }

        /// <summary>
        /// Mirror of the gained handler: losing Amulet loot hides the effect, and other loot types
        /// change nothing.
        /// </summary>
        private void OnLootLostHandler( Player aPlayer, LootData aLootData )
        {
            if ( aLootData.LootType == ELootType.Amulet )
            {
                m_AmuletFX.SetActive( false );
            }
        }

        /// <summary>
        /// The two main guns are used without a null check, so both must be assigned. Null entries
        /// in ExtraVolleyGuns are skipped.
        /// </summary>
        public void ShowShootVolleyGun()
        {
            ShootOneVolleyGun.SetActive( true );
            ShootTwoVolleyGun.SetActive( true );

            foreach( GameObject extraGun in ExtraVolleyGuns )
            {
                if ( extraGun != null )
                {
                    extraGun.SetActive( true );
                }
            }
        }

        /// <summary>
        /// Same objects as ShowShootVolleyGun, switched off, with null extra entries skipped in the
        /// same way.
        /// </summary>
        public void HideShootVolleyGun()
        {
            ShootOneVolleyGun.SetActive( false );
            ShootTwoVolleyGun.SetActive( false );

            foreach( GameObject extraGun in ExtraVolleyGuns )
            {
                if ( extraGun != null )
                {
                    extraGun.SetActive( false );
                }
            }
        }

        /// <summary>
        /// Binds the controller to a player. The amulet effect is reset, the loot events are
        /// subscribed so the amulet effect follows the player's loot, and the chosen skin is
        /// applied by swapping materials.
        /// </summary>
        public void SetPlayer( Player aAssociatedPlayer )
        {
            m_AmuletFX.SetActive( false );
            Player = aAssociatedPlayer;
            Player.OnLootGained += OnLootGainedHandler;
            Player.OnLootLost += OnLootLostHandler;

            // Skin index is looked up in the game setup by this player's character.
            int lSkinIndex = MonoSingleton<Game>.Instance.Setup.Skins[Player.Data.Character];

            // Index 0 keeps the prefab's materials, so no renderer is touched. Larger indexes must
            // exist in m_Skins, because that list is indexed without a bounds check.
            if ( lSkinIndex > 0 )
            {
                // Inactive children are included so that hidden parts get the skin too.
                MeshRenderer[] lMeshRenderers = GetComponentsInChildren<MeshRenderer>( true );

                for ( int i = 0; i < lMeshRenderers.Length; ++i )
                {
                    // Materials are matched by reference against entry 0 of m_Skins, which serves
                    // as the default. For example, with lSkinIndex 2, a renderer using
                    // m_Skins[0]'s material switches to m_Skins[2]'s material. If a target is not
                    // a Material, "as" yields null.
                    if ( lMeshRenderers[i].sharedMaterial == m_Skins[0].target as Material )
                    {
                        lMeshRenderers[i].sharedMaterial = m_Skins[lSkinIndex].target as Material;
                    }
                    else if ( lSkinIndex < m_TucoShootUpDownSkins.Count &&
                              lMeshRenderers[i].sharedMaterial == m_TucoShootUpDownSkins[0].target as Material )
                    {
                        // This second list applies only when it has an entry for the chosen index.
                        // A renderer using its entry 0 gets its entry at lSkinIndex.
                        lMeshRenderers[i].sharedMaterial = m_TucoShootUpDownSkins[lSkinIndex].target as Material;
                    }
                }

                // A second pass is needed because SkinnedMeshRenderer does not derive from
                // MeshRenderer, so the first query does not return it. The matching rules are the
                // same.
                SkinnedMeshRenderer[] lSkinnedMeshRenderers = GetComponentsInChildren<SkinnedMeshRenderer>( true );

                for ( int i = 0; i < lSkinnedMeshRenderers.Length; ++i )
                {
                    if ( lSkinnedMeshRenderers[i].sharedMaterial == m_Skins[0].target as Material )
                    {
                        lSkinnedMeshRenderers[i].sharedMaterial = m_Skins[lSkinIndex].target as Material;
                    }
                    else if ( lSkinIndex < m_TucoShootUpDownSkins.Count &&
                              lSkinnedMeshRenderers[i].sharedMaterial == m_TucoShootUpDownSkins[0].target as Material )
                    {
                        lSkinnedMeshRenderers[i].sharedMaterial = m_TucoShootUpDownSkins[lSkinIndex].target as Material;
                    }
                }
            }
        }

        /// <summary>
        /// Removes the handlers added in SetPlayer, so the player's events stop referencing this
        /// destroyed object.
        /// </summary>
        private void OnDestroy()
        {
            if ( Player != null )
            {
                Player.OnLootGained -= OnLootGainedHandler;
                Player.OnLootLost -= OnLootLostHandler;
            }
        }

        public void ActivateCharmed()
        {
        }

        public void DeactivateCharmed()
        {
        }

        /// <summary>
        /// Log text has the form "Player :" followed by the character enum name.
        /// </summary>
        public override string ToString()
        {
            return GetLogInfo();
        }

        public string GetLogInfo()
        {
            return "Player :" + Character.ToString();
        }

        /// <summary>
        /// action sequence to knock off character to a given wagon. From is the wagon position, to is the target wagon position, floor is the floor of the target wagon.
        /// It also removes the character from the current wagon
        /// </summary>
        static public CharacterActionSequence KnockBack(DesperadoController aController, int aFromWagonIndex, int aToWagonIndex, EWagonHeightLayer aFloor, ref List<int> aWagonToShow, EAnimation aAnimation = EAnimation.Hit, bool aRepositionObjectsOnRemove = true, float aWaitBeforeHorseDelay = 0, Action aCallback = null, DesperadoController aKnockbacker = null)
        {
            // Target indexes outside the train mark a push off an end. With 4 wagons, index 4
            // counts as past the right end and -1 as past the left end.
            bool lOnMostRightWagon = aToWagonIndex >= MonoSingleton<Game>.Instance.Logic.Train.Wagons.Count;
            bool lOnMostLeftWagon = aToWagonIndex < 0;

            // The start index is used directly, so it must be a valid wagon index.
            Wagon lStartWagon = MonoSingleton<Game>.Instance.Logic.Train.Wagons[aFromWagonIndex];

            CharacterActionSequence lSequence = null;
            
            // Only characters with CanBeKickOff can leave the train. Anyone else pushed past an
            // end is clamped onto the end wagon in the else branch.
            if ( aController.AttributeSystem.HasAttribute( ECharacterAttribute.CanBeKickOff ) &&
                ( lOnMostRightWagon || lOnMostLeftWagon ) )
            {
                // These are absolute world x values, not offsets: a push past the high end flies
                // to x = -20, and a push past the low end flies to x = 20.
                float lKnockDirection = lOnMostRightWagon ? -20f : 20f;

                // The jump goes 10 units above the current height, and depth is kept.
                Vector3 lJumpTargetPos = new Vector3( lKnockDirection, aController.transform.position.y + 10f, aController.transform.position.z );

                // The flight lasts 3 seconds, with the hit animation joined to it. The removal
                // logic runs when that animation completes, and aCallback is given to the sequence
                // itself.
                lSequence = new CharacterActionSequence( aCallback )
                             .Append( aController.GetTranslationCharacterAction( lJumpTargetPos, 3f, null ) )
                             .Join( aController.GetAnimationAction( aAnimation, true, () =>
                             {
                                 lStartWagon.RemoveDesperadoFromWagon( aController.gameObject,
                                                 aController.Position.Floor, aController.Position.Depth,
                                                 false, aRepositionObjectsOnRemove );
                                 // Once Position is null, MoveOfficerSeq no longer picks this
                                 // desperado as a target.
                                 aController.Position = null;

                                 // A character that does not come back leaves Players for good,
                                 // its queued actions become none, and its cards are removed from
                                 // the pile.
                                 if ( aController.AttributeSystem.HasAttribute( ECharacterAttribute.DontComeBackFromKickOff ) )
                                 {
                                     MonoSingleton<Game>.Instance.Logic.Players.Remove( (PlayerEntity)aController.Player );
                                     MonoSingleton<Game>.Instance.Logic.CurrentRound.ActionPhase.ReplaceAllNextCharActionWithNone( aController.Character );
                                     MonoSingleton<Game>.Instance.Logic.HUDManager.Pile.RemoveAllCardsOfType( aController.Character );
                                 }
                                 else
                                 {
                                     // Otherwise its next action becomes a horse action. If no
                                     // action can be replaced, the player is parked in
                                     // StandbyPlayers to rejoin at step 0 of the next round on the
                                     // last wagon.
                                     if ( !MonoSingleton<Game>.Instance.Logic.CurrentRound.ActionPhase.ReplaceNextCharActionWithHorse( aController.Character ) )
                                     {
                                         aController.Player.Setup.roundIndex = MonoSingleton<Game>.Instance.Logic.CurrentRoundIndex + 1;
                                         aController.Player.Setup.roundStepIndex = 0;
                                         aController.Player.Setup.startingPosition.wagonIndex = MonoSingleton<Game>.Instance.Logic.Train.LastWagonIndex;

                                         MonoSingleton<Game>.Instance.Logic.StandbyPlayers.Add( (PlayerEntity)aController.Player );
                                         MonoSingleton<Game>.Instance.Logic.Players.Remove( (PlayerEntity)aController.Player );
                                     }
                                 }
                             }, 1f ), "" );


                // The broadcast happens while the sequence is being built, so it comes before the
                // flight is shown.
                Messenger.Broadcast<ECharacter>( EventMessages.CharacterKickedOffTrain, aController.Character );
            }
            else
            {
                // True when the target index is higher than the start index. It selects which
                // climb point of the target wagon is used.
                bool lKnockToLeft = aToWagonIndex > aFromWagonIndex;

                // When character got knock off the train, targeted wagon is the utmost wagon on the left or right
                aToWagonIndex = Mathf.Clamp( aToWagonIndex, 0, MonoSingleton<Game>.Instance.Logic.Train.Wagons.Count - 1 );

                // The list is passed by ref through the whole KnockBack and GetOfficerSeq chain,
                // so every wagon the character lands on is collected for the caller.
                aWagonToShow.Add( aToWagonIndex );

                Wagon lTargetWagon = MonoSingleton<Game>.Instance.Logic.Train.Wagons[aToWagonIndex];

                // This x is worked out before the detached check below. If the target then falls
                // back to the start wagon, the x is worked out again from the start wagon.
                float lPositionX = lKnockToLeft ? lTargetWagon.WagonClimbRight.position.x : lTargetWagon.WagonClimbLeft.position.x;

                // The clamp can return the start wagon. For example, from 0 to -1 without
                // CanBeKickOff clamps to 0, and lKnockToLeft is false. The x then flips to
                // WagonClimbRight, so the character stays aboard on the side it was pushed toward.
                if ( aToWagonIndex == aFromWagonIndex )
                {
                    // We are inside wagon, so knocked back aboard, so the postion should be reversed
                    lPositionX = lKnockToLeft ? lTargetWagon.WagonClimbLeft.position.x : lTargetWagon.WagonClimbRight.position.x;
                }

                // A push never crosses between a detached and an attached wagon. In that case the
                // character stays in its start wagon, and the index and x are reset to match.
                if ( lStartWagon.IsDetached != lTargetWagon.IsDetached )
                {
                    lTargetWagon = lStartWagon;
                    aToWagonIndex = aFromWagonIndex;
                    lPositionX = lKnockToLeft ? lTargetWagon.WagonClimbLeft.position.x : lTargetWagon.WagonClimbRight.position.x;
                }

                // This officer check uses the requested floor, before the roofless-roof drop below
                // changes it.
                bool lHaveOfficer = MonoSingleton<Game>.Instance.Logic.Train.GetOfficer( aToWagonIndex, aFloor ).Count > 0;

                // Achievements count only when the pusher is given and is human. Law_Maker is
                // awarded when officers wait at the target, and Flight_Instructor when the target
                // wagon has no roof.
                if ( aKnockbacker != null && aKnockbacker.Player.IntelligenceLevel == EPlayerIntelligenceLevel.Human )
                {
                    if ( lHaveOfficer )
                    {
                        MonoSingleton<AchievementManager>.Instance.Complete( EAchievement.Law_Maker, true );
                    }

                    if ( !lTargetWagon.HasRoof )
                    {
                        MonoSingleton<AchievementManager>.Instance.Complete( EAchievement.Flight_Instructor, true );
                    }
                }

                // On a roof guarded by officers, the landing x is forced to the left climb point.
                // This also decides the aIsOnLeft flag passed to GetOfficerSeq, because that flag
                // compares the final x with WagonClimbRight.
                if ( lHaveOfficer && aFloor == EWagonHeightLayer.Roof )
                {
                    lPositionX = lTargetWagon.WagonClimbLeft.position.x;
                }

                // Height comes from the roof marker for Roof and from the base marker for any
                // other floor.
                float lPositionY = aFloor == EWagonHeightLayer.Roof ? lTargetWagon.WagonRoofHeight.position.y : lTargetWagon.WagonBaseHeight.position.y;

                // When the move finishes, the desperado is taken off the start wagon, its wagon
                // index is switched to the target, and Idle plays. Position is updated then, not
                // while the sequence is built.
                var lMoveAction = aController.GetTranslationCharacterAction( new Vector3( lPositionX, lPositionY, aController.transform.position.z ),
                    AnimationTimeBank.Instance.ShootTargetMovementTimeDjangoPower, () =>
                    {
                        lStartWagon.RemoveDesperadoFromWagon( aController.gameObject,
                            aFloor, aController.Position.Depth,
                            false, aRepositionObjectsOnRemove );

                        aController.Position.WagonIndex = aToWagonIndex;

                        aController.AnimationSystem.PlayAnimation( EAnimation.Idle, 1f );
                    } );


                int lOfficerCount = MonoSingleton<Game>.Instance.Logic.Train.GetOfficer( aToWagonIndex, aFloor ).Count;
                if ( lOfficerCount > 0 )
                {
                    // Do not launch the callback now, it will be called by the officer sequence
                    lSequence = new CharacterActionSequence();
                }
                else
                {
                    lSequence = new CharacterActionSequence( aCallback );
                }

                // Pushes at the Inside level also play the door sequence between the two wagons.
                // Every branch ends with the same post-move pause.
                if ( aFloor == EWagonHeightLayer.Inside )
                {
                    lSequence.Append( lMoveAction )
                            .Join( aController.GetAnimationAction( aAnimation, true ), "" )
                            .Join( Wagon.GetMoveCharOpenDoorSequence( aFromWagonIndex, aToWagonIndex ), "" )
                            .Append( new WaitCharacterAction( AnimationTimeBank.Instance.ShootPauseAfterTargetMovement ) );
                }
                else
                {
                    lSequence.Append( lMoveAction )
                            .Join( aController.GetAnimationAction( aAnimation, true ), "" )
                            .Append( new WaitCharacterAction( AnimationTimeBank.Instance.ShootPauseAfterTargetMovement ) );
                }

                // lFloor is the floor the character really ends on, and it is what the officer
                // lookup below receives. The final x also sets aIsOnLeft: it is true only when the
                // character stands on the target's right climb point.
                EWagonHeightLayer lFloor = aFloor;

                // A roof landing on a wagon without a roof becomes a second drop to base height,
                // with the confused effect and Alert playing together, and the floor is treated as
                // Inside from then on.
                if ( !lTargetWagon.HasRoof && lFloor == EWagonHeightLayer.Roof )
                {
                    // Reset character position to outside if we are on a wagon without a roof
                    lSequence.Append( aController.GetTranslationCharacterAction(
                                            new Vector3( lPositionX, lTargetWagon.WagonBaseHeight.position.y, aController.transform.position.z ),
                                            AnimationTimeBank.Instance.MarshalMovementTranslationTime ) );

                    lSequence.Join( aController.GetShowConfusedFXAction() );

                    lSequence.Join( aController.GetAnimationAction( EAnimation.Alert, false ), "" );

                    lSequence.Append( new WaitCharacterAction( 0f ) );

                    lFloor = EWagonHeightLayer.Inside;
                }

                // Recursive call if officer is present
                lSequence.Append( GetOfficerSeq( aController, aToWagonIndex, lFloor, ref aWagonToShow, lPositionX == lTargetWagon.WagonClimbRight.position.x, aCallback ) );

            }

            // Both branches assign a new sequence, so the result is never null.
            return lSequence;
        }

        /// <summary>
        /// Lets the officers at a wagon and floor react to a desperado who just arrived. With no
        /// officers, it returns a sequence that commits the desperado's position and carries
        /// aCallback. Otherwise every officer fires together. The first officer's shot then sends
        /// the desperado up to the roof, where this method recurses, or knocks them into a
        /// neighbouring wagon through KnockBack.
        /// </summary>
        static public CharacterActionSequence GetOfficerSeq( DesperadoController aController, int aWagonIndex, EWagonHeightLayer aFloor, ref List<int> aWagonToShow, bool aIsOnLeft = false, Action aCallback = null )
        {
            GameLogic lLogic = MonoSingleton<Game>.Instance.Logic;

            List<BaseController> lOfficerArr = lLogic.Train.GetOfficer( aWagonIndex, aFloor );

            CharacterActionSequence lSequence = new CharacterActionSequence();

            // This is the end of the recursion. The new sequence carries aCallback, and a
            // zero-length wait does the deferred position commit described inside it.
            if ( lOfficerArr.Count <= 0 )
            {
                lSequence = new CharacterActionSequence( aCallback );    

                lSequence.Append( new WaitCharacterAction(0f, () =>
                {
                    // We don't pass wagon models to the DesperadoController when they are initialized at the beginning of the game. 
                    // If we do - that officer is stuck in place for the next seqve pass, because wagon is not assigned.
                    // That's why switching to new wagon pos on the last officer shot only now. Note that current wagon pos is not changing by marshals,
                    // only the floor and depth is changing, and it does not matter for the start position.
                    aController.ChangeCharacterPosition( new CharacterPosition( aWagonIndex, aFloor, EWagonDepthLayer.Back ), 1f, null );
                } ) );
            }

            // Each officer gets its own sub-sequence, joined so that they run side by side. One
            // CharacterGetShotAction per officer is appended after it.
            for ( int i = 0; i < lOfficerArr.Count; i++ )
            {
                CharacterActionSequence lOfficerActionSequence = new CharacterActionSequence();
                BaseController lOfficer = lOfficerArr[i];

                // Only the first officer makes the desperado react: an alert, plus a turn to the
                // left when aIsOnLeft is true. The others start after 1.1 s.
                if ( i == 0 )
                {
                    lOfficerActionSequence.Append( aController.GetAlertAction() );
                    lOfficerActionSequence.Join( aController.GetRotationCharacterAction( aIsOnLeft ? ECharacterTransformationType.RotateLeft : ECharacterTransformationType.RotateRight ), "" );
                }
                else
                {
                    // All the other shooters should wait - they shoot together.
                    lOfficerActionSequence.Append( new WaitCharacterAction( 1.1f ) );
                }

                // The officer turns the opposite way to the desperado so that the two face each
                // other.
                lOfficerActionSequence.Join( lOfficer.GetRotationCharacterAction( aIsOnLeft ? ECharacterTransformationType.RotateRight : ECharacterTransformationType.RotateLeft ), "" );

                // The outdoor shot is used on wagon 0 and on roofs; every other case uses the
                // aboard variant.
                lOfficerActionSequence.Join( lOfficer.GetAnimationAction( aWagonIndex == 0 || aFloor == EWagonHeightLayer.Roof ? EAnimation.MarshalShootOne : EAnimation.MarshalShootOneAboard, false ), "" );
                lOfficerActionSequence.Append( new WaitCharacterAction( AnimationTimeBank.Instance.ShootPauseAfterMarshalAlert ) );
                lOfficerActionSequence.Append( new WaitCharacterAction( AnimationTimeBank.Instance.ShootPauseBetweenMarshalShootAndShootEnd ) );

                // Play end of officer shot after delay
                lOfficerActionSequence.Append( lOfficer.GetAnimationAction( EAnimation.MarshalShootOne, false, () => 
                {
                    new CharacterActionSequence()
                        .Append( new WaitCharacterAction( AnimationTimeBank.Instance.ShootPauseBetweenMarshalShootAndShootEnd ) )
                        .Append( lOfficer.GetAnimationAction( EAnimation.MarshalShootEndFromShootTwo, false ) )	// Officer won't shoot, so we're using general end of volley (the second one)
                        .Execute();
                }) );

                // Sounds: one gunshot, plus a female hurt cry for Belle or Cheyenne and a male one
                // for every other character.
                lOfficerActionSequence.Join( new PlaySoundCharacterAction( "SFX_Action_Shoot_Fire" ), "" );
                lOfficerActionSequence.Join( new PlaySoundCharacterAction( aController.Player.Controller.Character == ECharacter.Belle || aController.Player.Controller.Character == ECharacter.Cheyenne ? "SFX_Action_FemaleHurt" : "SFX_Action_MaleHurt" ), "" );

                lOfficerActionSequence.Append( new WaitCharacterAction( AnimationTimeBank.Instance.ShootPauseAfterCharacterHitClimbEnd ) );
                lOfficerActionSequence.Append( lOfficer.GetAnimationAction( EAnimation.MarshalLookAround, false ) );

                // Only the first officer decides where the desperado goes, so several officers
                // still move them only once.
                if ( i == 0 )
                {
                    // A desperado shot inside a wagon with a roof climbs to the roof, and the roof
                    // officers of the same wagon then get their turn through recursion.
                    if ( lOfficer.Position.Floor == EWagonHeightLayer.Inside && 
                         MonoSingleton<Game>.Instance.Logic.Train.Wagons[aWagonIndex].HasRoof)
                    {
                        lOfficerActionSequence.Join( aController.GetHitClimbAction(), "" );
                        lOfficerActionSequence.Append( GetOfficerSeq( aController, aWagonIndex, EWagonHeightLayer.Roof, ref aWagonToShow, false, aCallback ) );
                    }
                    else
                    {
                        // Otherwise the knock goes one wagon higher, unless this is the last wagon
                        // or aIsOnLeft is set. For example, with 4 wagons, wagon 3 knocks to 2 and
                        // wagon 1 knocks to 2, while wagon 1 with aIsOnLeft knocks to 0.
                        int lDirection = 1;
                        if ( aWagonIndex == MonoSingleton<Game>.Instance.Logic.Train.Wagons.Count - 1 || aIsOnLeft )
                        {
                            lDirection = -1;
                        }
                        // No knockbacker is passed here, so officer knockbacks never award
                        // achievements.
                        lOfficerActionSequence.Append( KnockBack( aController, aWagonIndex, aWagonIndex + lDirection, aFloor, ref aWagonToShow, EAnimation.Hit, aCallback: aCallback ) );
                    }

                }

                lSequence.Join( lOfficerActionSequence, "" );

                lSequence.Append( new CharacterGetShotAction( aController.Player, lOfficer.Character ) );
            }

            return lSequence;
        }

        /// <summary>
        /// Builds the full officer move: wait for the camera, alert, walk or door kick toward the
        /// target wagon, then fire at the desperados there. It prepares the static target list for
        /// OfficerShoot and closes by committing the officer's new wagon.
        /// </summary>
        static public CharacterActionSequence MoveOfficerSeq( BaseController aController, CharacterPosition aWagon, ref List<int> aWagonToShow, bool aAlreadyInBetweenWagon, Action aCallBack,  bool aMoveCamera = true )
        {
            List<DesperadoController> lDesperadoTarget = new List<DesperadoController>();

            // Targets must have a position on the same wagon and floor as the destination.
            // Kicked-off desperados have a null Position and are skipped.
            foreach ( KeyValuePair<ECharacter, DesperadoController> lKVP in MonoSingleton<Game>.Instance.Logic.Desperados )
            {
                if ( lKVP.Value.Position != null &&
                    lKVP.Value.Position.WagonIndex == aWagon.WagonIndex &&
                    lKVP.Value.Position.Floor == aWagon.Floor )
                {
                    lDesperadoTarget.Add( lKVP.Value );
                }
            }

            // The officer faces right when its current wagon index is lower than the
            // destination's.
            ESide lMoveSide = aController.Position.WagonIndex < aWagon.WagonIndex ? ESide.Right : ESide.Left;

            bool moveLeft = lMoveSide == ESide.Left;

            // The start and end wagons are passed to the camera so that both can be framed.
            List<int> lStartEnd = new List<int>();

            lStartEnd.Add( aController.Position.WagonIndex );
            lStartEnd.Add( aWagon.WagonIndex );

            float nfCamMoveWaitTime = 0;
            // With aMoveCamera false the wait is 0. Otherwise it is 1 s, or the game's no-movement
            // wait when ShowWagonsOnScreen returns true.
            if ( aMoveCamera )
            {
                nfCamMoveWaitTime = 1.0f;
                if ( CameraUtils.GameplayCamera.ShowWagonsOnScreen( lStartEnd, false, 0 ) )  // no camera movement
                {
                    nfCamMoveWaitTime = MonoSingleton<Game>.Instance.m_NoCamMovementWaitTime;
                }
            }

            // aCallBack belongs to this outer sequence, so it fires after the whole move and
            // volley.
            CharacterActionSequence lSequence = new CharacterActionSequence( aCallBack )
                                              .Append( new WaitCharacterAction( nfCamMoveWaitTime, (Action)null, false ) )       // wait for cam move
                                              .Append( aController.GetAnimationAction( EAnimation.Alert, false ) )
                                              .Append( new WaitCharacterAction( AnimationTimeBank.Instance.MarshalMoveAfterMarshalFirstAlertPauseTime ) )
                                              .Append( aController.GetAnimationAction( EAnimation.Idle ) )
                                              .Append( aController.GetRotationCharacterAction( (lMoveSide == ESide.Left) ? ECharacterTransformationType.RotateLeft : ECharacterTransformationType.RotateRight ) );

            // This flag is true for an Inside destination in a roofed wagon other than wagon 0. It
            // selects the door-kick branch below.
            bool lIsOnMostRightWagon = aWagon.WagonIndex != 0 && aWagon.Floor == EWagonHeightLayer.Inside && MonoSingleton<Game>.Instance.Logic.Train.Wagons[aWagon.WagonIndex].HasRoof;
            // This flag is true only for a roofless wagon at LastWagonIndex.
            bool lIsOnMostLeftWagon = !MonoSingleton<Game>.Instance.Logic.Train.Wagons[aWagon.WagonIndex].HasRoof && aWagon.WagonIndex == MonoSingleton<Game>.Instance.Logic.Train.LastWagonIndex;

            // The walk is skipped when aAlreadyInBetweenWagon is true.
            if ( !aAlreadyInBetweenWagon )
            {
                float lPosX = 0;

                // Where the officer stops: on a roof or on the roofless last wagon, it stops at an
                // extreme edge when there are targets and at the sheriff spot when there are none.
                // Everywhere else it stops at the midpoint between its current wagon and the
                // destination.
                if ( aWagon.Floor == EWagonHeightLayer.Roof )
                {
                    if ( lDesperadoTarget.Count > 0 )
                    {
                        lPosX = MonoSingleton<Game>.Instance.Logic.Train.Wagons[aWagon.WagonIndex].PositionRightExtreme.position.x;
                    }
                    else
                    {
                        lPosX = MonoSingleton<Game>.Instance.Logic.Train.Wagons[aWagon.WagonIndex].SheriffPosition.position.x;
                    }
                }
                else if ( lIsOnMostLeftWagon )
                {
                    if ( lDesperadoTarget.Count > 0 )
                    {
                        lPosX = MonoSingleton<Game>.Instance.Logic.Train.Wagons[aWagon.WagonIndex].PositionLeftExtreme.position.x;
                    }
                    else
                    {
                        lPosX = MonoSingleton<Game>.Instance.Logic.Train.Wagons[aWagon.WagonIndex].SheriffPosition.position.x;
                    }
                }
                else
                {
                    lPosX = MonoSingleton<Game>.Instance.Logic.Train.GetWagonsMiddlePoint( aController.Position.WagonIndex, aWagon.WagonIndex ).x;
                }

                // Only x changes during the walk; y and z stay as they are.
                lSequence.Append( aController.GetTranslationCharacterAction( new Vector3( lPosX, aController.transform.position.y, aController.transform.position.z ),
                                                                              AnimationTimeBank.Instance.MarshalMovementTranslationTime ) )
                    .Join( aController.GetAnimationAction( EAnimation.Move ), "" )
                    .Join( new PlaySoundCharacterAction( "SFX_Action_MoveInside" ), "" );

                int in_startWagon = aController.Position.WagonIndex;
                if ( aController.Position.Floor == EWagonHeightLayer.Inside )
                {
                    lSequence.Join( new WaitCharacterAction( 0.0f, () =>
                        {
                            Wagon.GetMarshalOpenFirstDoorSequence( in_startWagon, aWagon.WagonIndex ).Execute();
                        }


                                                           ), "" );
                }

            }

            // After moving right onto a roof, the officer turns back left.
            if ( !moveLeft && aWagon.Floor == EWagonHeightLayer.Roof )
            {
                lSequence.Append( aController.GetRotationCharacterAction( ECharacterTransformationType.RotateLeft ) );
            }

            // In the door-kick branch, the fire on the wagon side is cleared when the kick
            // animation ends. The door opens 0.2 s in, and the default door sound is cut because
            // the kick sound replaces it. Without a kick, the fire is just cleared at once.
            if ( lIsOnMostRightWagon )
            {
                lSequence.Append( aController.GetAnimationAction( EAnimation.Kick, false, () =>
                {
                    MonoSingleton<Game>.Instance.Logic.Train.Wagons[aWagon.WagonIndex].SetOnFire( false,
                                               moveLeft ? ESide.Left : ESide.Right );
                } ) );

                lSequence.Join( new PlaySoundCharacterAction( "SFX_Action_Marshal_kick" ), "" );

                lSequence.Join( new WaitCharacterAction( 0.2f, () =>
                                                       {
                                                           ESide wagonSide = moveLeft ? ESide.Left : ESide.Right;
                                                           MonoSingleton<Game>.Instance.Logic.Train.Wagons[aWagon.WagonIndex].OpenDoor( wagonSide,
                                                               wagonSide == ESide.Left ? ESide.Left : ESide.Right );
                                                           MonoSingleton<SoundManager>.Instance.StopSound( "SFX_Action_door_open" );
                                                       } ), "" );
            }
            else
            {
                lSequence.Append( new WaitCharacterAction( 0f, () =>
                {
                    MonoSingleton<Game>.Instance.Logic.Train.Wagons[aWagon.WagonIndex].SetOnFire( false,
                                               moveLeft ? ESide.Left : ESide.Right );
                } ) );
            }

            // On the roofless last wagon, the officer turns right again before firing at its
            // targets.
            if ( lIsOnMostLeftWagon && lDesperadoTarget.Count > 0 )
            {
                lSequence.Append( aController.GetRotationCharacterAction( ECharacterTransformationType.RotateRight ) );
            }


            // All targets alert at the same moment, joined to the previous step.
            foreach ( DesperadoController desperado in lDesperadoTarget )
            {
                lSequence.Join( desperado.GetAlertAction(), "" );
            }

            if ( lDesperadoTarget.Count > 0 )
            {
                lSequence.Append( new WaitCharacterAction( AnimationTimeBank.Instance.MarshalMovePauseAfterCharacterAlert ) );
            }

            // These statics must be set before OfficerShoot is called below, since that method
            // reads nothing else to find its targets.
            m_DesperadoTarget = lDesperadoTarget;
            m_DesperadoIndex = 0;
            m_WagonIndex = aWagon.WagonIndex;

            // The officer's wagon index changes while the sequence is built, before the move is
            // shown. The targets' and this officer's later checks already see the destination.
            aController.Position.WagonIndex = aWagon.WagonIndex;


            if ( lDesperadoTarget.Count > 0 )
            {
                // The outdoor shot plays on wagon 0 or when the officer is on top; the aboard
                // variant plays otherwise.
                lSequence.Join(
                    aController.GetAnimationAction( aWagon.WagonIndex == 0 || aController.Position.IsOnTop ? EAnimation.MarshalShootOne : EAnimation.MarshalShootOneAboard, false ), "" );
                lSequence.Append( new WaitCharacterAction( AnimationTimeBank.Instance.MarshalMovePauseBetweenShootStartAndShoot ) );

                // Knockbacks follow the move direction, except on the roofless last wagon, where
                // they always go to the left.
                ESide killDir = lMoveSide;
                if ( lIsOnMostLeftWagon )
                {
                    killDir = ESide.Left;
                }

                // Only the first shot is built here. Each later shot is built from the callback of
                // the previous shot's knockback or roof sequence.
                lSequence.Append( OfficerShoot( aController, ref aWagonToShow, killDir ) );

                // Adopt volley triggering in case even number of desperado official appear in the scene, so we have two sub-volleys and no defaul trigger.
                if ( lDesperadoTarget.Count % 2 == 0 )
                {
                    // Trigger visual shooting end
                    lSequence.Append( aController.GetAnimationAction( EAnimation.MarshalShootEndFromShootThree, true ) );
                }
                else
                {
                    // Trigger visual shooting end
                    lSequence.Append( aController.GetAnimationAction( EAnimation.MarshalShootEndFromShootTwo, true ) );
                }
            }

            // For an Inside destination, the officer waits 1 s, steps into the wagon, pauses, and
            // closes the door on the side it came from.
            if ( aWagon.Floor == EWagonHeightLayer.Inside )
            {
                lSequence.Append( new WaitCharacterAction( 1.0f ) );  
                lSequence.Append( aController.GetMovementCharacterAction( aWagon.WagonIndex ) );
                lSequence.Join( aController.GetAnimationAction( EAnimation.Move ), "" );
                lSequence.Append( new WaitCharacterAction( AnimationTimeBank.Instance.MarshalMovePauseTimeAfterMarshalSecondMove ) )
                        .Append( new WaitCharacterAction(0f, () =>
                        {
                            ESide wagonSide = moveLeft ? ESide.Left : ESide.Right;
                            MonoSingleton<Game>.Instance.Logic.Train.Wagons[aWagon.WagonIndex].CloseDoor( wagonSide );
                        } ) );
            }

            // While the officer looks around, every target is pushed back to the Back depth at the
            // same time.
            lSequence.Append( aController.GetAnimationAction( EAnimation.MarshalLookAround, false ) );

            foreach ( DesperadoController desperado in lDesperadoTarget )
            {
                lSequence.Join( desperado.GetChangeDepthAction( EWagonDepthLayer.Back ), "" );
            }

            // We don't pass wagon models to the DesperadoController when they are initialized at the beginning of the game. 
            // If we do - that officer is stuck in place for the next seqve pass, because wagon is not assigned.
            // That's why switching to new wagon pos on the last officer shot only now. Note that current wagon pos is not changing by marshals,
            // only the floor and depth is changing, and it does not matter for the start position.
            if ( !lIsOnMostRightWagon )
            {
                // The commit uses a duration of 0 and keeps the current floor and depth. It is
                // skipped in the door-kick branch.
                lSequence.Append( new WaitCharacterAction(0f, () =>
                {
                    aController.ChangeCharacterPosition( new CharacterPosition( aWagon.WagonIndex, aController.Position.Floor, aController.Position.Depth ), 0f, null );
                } ) );
            }

            return lSequence;
        }

        /// <summary>
        /// Builds the shot at the current static target and advances the index. It returns null
        /// once every target has been shot, which is what stops the callback chain.
        /// </summary>
        static public CharacterActionSequence OfficerShoot( BaseController aController, ref List<int> aWagonToShow, ESide aKnockBackDir )
        {
            if ( m_DesperadoIndex < m_DesperadoTarget.Count )
            {
                CharacterActionSequence lSequence = new CharacterActionSequence();

                // Every shot starts with the same pause, the first one included.
                lSequence.Append( new WaitCharacterAction( AnimationTimeBank.Instance.MarshalMoveWaitTimeBetweenMarshalShootDesperado ) );

                DesperadoController lPlayer = m_DesperadoTarget[m_DesperadoIndex];

                // The animation follows the target's position in the list. For indexes 0, 1, 2 and
                // 3, the shots are One, Two, Three and Two.
                if ( m_DesperadoIndex == 0 )
                {
                    lSequence.Append( aController.GetAnimationAction( EAnimation.MarshalShootOne, true ) );
                }
                else if ( m_DesperadoIndex % 2 == 0 )
                {
                    lSequence.Append( aController.GetAnimationAction( EAnimation.MarshalShootThree, true ) );
                }
                else
                {
                    lSequence.Append( aController.GetAnimationAction( EAnimation.MarshalShootTwo, true ) );
                }

                lSequence.Join( new PlaySoundCharacterAction( "SFX_Action_Shoot_Fire" ), "" );
                // The hurt cry depends on the target: female for Belle or Cheyenne, male for
                // anyone else.
                lSequence.Join( new PlaySoundCharacterAction( lPlayer.Player.Controller.Character == ECharacter.Belle || lPlayer.Player.Controller.Character == ECharacter.Cheyenne ? "SFX_Action_FemaleHurt" : "SFX_Action_MaleHurt" ), "" );


                // The index advances before the nested sequences are built, so the callbacks below
                // target the next desperado.
                m_DesperadoIndex += 1;

                // An officer inside a wagon with a roof sends the target up to the roof, where the
                // roof officers react. Their completion callback then builds the next shot and
                // appends it to this sequence.
                if ( aController.Position.Floor == EWagonHeightLayer.Inside && 
                        MonoSingleton<Game>.Instance.Logic.Train.Wagons[m_WagonIndex].HasRoof)
                {
                    
                    lSequence.Join( lPlayer.GetHitClimbAction(), "" );
                    lSequence.Append( GetOfficerSeq( lPlayer, m_WagonIndex, EWagonHeightLayer.Roof, ref aWagonToShow, false, () =>
                    {
                        // Each callback uses a fresh wagon list, so wagons reached by later shots
                        // are not added to the caller's aWagonToShow.
                        var lWagonToShow = new List<int>();
                        var lNextShotSequence = OfficerShoot( aController, ref lWagonToShow, aKnockBackDir );

                        if ( lNextShotSequence == null )
                        {
                            return;
                        }

                        lSequence.Append( lNextShotSequence );

                    } ) );
                }
                else
                {
                    // A Deputy always knocks toward Right; other officers use the given direction.
                    // Left means the next higher wagon and Right the next lower, so with
                    // m_WagonIndex 2, Left targets 3 and Right targets 1.
                    ESide lKnocBackDir = ( aController.Character == ECharacter.Deputy ) ? ESide.Right : aKnockBackDir;

                    lSequence.Append( KnockBack( lPlayer, m_WagonIndex, m_WagonIndex + ( lKnocBackDir == ESide.Left ? 1 : -1 ), lPlayer.Position.Floor, ref aWagonToShow, aCallback: () =>
                    {
                        var lWagonToShow = new List<int>();
                        var lNextShotSequence = OfficerShoot( aController, ref lWagonToShow, lKnocBackDir );

                        if ( lNextShotSequence == null )
                        {
                            return;
                        }

                        lSequence.Append( lNextShotSequence );

                    }) );
                }

                // The hit is recorded after the knockback step, with this officer as the shooter.
                lSequence.Append( new CharacterGetShotAction( lPlayer.Player, aController.Character ) );

                // The event is raised as soon as the shot is built, before anything plays.
                if ( lPlayer.OnNeutralBulletFired != null )
                {
                    lPlayer.OnNeutralBulletFired();
                }

                return lSequence;
            }

            return null;
        }

        /// <summary>
        /// Each frame, the charmed effect is matched to the Charmed attribute. SetActive is called
        /// only when the state differs, so unchanged frames cost one check.
        /// </summary>
        void Update()
        {
            if ( AttributeSystem.HasAttribute( ECharacterAttribute.Charmed ) )
            {
                if ( !CharmedVFX.activeSelf )
                {
                    CharmedVFX.SetActive( true );
                }
            }
            else
            {
                if ( CharmedVFX.activeSelf )
                {
                    CharmedVFX.SetActive( false );
                }
            }

            Cheats();
        }

        void Cheats()
        {
        }
    }
}
