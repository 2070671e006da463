/*
 * Creates and manages the set of player portraits in the top HUD and maps each player to its
 * portrait. A coroutine instantiates one portrait per player from a resource prefab, names it and
 * initialises it. The other methods pass per-player actions through Portraits: sibling order by
 * first player, the first-player marker, visibility, focus, timers and loot refresh.
 * CreateCharacterPortraits must have run first, since Portraits is only assigned there.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using BelmeZa;

namespace com.garrarel.coltexpress
{
	public class HUDCharacterPortraits : MonoBehaviour
	{
		const string PORTRAIT_PREFAB_PATH = "Prefabs/UI/HudTop/CharacterPortrait";

		#region Inspector Fields
		#endregion

		#region Private Fields
		/// <summary>
		/// Portrait showing the first-player marker, so the marker can be cleared when another
		/// player becomes first.
		/// </summary>
		private HUDCharacterPortrait m_LastPlayerToBeFirst = null;
		#endregion
		
		#region Public Fields
		public float m_TransitionDuration = 1.0f;
		#endregion

		#region Properties
		/// <summary>
		/// Player-to-portrait map, replaced on each call to CreateCharacterPortraits.
		/// </summary>
		public Dictionary<Player, HUDCharacterPortrait> Portraits
		{
			get;
			private set;
		}
		#endregion

		#region Public Methods
		public IEnumerator CreateCharacterPortraits(List<PlayerEntity> playersToCreate)
		{
			Debug.Log("HUDCharacterPortraits::CreateCharacterPortraits " + playersToCreate.Count);

			// Remove previous portraits if present
			foreach (Transform trans in gameObject.transform)
			{
				// Old children are destroyed before new portraits are added; Unity's Destroy takes
				// effect at the end of the frame.
				Object.Destroy(trans.gameObject);
			}

			List<PlayerEntity> players = MonoSingleton<Game>.Instance.Logic.Players;
			Portraits = new Dictionary<Player, HUDCharacterPortrait>(players.Count);
			for(int i = 0; i < playersToCreate.Count; i++)
			{
				PlayerEntity playerData = playersToCreate[i];
				HUDCharacterPortrait portrait = ((GameObject)GameObject.Instantiate(RData.FromPath(PORTRAIT_PREFAB_PATH, typeof(GameObject)).target)).GetComponent<HUDCharacterPortrait>();
				portrait.gameObject.transform.SetParent(transform);
				portrait.gameObject.transform.SetAsLastSibling();
				portrait.transform.localScale = Vector3.one;
				Portraits.Add(playerData, portrait);
				
				// Waits a frame after parenting before resetting z and setting up the portrait, so
				// one portrait is built per frame.
				yield return new WaitForEndOfFrame ();
				
				RectTransform rectTrans = portrait.GetComponent<RectTransform>();
				portrait.GetComponent<RectTransform>().anchoredPosition3D = new Vector3(rectTrans.anchoredPosition3D.x, rectTrans.anchoredPosition3D.y, 0.0f);
				
				portrait.SetCharacter(playerData.Data.Character);
				
				string playerName = LocalizationUtil.LocalizeCharacterName(playerData.Data.Character);
				if (MonoSingleton<Game>.Instance.Setup.IsOnline)
				{
					// Online, a human player takes the connected account's name and any other
					// player the online name for its character; offline the localized character
					// name is kept.
					if (playerData.IntelligenceLevel == EPlayerIntelligenceLevel.Human && MonoSingleton<DoWOnlineManager>.Instance.PlayerIsConnected)
					{
						playerName = MonoSingleton<DoWOnlineManager>.Instance.Persistence.ConnectedPlayer.name;
					}
					else
					{
						playerName = MonoSingleton<Game>.Instance.Setup.DowPlayers[playerData.Data.Character].name;
					}
				}
				portrait.SetPlayerName(playerName);
				
		        // Wealth is shown only on the portrait of the locally selected character.
		        portrait.Initialize(playerData, playerData.Data.Character == MonoSingleton<Game>.Instance.Setup.SelectedCharacter);
				
			}
			yield return new WaitForEndOfFrame ();
		}

		public void ReorderPlayerPortraits(int aFirstPlayerInList, bool aReorder)
		{
		    if (aReorder)
		    {
		        //Reorder from index
		        PlayerEntity playerEntity = MonoSingleton<Game>.Instance.Logic.Players[aFirstPlayerInList];
                // Siblings are moved to the end in turn order starting from the first player,
                // wrapping past the end; e.g. with four players and first player 2 the order
                // becomes 2, 3, 0, 1.
                Portraits[playerEntity].gameObject.transform.SetAsLastSibling();
                int nextPlayerIndex = aFirstPlayerInList + 1;

		        if (nextPlayerIndex >= MonoSingleton<Game>.Instance.Logic.Players.Count)
		        {
		            nextPlayerIndex = 0;
		        }

                while (nextPlayerIndex != aFirstPlayerInList)
		        {
		            playerEntity = MonoSingleton<Game>.Instance.Logic.Players[nextPlayerIndex];
                    Portraits[playerEntity].gameObject.transform.SetAsLastSibling();
                    nextPlayerIndex++;

		            if (nextPlayerIndex >= MonoSingleton<Game>.Instance.Logic.Players.Count)
		            {
		                nextPlayerIndex = 0;
		            }
		        }
            }

			//Assign starting player
			for(int j = 0; j < MonoSingleton<Game>.Instance.Logic.Players.Count; j++)
			{
				// The marker moves only when the index is inside the player list; otherwise
				// nothing changes.
				if (j == aFirstPlayerInList)
				{
					PlayerEntity playerDat = MonoSingleton<Game>.Instance.Logic.Players[j];
					if(m_LastPlayerToBeFirst != null)
					{
						m_LastPlayerToBeFirst.SetAsStartingPlayer(false);
					}
                    Portraits[playerDat].SetAsStartingPlayer(true);
					m_LastPlayerToBeFirst = Portraits[playerDat];
					break;
				}
			}
		}

		public void ActivateActivePlayerPortraits()
		{
			foreach(KeyValuePair<Player, HUDCharacterPortrait> kvp in Portraits)
			{
				// Portraits of players no longer in the game's player list are hidden, then all
				// loot displays are forced to refresh.
				if(MonoSingleton<Game>.Instance.Logic.Players.Contains((PlayerEntity)kvp.Key))
				{
					kvp.Value.gameObject.SetActive(true);
				}
				else
				{
					kvp.Value.gameObject.SetActive(false);
				}
			}

			UpdateAllHUDPortraitLoots();
		}

		public void Remove(Player aPlayer)
		{
			// aPlayer must be a key in Portraits; the portrait object is destroyed only when the
			// removal from the map succeeds.
			HUDCharacterPortrait removedCharacterPortait = Portraits[aPlayer];

			if (Portraits.Remove(aPlayer))
			{
				Object.Destroy(removedCharacterPortait.gameObject);
			}
		}

		public void SetFocus(Player aPlayer, bool focusPlayer = true)
		{
			foreach(KeyValuePair<Player, HUDCharacterPortrait> kvp in Portraits)
			{
				// Every portrait gets a focus call, so a newly focused player makes the previous
				// one unfocus in the same pass.
				kvp.Value.SetFocus((focusPlayer && kvp.Key == aPlayer), m_TransitionDuration);
			}
		}

		public void StartTimer(Player aPlayer)
		{
			foreach(KeyValuePair<Player, HUDCharacterPortrait> kvp in Portraits)
			{
				// Only the first portrait found for the player starts its timer; the others are
				// not touched.
				if (kvp.Key == aPlayer)
				{
					kvp.Value.StartTimerAnimation();
					break;
				}
			}
		}

		public void EndAllTimer()
		{
			foreach(KeyValuePair<Player, HUDCharacterPortrait> kvp in Portraits)
			{
				kvp.Value.EndTimerAnimation();
			}
		}

        public void UpdateAllHUDPortraitLoots()
        {
            foreach(KeyValuePair<Player, HUDCharacterPortrait> kvp in Portraits)
            {
                kvp.Value.UpdateLootAmounts(kvp.Key, true);
            }
        }

		#endregion
	}
}
