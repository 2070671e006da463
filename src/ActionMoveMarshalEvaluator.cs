/*
 * Predicts and picks moves of the Marshal for the AI. EvaluatePossiblesStates branches the
 * predicted game state once per reachable Marshal position, scoring each candidate with the
 * MarshalPosition condition set through ProcessTargets. On each branch it applies the move's side
 * effects: characters inside the Marshal's new wagon go up to its roof, and that wagon's fire is
 * put out. SetupActionWithBestMove makes the live choice from the same candidates by weighted
 * random pick, stores it on the ActionData and pushes it to the agent's online message.
 */
using UnityEngine;
using System.Collections.Generic;
using com.garrarel.coltexpress;

public class ActionMoveMarshalEvaluator : BaseActionEvaluator
{
    public ActionMoveMarshalEvaluator()
    {

    }

    public override List<AIGameState> EvaluatePossiblesStates(ECharacter executor, AIGameState predicate, AICondition[][] conditions)
    {
        List<AIGameState> possibleStates = new List<AIGameState>();
        // With no Marshal on the board the action changes nothing, so a single copy with
        // probability 1 is the only outcome.
        if (predicate.MarshallPos == null)
        {
            AIGameState ret = new AIGameState();
            ret.Copy(predicate);
            ret.Probability = 1;
            ret.SetCombinedProbability(predicate);
            possibleStates.Add(ret);
            return possibleStates;
        }

        List<CharacterPosition> possibleMoves = ActionMoveSheriff.GetPossiblesPositions(predicate.MarshallPos);
        string message = string.Empty;
        float[] moveIntrestFactors = ProcessTargets<CharacterPosition>(possibleMoves, executor, predicate, conditions[(int)Conditions.MarshalPosition], false, ref message);
        // The loop indexes possibleMoves with the factor index, so it relies on ProcessTargets
        // returning one factor per candidate, in the same order.
        for (int iTarget = 0; iTarget < moveIntrestFactors.Length; ++iTarget)
        {
            AIGameState nextState = new AIGameState();
            nextState.Copy(predicate);
            nextState.Probability = moveIntrestFactors[iTarget];
            nextState.SetCombinedProbability(predicate);
            nextState.MarshallPos = (CharacterPosition)possibleMoves[iTarget].Clone();
            // Side effects use the new wagon index, so they must run after MarshallPos is set. For
            // example, a move to wagon 3 lifts every character inside wagon 3 to its roof and
            // clears any fire in wagon 3.
            MoveAllCharacterToRoof(nextState, nextState.MarshallPos.WagonIndex);
            ExtinguishFire(nextState, nextState.MarshallPos.WagonIndex);
            possibleStates.Add(nextState);
        }

        return possibleStates;
    }

    private void MoveAllCharacterToRoof(AIGameState predicate, int wagonIndex)
    {
        foreach (KeyValuePair<ECharacter, CharacterPosition> character in predicate.CharacterPositions)
        {
            if (character.Value == null)
                continue;

            // Only the Floor of the existing position object is changed, not the dictionary entry,
            // so the foreach over CharacterPositions stays valid.
            if ((character.Value.WagonIndex == wagonIndex) && (character.Value.Floor == EWagonHeightLayer.Inside))
                predicate.CharacterPositions[character.Key].Floor = EWagonHeightLayer.Roof;
        }
    }

    private void ExtinguishFire(AIGameState predicate, int wagonIndex)
    {
        if (predicate.WagonOnFire.Contains(wagonIndex))
            predicate.WagonOnFire.Remove(wagonIndex);
    }

    public override void SetupActionWithBestMove(AIGameState currentGameState, AICondition[][] conditions, ActionData data)
    {
        List<CharacterPosition> possibleMove = ActionMoveSheriff.GetPossiblesPositions(currentGameState.MarshallPos);
        AgentEntity agent = Game.Instance.Logic.GetPlayerWithCharacter(data.Owner, false).Agent;
        // With no candidate move, the agent still gets a message with no parameter, and
        // TargetPosition is left untouched.
        if (possibleMove.Count == 0)
        {
            agent.OnlineMessage.PushNoParam();
            return;
        }

        string message = string.Empty;
        float[] towagonFactors = ProcessTargets<CharacterPosition>(possibleMove, data.Owner, currentGameState, conditions[(int)Conditions.MarshalPosition], true, ref message);
        CharacterPosition towagon = GetRandomTarget<CharacterPosition>(possibleMove, towagonFactors, ref message);
        Debug.Log(message);
        data.TargetPosition = towagon;
        agent.OnlineMessage.PushCharacterPosition(towagon);
    }

    protected override string GetActionName()
    {
        return "MoveMarshall";
    }
}
