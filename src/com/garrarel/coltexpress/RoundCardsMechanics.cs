/*
 * Sorts the round card templates allowed in classic mode into three pools (two to four players,
 * five to six players, and final rounds) and draws random cards from them. Initialize subscribes
 * to template updates and fills the pools at once. Each successful update rebuilds the pools, and
 * Finalize unsubscribes and empties them. Random draws for normal rounds reject cards that were
 * already used or that belong to a game variant.
 */
using com.garrarel.coltexpress;
using com.garrarel.coltexpress.templates;
using com.garrarel.coltexpress.templates.Rounds;
using BelmeZa;
using System;
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

namespace com.garrarel.coltexpress
{
	public class RoundCardsMechanics
	{
		public float CardOffset = 0.8f;
		[SerializeField] private GameObject m_RoundPrefab;

		private bool m_Initialized;

		private List<TRound> m_RoundPlayers_234 = new List<TRound>();
		private List<TRound> m_RoundPlayers_56 = new List<TRound>();
		private List<TRound> m_RoundPlayers_End = new List<TRound>();



	    public void Initialize()
		{
			// The flag stops a second call from subscribing the handler twice.
			if (!m_Initialized)
			{
				MonoSingleton<TemplateManager>.Instance.OnTemplateFilesUpdated += OnTemplatesUpdated;

				// Passing Success fills the pools right away, without waiting for an update.
				OnTemplatesUpdated(ETemplateErrorCode.Success);

				m_Initialized = true;
			}
	    }

		public void Finalize()
		{
			if (m_Initialized)
			{
				MonoSingleton<TemplateManager>.Instance.OnTemplateFilesUpdated -= OnTemplatesUpdated;

				m_RoundPlayers_End.Clear();
				m_RoundPlayers_56.Clear();
				m_RoundPlayers_234.Clear();
				m_Initialized = false;
			}
	    }

		protected void OnDestroy()
		{
			if (MonoSingleton<TemplateManager>.IsInstantiated)
			{
				MonoSingleton<TemplateManager>.Instance.OnTemplateFilesUpdated -= OnTemplatesUpdated;
			}
		}

		/// <summary>
		/// The default argument is UpdateFailed, so a call with no argument changes nothing. Only
		/// Success or UpdateComplete rebuild the pools, using the allowed list from the first
		/// TGameSettings template. Card types outside the three cases are dropped.
		/// </summary>
		private void OnTemplatesUpdated(ETemplateErrorCode aErrorCode = ETemplateErrorCode.UpdateFailed)
		{
	        if (aErrorCode == ETemplateErrorCode.Success || aErrorCode == ETemplateErrorCode.UpdateComplete)
	        {
	            // Get all the templates of the type GameRuleSetting list
	            List<string> roundTemplates = MonoSingleton<TemplateManager>.Instance.GetTemplateListByType<TGameSettings>()[0].classicModeAllowedRoundCards;

	            // convert to a good list
	            List<TRound> templates = roundTemplates.Select((string t) =>
	            {
	                return MonoSingleton<TemplateManager>.Instance.GetTemplate<TRound>(t);
	            }).ToList();

	            m_RoundPlayers_End.Clear();
	            m_RoundPlayers_56.Clear();
	            m_RoundPlayers_234.Clear();

	            int templatesCount = templates.Count;
	            for (int i = 0; i < templatesCount; i++)
	            {
	                switch ((ERoundCardType)templates[i].type)
	                {
	                    case ERoundCardType.FiveToSix:
	                        m_RoundPlayers_56.Add(templates[i]);
	                        break;
	                    case ERoundCardType.Stop:
	                        m_RoundPlayers_End.Add(templates[i]);
	                        break;
	                    case ERoundCardType.TwoToFour:
	                        m_RoundPlayers_234.Add(templates[i]);
	                        break;
	                }
	            }
	        }
	    }

	    public List<TRound> GetRoundPlayerWithVariantType(int playerCount, EGameVariantType aVariantType)
		{
			// Fewer than five players uses the two-to-four pool, and any other count uses the
			// five-to-six pool. The result holds only cards whose variant matches.
			List<TRound> rounds = playerCount < 5 ? m_RoundPlayers_234 : m_RoundPlayers_56;
			return rounds.FindAll(r =>
			{
				return r.gameVariantType == (int)aVariantType;
			});
		}

		public TRound GetRoundPlayer(int playerCount, bool endRound, List<TRound> aAlreadyUsedRounds)
		{
			// An end round draws from the final pool whatever the player count.
			if (endRound)
			{
				return GetRoundPlayerEnd();
			}else if (playerCount < 5)
			{
				return GetRandomRoundPlayer234(aAlreadyUsedRounds);
			}
			else
			{
				return GetRandomRoundPlayer56(aAlreadyUsedRounds);
			}
		}

		/// <summary>
		/// A given index is tried first. If that card was used or has a variant, the method retries
		/// with a fresh random index until a card is accepted.
		/// </summary>
		private TRound GetRandomRoundPlayer234(List<TRound> aAlreadyUsedRounds, int index = -1)
		{
			if (index == -1)
			{
				index = RandomUtils.NextInt(0, m_RoundPlayers_234.Count);
			}

			if (aAlreadyUsedRounds.Contains(m_RoundPlayers_234[index]) || m_RoundPlayers_234[index].gameVariantType != (int) EGameVariantType.None)
			{
				return GetRandomRoundPlayer234(aAlreadyUsedRounds);
			}
			return m_RoundPlayers_234[index];
		}

		private TRound GetRandomRoundPlayer56(List<TRound> aAlreadyUsedRounds, int index = -1)
		{
			if (index == -1)
			{
				index = RandomUtils.NextInt(0, m_RoundPlayers_56.Count);
			}

			if (aAlreadyUsedRounds.Contains(m_RoundPlayers_56[index]) || m_RoundPlayers_56[index].gameVariantType != (int)EGameVariantType.None)
			{
				return GetRandomRoundPlayer56(aAlreadyUsedRounds);
			}
			return m_RoundPlayers_56[index];
		}

		/// <summary>
		/// With -1 a random final card is drawn. Any other value is used directly as the index.
		/// </summary>
		public TRound GetRoundPlayerEnd(int index = -1)
		{
			if (index == -1)
			{
				index = RandomUtils.NextInt(0, m_RoundPlayers_End.Count);
			}
			return m_RoundPlayers_End[index];
		}
	}
}
