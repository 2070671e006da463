/*
 * Predicts and picks character moves for the AI. EvaluatePossiblesStates creates one state per
 * reachable position, weighted by the Position condition set, and moves the executor there;
 * landing on the Marshal's spot sends it to the roof instead. SetupActionWithBestMove scores the
 * same candidates, draws one by weighted random pick, stores it in TargetPosition and pushes it to
 * the agent.
 */
using UnityEngine;
using System.Collections.Generic;

namespace com.garrarel.coltexpress
{
    public class ActionMoveEvaluator : BaseActionEvaluator
    {
        public ActionMoveEvaluator()
        {

        }

        public override List<AIGameState> EvaluatePossiblesStates(ECharacter executor, AIGameState predicate, AICondition[][] conditions)
        {
            List<CharacterPosition> possibleMoves = ActionMove.GetPossiblePositions(predicate.CharacterPositions[executor]);
            if (possibleMoves.Count == 0)
            {
                // No move possible, just duplicate the current state
                AIGameState ret = new AIGameState();
                ret.Copy(predicate);
                return (new List<AIGameState>() { ret });
            }

            List<AIGameState> possibleStates = new List<AIGameState>();
            string message = string.Empty;
            float[] moveIntrestFactors = ProcessTargets<CharacterPosition>(possibleMoves, executor, predicate, conditions[(int)Conditions.Position], false, ref message);
            // Factors are read by index against possibleMoves, so both must have the same length
            // and order.
            for (int iTarget = 0; iTarget < moveIntrestFactors.Length; ++iTarget)
            {
                AIGameState nextState = new AIGameState();
                nextState.Copy(predicate);
                nextState.Probability = moveIntrestFactors[iTarget];
                nextState.SetCombinedProbability(predicate);
                nextState.CharacterPositions[executor] = (CharacterPosition)possibleMoves[iTarget].Clone();

                // Both floor and wagon must match. Moving inside wagon 2 while the Marshal is
                // inside wagon 2 places the executor on the roof of wagon 2, but moving onto that
                // roof is left as is.
                if (nextState.MarshallPos != null
                        && nextState.MarshallPos.Floor == possibleMoves[iTarget].Floor
                        && nextState.MarshallPos.WagonIndex == possibleMoves[iTarget].WagonIndex)
                {
                    nextState.CharacterPositions[executor].Floor = EWagonHeightLayer.Roof;
                }
                possibleStates.Add(nextState);
            }

            return possibleStates;
        }

        public override void SetupActionWithBestMove(AIGameState currentGameState, AICondition[][] conditions, ActionData data)
        {
            List<CharacterPosition> possibleMove = ActionMove.GetPossiblePositions(currentGameState.CharacterPositions[data.Owner]);
            AgentEntity agent = Game.Instance.Logic.GetPlayerWithCharacter(data.Owner,false).Agent;
            if (possibleMove.Count == 0)
            {
                // With no candidate, TargetPosition is cleared to null before the parameterless
                // message is sent.
                data.TargetPosition = null;
                agent.OnlineMessage.PushNoParam();
                return;
            }

            string message = string.Empty;
            float[] towagonFactors = ProcessTargets<CharacterPosition>(possibleMove, data.Owner, currentGameState, conditions[(int)Conditions.Position], true, ref message);
            CharacterPosition towagon = GetRandomTarget<CharacterPosition>(possibleMove, towagonFactors, ref message);
            Debug.Log(message);
            data.TargetPosition = towagon;
            agent.OnlineMessage.PushCharacterPosition(towagon);
        }

        protected override string GetActionName()
        {
            return "Move";
        }
    }
}
