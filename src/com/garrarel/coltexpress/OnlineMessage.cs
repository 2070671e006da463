/*
 * Collects the parameters of one player action and sends them to the online gameplay lobby as a
 * single message. Each Push method appends an ActionParam tagged with an EParamType, with its
 * values stored as ints. SendAction passes the list along with the player's local id and
 * character, then empties it. Every method except Clear does nothing when the game is not online,
 * so no list is built during offline play.
 */
using System;
using System.Collections.Generic;
using RentaBex.PlayReal.ColtExpress.Domain.GameState.Events;
using BelmeZa;

namespace com.garrarel.coltexpress
{
    public class OnlineMessage
    {
        //--Fields--
        private Player m_Player;
        /// <summary>
        /// Keeps the push order, and SendAction passes that order on unchanged; Clear drops an
        /// action that was only partly built.
        /// </summary>
        private List<ActionParam> m_ActionParamList = new List<ActionParam>();

        //--Constructors--
        public OnlineMessage(Player aPlayer)
        {
            m_Player = aPlayer;
        }

        //--Methods--
        public void Clear()
        {
            m_ActionParamList.Clear();
        }

        public void PushNoParam()
        {
            if (MonoSingleton<Game>.Instance.Setup.IsOnline)
            {
                ActionParam param = new ActionParam();
                param.ParamType = (int)EParamType.NONE;
                m_ActionParamList.Add(param);
            }
        }
        public void PushECharacter(ECharacter character)
        {
            if (MonoSingleton<Game>.Instance.Setup.IsOnline)
            {
                ActionParam param = new ActionParam();
                param.ParamType = (int)EParamType.ECHARACTER;
                param.ParamValues.Add((int)character);
                m_ActionParamList.Add(param);
            }
        }
        public void PushELootType(ELootType loot)
        {
            if (MonoSingleton<Game>.Instance.Setup.IsOnline)
            {
                ActionParam param = new ActionParam();
                param.ParamType = (int)EParamType.ELOOT_TYPE;
                param.ParamValues.Add((int)loot);
                m_ActionParamList.Add(param);
            }
        }
        public void PushLootParam(bool isGivingLoot)
        {
            if (MonoSingleton<Game>.Instance.Setup.IsOnline)
            {
                ActionParam param = new ActionParam();
                param.ParamType = (int)EParamType.LOOT_PARAM;
                // Encodes true as 1 and false as 0.
                param.ParamValues.Add(Convert.ToInt32(isGivingLoot));
                m_ActionParamList.Add(param);
            }
        }
        public void PushCharacterPosition(CharacterPosition position)
        {
            if (MonoSingleton<Game>.Instance.Setup.IsOnline)
            {
                ActionParam param = new ActionParam();
                param.ParamType = (int)EParamType.CHARACTER_POSITION;
                // Packs four ints in a fixed order: wagon index, then floor, depth and rotation as
                // enum values.
                param.ParamValues.Add(position.WagonIndex);
                param.ParamValues.Add((int)position.Floor);
                param.ParamValues.Add((int)position.Depth);
                param.ParamValues.Add((int)position.Rotation);
                m_ActionParamList.Add(param);
            }
        }

        public void SendAction()
        {
            if (MonoSingleton<Game>.Instance.Setup.IsOnline)
            {
                MonoSingleton<DoWOnlineManager>.Instance.Lobby.Gameplay.SendPlayedActionMessage(m_Player.PlayerLocalId,
                                                                                                m_Player.Controller.Character,
                                                                                                m_ActionParamList);
                // Emptied only after the send call, so the next action starts from an empty list.
                m_ActionParamList.Clear();
            }
        }
    }
}
