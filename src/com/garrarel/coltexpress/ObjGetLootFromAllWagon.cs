/*
 * Tracks a story objective in which one character's player must gain loot while standing in each
 * train wagon. Each loot event marks the player's current wagon in a per-wagon flag array, and
 * success is reported once every counted wagon is marked. With a round target, the first round
 * beginning after it settles success or failure.
 */
using BelmeZa;
using System.Collections.Generic;
using System.Linq;
using com.garrarel.coltexpress.templates.Story;

namespace com.garrarel.coltexpress
{
    public class ObjGetLootFromAllWagon:StoryObjective
    {
        private Player m_TargetPlayer;
        private int m_RoundIndex;
        /// <summary>
        /// One flag per wagon, sized from the train at construction; index 0 is left out of the
        /// check unless m_includeLocomotive is set.
        /// </summary>
        private bool[] TrainLooted;
        private bool m_includeLocomotive;

        public ObjGetLootFromAllWagon(templates.Story.Objective def) : base(def)
        {
            m_TargetPlayer = Game.Instance.Logic.GetPlayerWithCharacter((ECharacter)def.targetCharacter, false);
            TrainLooted = new bool[Game.Instance.Logic.Train.Wagons.Count];

            // -1 means no round limit; otherwise intTargets[0] is the last round allowed.
            m_RoundIndex = -1;
            if (def.intTargets.Count > 0)
            {
                m_RoundIndex = def.intTargets[0];
            }
        }

        protected override EObjectiveStatus EvaluateForCompletion()
        {
            return AreAllLootsGained() ? EObjectiveStatus.Success : EObjectiveStatus.Failed;
        }

        private bool AreAllLootsGained()
        {
            IEnumerable<bool> query = TrainLooted;
            if (!m_includeLocomotive)
            {
                // With 4 wagons, only flags 1 to 3 must then be true.
                query = query.Skip(1);
            }
            return query.All(t => t);
        }

        protected override void OnRoundBegin(Round round)
        {
            // Settles once the current round index passes the target: target 2 settles when round
            // 3 begins.
            if (m_RoundIndex != -1 && m_RoundIndex < Game.Instance.Logic.CurrentRoundIndex)
            {
                Status = AreAllLootsGained() ? EObjectiveStatus.Success : EObjectiveStatus.Failed;
                RaisedOnObjectiveCompleted();
            }
        }

        protected override void RegisterEvents()
        {
            m_TargetPlayer.OnLootGained += OnLootGainedHandler;
        }

        protected override void UnregisterEvents()
        {
            m_TargetPlayer.OnLootGained -= OnLootGainedHandler;
        }

        private void OnLootGainedHandler(Player aPlayer, LootData aLootData)
        {
            // Marks the wagon the player stands in, whatever the loot is.
            TrainLooted[m_TargetPlayer.Controller.Position.WagonIndex] = true;
            if (AreAllLootsGained())
            {
                Status = EObjectiveStatus.Success;
                RaisedOnObjectiveCompleted();
            }
        }
    }
}
