/*
 * Wraps a round template and turns its named end-of-round event into a GameAction. The event name
 * is resolved through TemplateManager into a TRoundEvent, and an empty name or an unknown template
 * means no event.
 */
using System;
using System.Collections.Generic;
using BelmeZa;
using com.garrarel.coltexpress.templates.Rounds;
using UnityEngine;

namespace com.garrarel.coltexpress
{
	public class RoundCard
	{
		private TRound m_data;
		private GameObject m_RoundStep;

		public RoundCard( TRound roundData )
		{
			m_data = roundData;
		}

		/// <summary>
		/// Returns ERoundEvent.None when there is no round data, the event name is empty or no
		/// template is found; otherwise it returns the template's end-of-round type.
		/// </summary>
		public ERoundEvent EndOfRoundType
		{
			get
			{
				if( m_data == null || m_data.endOfRoundEvent == string.Empty )
				{
					return ERoundEvent.None;
				}
				TRoundEvent template = MonoSingleton< TemplateManager >.Instance.GetTemplate< TRoundEvent >( m_data.endOfRoundEvent );
				return template == null ? ERoundEvent.None : (ERoundEvent) template.endOfRoundType;
			}
		}

		public TRound RoundData
		{
			get { return m_data; }
		}


		public GameObject Visual
		{
			get
			{
				return m_RoundStep;
			}
			protected set
			{
				m_RoundStep = value;
			}
		}

		public GameAction GetEndOfRoundEvent()
		{
			GameAction roundEventAction = GameAction.GetRoundActionOfType( EndOfRoundType );
			FillEndOfRoundEventData( roundEventAction );
			return roundEventAction;
		}

		public void Highlight(int step)
		{
		}

		/// <summary>
		/// Leaves the action's Data untouched when the data or template is missing or the
		/// end-of-round type is 0. Otherwise both target position fields get the same template
		/// wagon and height with depth Back, and the single target character comes from the
		/// template.
		/// </summary>
		private void FillEndOfRoundEventData( GameAction roundEvent )
		{
			if( m_data == null || m_data.endOfRoundEvent == string.Empty )
			{
				return;
			}

			TRoundEvent template = MonoSingleton< TemplateManager >.Instance.GetTemplate< TRoundEvent >( m_data.endOfRoundEvent );
			if( template == null )
			{
				return;
			}

			if( template.endOfRoundType == 0 )
			{
				return;
			}

			ActionData eventData = new ActionData();
			eventData.Owner = ECharacter.None;
			eventData.TargetLoot = (ELootType)System.Convert.ToInt32( template.loot );
			eventData.TargetCharacterPosition = new CharacterPosition( template.trainPosition.wagonIndex, (EWagonHeightLayer)template.trainPosition.wagonHeight, EWagonDepthLayer.Back ) ;
			eventData.TargetPosition = new CharacterPosition( template.trainPosition.wagonIndex, (EWagonHeightLayer)template.trainPosition.wagonHeight, EWagonDepthLayer.Back ) ;
			eventData.TargetCharacters = new List<ECharacter>() { (ECharacter)template.targetCharacter };

			roundEvent.Data = eventData;
		}
	}
}
