/*
 * Keeps a pool of horses that carry a character from behind the last wagon to a chosen wagon, then
 * ride back and go idle again. Initialize reads the prefab path and animation bundle from the game
 * settings and creates an off-screen container. AllocateHorsePool fills the pool from that prefab.
 * SpawnCharacterOnHorse takes a pooled horse and gives it a free depth slot. It then rides the
 * horse in and runs a character action sequence that climbs the character inside, opens and closes
 * doors and raises OnCharacterArrivedByHorse. The pool list and slot array are shared state: a
 * riding horse is out of the pool and holds a slot until its return trip ends. Initialize must run
 * before the other methods.
 */
using System;
using com.garrarel.coltexpress.templates;
using com.garrarel.coltexpress.templates.Animation;
using BelmeZa;
using UnityEngine;
using System.Collections.Generic;

namespace com.garrarel.coltexpress
{
	public class HorseManager  {


        /// <summary>
        /// Depth step between slots: slot 3 gives z = -1 - 0.1 * 3 = -1.3, so horses riding
        /// together keep a fixed draw order.
        /// </summary>
        private const float Z_AXIS_GAP = 0.1f;


        /// <summary>
        /// Raised once per spawn, after the character reaches the inside back layer of its wagon
        /// and before the caller's callback runs.
        /// </summary>
        public event Action<BaseController> OnCharacterArrivedByHorse;
        void RaiseOnCharacterArrivedByHorse(BaseController controller)
        {
            if (this.OnCharacterArrivedByHorse != null)
                this.OnCharacterArrivedByHorse(controller);
        }


        private string m_HorsePrefabPath;
        private TAnimationBundle m_HorseAnimationBundle;
        /// <summary>
        /// Parent of every horse, placed at y = -1000 so horses reset to its origin sit far below
        /// the play area.
        /// </summary>
        private GameObject HorseContainer;
        /// <summary>
        /// Idle horses only; a horse is absent from this list while it rides.
        /// </summary>
        private List<HorseController> HorsePool = new List<HorseController>();
        /// <summary>
        /// Depth slots indexed from 0; a non-null entry marks the slot as taken by that riding
        /// horse.
        /// </summary>
        private HorseController[] HorseZAxisSpots;

        public void Initialize()
        {
            // Only the first settings template in the list is used.
            TGameSettings settings = MonoSingleton<TemplateManager>.Instance.GetTemplateListByType<TGameSettings>()[0];
            m_HorsePrefabPath = settings.horsePrefabPath;

            m_HorseAnimationBundle = MonoSingleton<TemplateManager>.Instance.GetTemplate<TAnimationBundle>(settings.horseDefaultAnimations);

            HorseContainer = new GameObject("Horses");
            HorseContainer.transform.position = new Vector3(0, -1000, 0);

            // 20 slots, so at most 20 horses can hold a slot at once.
            HorseZAxisSpots = new HorseController[20];
        }

        public void Finalize()
        {
            // Destroying the container also destroys every horse made by AllocateHorsePool,
            // because horses stay its children even while riding.
            HorseZAxisSpots = null;
            GameObject.Destroy(HorseContainer);
            HorsePool.Clear();
            m_HorseAnimationBundle = null;
        }

        public void AllocateHorsePool(int aRequiredHorseNumber)
        {
            // Starts at the current idle count, so it only tops up. With 2 idle horses and 5
            // required it creates 3. A requirement at or below the count creates none.
            for (int i = HorsePool.Count; i < aRequiredHorseNumber; i++)
            {
                GameObject horseObject = (GameObject)GameObject.Instantiate(RData.FromPath(m_HorsePrefabPath, typeof(GameObject)).target);
                HorseController horseController = horseObject.GetComponent<HorseController>();

                horseController.transform.SetParent(HorseContainer.transform, true);
                horseController.transform.localScale = Vector3.one;
                // Resetting local scale and position puts each new horse at the container origin.
                horseController.transform.localPosition = Vector3.zero;

                horseController.Initialize(m_HorseAnimationBundle);
                horseController.gameObject.SetActive(false);
                HorsePool.Add(horseController);
            }
        }

        public void SpawnCharacterOnHorse(BaseController aCharacterToSpawn, int aTargetWagonIndex, Action aCallback)
        {
            // Creates one horse on demand when every pooled horse is already out riding.
            if (HorsePool.Count == 0)
                AllocateHorsePool(1);

            Wagon targetWagon = Game.Instance.Logic.Train.Wagons[aTargetWagonIndex];

            HorseController horse = HorsePool[0];
            HorsePool.Remove(horse);

            horse.gameObject.SetActive(true);
            horse.StartHorseAnimation();

            // Hooking the character to the horse makes it move along with the ride.
            aCharacterToSpawn.transform.SetParent(horse.DesperadoHook);
            aCharacterToSpawn.transform.localScale = Vector3.one;
            aCharacterToSpawn.transform.localPosition = Vector3.zero;

            aCharacterToSpawn.AnimationSystem.PlayAnimation(EAnimation.HorseIdle);

            MonoSingleton<SoundManager>.Instance.PlaySound("AMB_Environment_Horse", aGameObjectToAttachSound: horse.gameObject);

            int zAxisSpotIndex = GetAvailableZAxisSpot();
            HorseZAxisSpots[zAxisSpotIndex] = horse;

            // The horse starts 5 units left of the last wagon's bottom-left extreme, so it enters
            // from behind the train.
            float zeroX = Game.Instance.Logic.Train.Wagons[Game.Instance.Logic.Train.LastWagonIndex].BottomLeftExtreme.transform.position.x;
            horse.transform.position = new Vector3(zeroX - 5f, 0, -1 - (Z_AXIS_GAP * zAxisSpotIndex));

            // Stored so the ride back ends at the exact start point.
            Vector3 startingHorsePosition = horse.transform.position;

            Vector3 horseEnd = new Vector3(targetWagon.BottomLeftExtreme.position.x, horse.transform.position.y, horse.transform.position.z);

            aCharacterToSpawn.CharacterVisual.transform.rotation = Quaternion.Euler(Vector3.zero);

            // Rides with a duration argument of 5 to the target wagon's left edge, keeping y and
            // depth.
            horse.MoveTo(horseEnd, 5, delegate
            {
                // Reparenting keeps the world position, so the character stays where it was on the
                // horse.
                aCharacterToSpawn.transform.SetParent(targetWagon.transform, true);
                aCharacterToSpawn.transform.localScale = Vector3.one;

                aCharacterToSpawn.AnimationSystem.PlayAnimation(EAnimation.HorseEnd, aCallback: delegate
                    {
                        aCharacterToSpawn.AnimationSystem.PlayAnimation(EAnimation.Idle);
                    });

                // The 1-second climb to HorseClimbPosition is appended. A 2.25-second wait that
                // opens the doors is joined to it. A 6-second wait that closes the left door is
                // appended after.
                CharacterActionSequence characterActionSequence = new CharacterActionSequence()
                    .Append(aCharacterToSpawn.GetTranslationCharacterAction(targetWagon.HorseClimbPosition.position, 1f, () =>
                    {
                        aCharacterToSpawn.AnimationSystem.PlayAnimation(EAnimation.Move);
                        MonoSingleton<SoundManager>.Instance.PlaySound("SFX_Action_MoveInside");
                        // Only after the climb ends does the character move to the inside back
                        // layer. Only then does it raise the arrival event, face right and call
                        // the caller's callback.
                        aCharacterToSpawn.ChangeCharacterPosition(new CharacterPosition(aTargetWagonIndex, EWagonHeightLayer.Inside, EWagonDepthLayer.Back), 1f, delegate
                        {
                            RaiseOnCharacterArrivedByHorse(aCharacterToSpawn);

                            aCharacterToSpawn.Position.Rotation = ESide.Right;
                            aCallback();
                        });
                    }))
                    .Join(new WaitCharacterAction(2.25f, delegate
                            {
                                Game.Instance.Logic.Train.Wagons[aTargetWagonIndex].OpenDoor(ESide.Left, ESide.Right);
                            }), string.Empty)
                    .Append(new WaitCharacterAction(6, delegate
                    {
                        Game.Instance.Logic.Train.Wagons[aTargetWagonIndex].CloseDoor(ESide.Left);
                    }));


                characterActionSequence.Execute();

                // Starts together with the sequence, so the horse leaves while the character
                // climbs.
                horse.MoveTo(startingHorsePosition, 5f, delegate
                {
                    MonoSingleton<SoundManager>.Instance.StopSound("AMB_Environment_Horse", horse.gameObject);
                    horse.StopHorseAnimation();
                    
                    // The horse returns to the pool and frees its slot only after the ride back,
                    // so it is never reused mid-trip.
                    HorsePool.Add(horse);
                    DeallocateHorseZAxisSpot(horse);
                    horse.gameObject.SetActive(false);
                });
            });
        }

        void DespawnHorse(HorseController horse)
        {
           
        }

        /// <summary>
        /// Returns the lowest empty slot index, or -1 when all slots are taken.
        /// </summary>
        private int GetAvailableZAxisSpot()
        {
            int result = -1;

            for (int i = 0; i < HorseZAxisSpots.Length; i++)
            {
                if (HorseZAxisSpots[i] == null)
                {
                    result = i;
                    break;
                }
            }

            return result;
        }

        /// <summary>
        /// Scans every slot and clears the last one holding this horse; if none holds it, the array
        /// is left unchanged.
        /// </summary>
        private void DeallocateHorseZAxisSpot(HorseController aHorse)
        {
            int indexToDeallocate = -1;

            for (int i = 0; i < HorseZAxisSpots.Length; i++)
            {
                if (HorseZAxisSpots[i] == aHorse)
                {
                    indexToDeallocate = i;
                }
            }

            if (indexToDeallocate != -1)
            {
                HorseZAxisSpots[indexToDeallocate] = null;
            }
        }
   	}
}
