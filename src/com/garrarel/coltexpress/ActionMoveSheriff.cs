using com.garrarel;
using com.garrarel.coltexpress;
using BelmeZa;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace com.garrarel.coltexpress
{
    /// <summary>
    /// Action describing the sheriff move on the train.
    /// The sheriff can move from a wagon to its left or right neighbour, as long as there is one (or that there isn't a bridge between the wagons).
    /// Ones ActionMoveSheriff.GetPossiblesPositions (CharacterPosition sheriffPos) had been called, the possible moves are available.
    /// After that ActionMoveSheriff can be created and executed.
    /// </summary>
    public class ActionMoveSheriff : GameAction
    {
        public ActionMoveSheriff()
            : base()
        {
        }

        /// <summary>
        /// Returns a list of the possible positions that can be chosen after computing all the possible moves
        /// If the sheriff was not moved in the game, sheriffPos can be null
        /// </summary>
        public static List<CharacterPosition> GetPossiblesPositions(CharacterPosition sheriffPos)
        {
            if (sheriffPos == null)
            {
                return new List<CharacterPosition>();
            }

            // A capacity of 2 is enough, because only the left and right neighbours can be chosen.
            List<CharacterPosition> possiblePositions = new List<CharacterPosition>(2);

            int wagonId = sheriffPos.WagonIndex;

            List<int> listIndex = new List<int>();
            // The right neighbour is added first, so when both are valid it comes first in the
            // result.
            listIndex.Add(wagonId + 1);
            listIndex.Add(wagonId - 1);

            for (int myIndex = 0; myIndex < listIndex.Count; ++myIndex)
            {
                if (!CheckValidWagon(wagonId, listIndex[myIndex]) == true)
                {
                    continue;
                }
                // The marshal keeps its floor and depth. Only the wagon index changes.
                possiblePositions.Add(new CharacterPosition(listIndex[myIndex], sheriffPos.Floor, sheriffPos.Depth));
            }

            return possiblePositions;
		}

        private static bool CheckValidWagon(int aStartWagonIndex, int aDestWagonIndex)
        {
            // LastWagonIndex is the highest valid index, so the comparison is > and not >=.
            if (aDestWagonIndex < 0 || aDestWagonIndex > MonoSingleton<Game>.Instance.Logic.Train.LastWagonIndex)
            {	// the destination is outside the train
                return false;
            }

            // This assumes the start index is on the train. A start index off the train is not
            // checked here.
            Wagon currentWagon = MonoSingleton<Game>.Instance.Logic.Train.Wagons[aStartWagonIndex];
            Wagon nextWagon = MonoSingleton<Game>.Instance.Logic.Train.Wagons[aDestWagonIndex];

            // Both wagons must share the same detached state. This is the only thing that blocks a
            // move between two neighbours on the train.
            if(currentWagon.IsDetached != nextWagon.IsDetached)
            {	// can't use the bridge between Convoy and Locomotive
                return false;
            }

            return true;
        }

        public List<CharacterPosition> GetPossiblesPositions()
        {
            if(MonoSingleton<Game>.Instance.Logic.Marshal.Position == null)
            {
                return new List<CharacterPosition>();
            }

            return GetPossiblesPositions(MonoSingleton<Game>.Instance.Logic.Marshal.Position);
        }

        protected override void SetUpAction()
        {
            // The agent's setup starts first, and the camera is framed afterwards. If there is no
            // marshal, only the framing is skipped.
            m_player.Agent.SetupAction(this, delegate()
            {
                WaitAndRaiseSetupCompleted();
            });

            if (m_player.IntelligenceLevel == EPlayerIntelligenceLevel.Human)
            {
                MarshalController marshal = MonoSingleton<Game>.Instance.Logic.Marshal;
                if (marshal == null)
                {
                    return;
                }

                List<int> wagonIds = new List<int>();
                // A human sees the marshal's wagon and its neighbours, clamped to the train ends.
                // Detachment is not taken into account.
                wagonIds.Add(marshal.Position.WagonIndex);
                if(marshal.Position.WagonIndex > 0)
                {
                    wagonIds.Add(marshal.Position.WagonIndex - 1);
                }
                if(marshal.Position.WagonIndex < MonoSingleton<Game>.Instance.Logic.Train.Wagons.Count - 1)
                {
                    wagonIds.Add(marshal.Position.WagonIndex + 1);
                }
                CameraUtils.GameplayCamera.ShowWagonsOnScreen(wagonIds, false, 1);
            }
        }

        private void EndActionExecute()
        {
            List<BaseController> targetCharacters = new List<BaseController>() { m_controller };
            HitCharactersOnFire(targetCharacters, delegate() { RaiseExecuteComplete(); });
        }

        public override void ExecuteAction()
        {
            // The shared camera wait is reset to 1 second before each move. It is set to 0 below
            // only when the camera does not need to move.
            GameAction.CameraWaitTime = 1f;
            CharacterActionSequence charSeqAction = new CharacterActionSequence(EndActionExecute);

            if (MonoSingleton<Game>.Instance.Logic.Marshal == null)
            {	// move failed if the marshal is not in the train
                float waitTime = 1f;
                if (CameraUtils.GameplayCamera.ShowWagonsOnScreen(new List<int>() { m_controller.Position.WagonIndex }, m_controller.Position.IsOnTop, 1))
                {
                    waitTime = 0f;
                }
                charSeqAction.Append(new WaitCharacterAction(waitTime, null, true));

                if (m_controller.Position.Rotation == ESide.Left)
                {
                    charSeqAction.Join(m_controller.GetRotationCharacterAction(ECharacterTransformationType.RotateRight));
                    charSeqAction.Append(m_controller.GetRotationCharacterAction(ECharacterTransformationType.RotateLeft));
                }
                else
                {
                    charSeqAction.Join(m_controller.GetRotationCharacterAction(ECharacterTransformationType.RotateLeft));
                    charSeqAction.Append(m_controller.GetRotationCharacterAction(ECharacterTransformationType.RotateRight));
                }

                // EndActionExecute is the sequence's completion callback, so the effect takes no
                // callback of its own.
                charSeqAction.Append(m_controller.GetShowConfusedFXAction());
                charSeqAction.Join(m_controller.GetAnimationAction(EAnimation.Alert, false));
                charSeqAction.Append(new WaitCharacterAction(0.5f, null, true));
                charSeqAction.Execute();
            }
            else
            {	// move success
                List<int> wagonsToLookAt = new List<int>() {
                    MonoSingleton<Game>.Instance.Logic.Marshal.Position.WagonIndex,
                    Data.TargetPosition.WagonIndex
                };

                // The target gets the marshal's current floor, so the move stays on the same floor
                // whatever the chooser set.
                Data.TargetPosition.Floor = MonoSingleton<Game>.Instance.Logic.Marshal.Position.Floor;
                charSeqAction.Append(new WaitCharacterAction(EActionVariable.CameraWaitTime, null, true));
                charSeqAction.Append(DesperadoController.MoveOfficerSeq(MonoSingleton<Game>.Instance.Logic.Marshal, Data.TargetPosition, ref wagonsToLookAt, false, null, true));

                // Update wagons to look at
                wagonsToLookAt = wagonsToLookAt.Distinct().ToList();

                if (CameraUtils.GameplayCamera.ShowWagonsOnScreen(wagonsToLookAt, MonoSingleton<Game>.Instance.Logic.Marshal.Position.IsOnTop))
                {	// if we are observing the correct wagons and we are not going to move the camera, then we don't need to wait nor that it moves
                    GameAction.CameraWaitTime = 0f;
                }

                charSeqAction.Execute();
            }
        }

        public override string GetActionLogInfo()
        {
            string ret = Data.Owner + " execute action " + Data.ActionType + " to wagon ";
            // -1000 never matches a wagon index, so a null target lists no characters.
            int wagonId = -1000;
            if (Data.TargetPosition == null)
            {
                ret += "null";
            }
            else
            {
                ret += Data.TargetPosition.WagonIndex;
                wagonId = Data.TargetPosition.WagonIndex;
            }
            ret += ". ";

            int charInWagon = 0;
            string charInWagonInfo = string.Empty;
            foreach (BaseController charactInWag in MonoSingleton<Game>.Instance.Logic.Characters)
            {
                // Characters without a position are skipped, so they are never counted as being in
                // the target wagon.
                if (charactInWag.Position == null)
                {
                    continue;
                }
                if (charactInWag.Position.WagonIndex == wagonId)
                {
                    charInWagonInfo += charactInWag.Character + "  ";
                    ++charInWagon;
                }
            }
            if (charInWagon == 0)
            {
                ret += " There is no character in target wagon";
            }
            else if (charInWagon == 1)
            {
                ret += charInWagonInfo + " is in target wagon";
            }
            else
            {
                ret += charInWagonInfo + " are in target wagon";
            }

            return ret;
        }
    }
}
