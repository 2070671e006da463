/*
 * Predicts the outcome of a climb for the AI as one branch with probability 1, in which the
 * executor switches between the inside and the roof of its current wagon. A character with no
 * position, or one on the roof of the wagon where the Marshal is, stays where it is. The live
 * action takes no target, so SetupActionWithBestMove only pushes a parameterless message to the
 * agent.
 */
using UnityEngine;
using System.Collections.Generic;

namespace com.garrarel.coltexpress
{
    public class ActionClimbEvaluator : BaseActionEvaluator
    {
        public ActionClimbEvaluator()
        {

        }

        public override List<AIGameState> EvaluatePossiblesStates(ECharacter executor, AIGameState predicate, AICondition[][] conditions)
        {
            List<AIGameState> possibleStates = new List<AIGameState>();
            AIGameState nextState = new AIGameState();
            nextState.Copy(predicate);
            nextState.Probability = 1;
            nextState.SetCombinedProbability(predicate);
            var cPos = nextState.CharacterPositions[executor];
            // Only the wagon index is compared here; the Marshal's floor is not checked.
            bool marshalOnTarget = cPos != null && nextState.MarshallPos != null && nextState.MarshallPos.WagonIndex == cPos.WagonIndex;
            if (cPos == null || (cPos.IsOnTop && marshalOnTarget)) { }
            else if (cPos.IsOnTop)
            {
                cPos.Floor = EWagonHeightLayer.Inside;
            }
            else
            {
                cPos.Floor = EWagonHeightLayer.Roof;
            }
            nextState.CharacterPositions[executor] = cPos;
            possibleStates.Add(nextState);
            return possibleStates;
        }

        public override void SetupActionWithBestMove(AIGameState currentGameState, AICondition[][] conditions, ActionData data)
        {
            Game.Instance.Logic.GetPlayerWithCharacter(data.Owner, false).Agent.OnlineMessage.PushNoParam();
        }

        protected override string GetActionName()
        {
            return "Climb";
        }
    }
}
