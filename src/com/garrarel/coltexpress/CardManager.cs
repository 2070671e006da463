/*
 * Singleton that creates action card objects from one prefab. Each card gets the material that
 * MaterialActionMap gives for its owner and action type, and every card it creates is kept in a
 * per-owner registry. Lookups by card id or by GameObject go through that registry, and new ids
 * are derived from the last card of the same owner and type. Destroying a card removes it from the
 * registry, disposes its action material resource and destroys its object.
 */
using System.Collections.Generic;
using System.Linq;
using System;
using BelmeZa;
using UnityEngine;
using com.garrarel.coltexpress.templates.Card;

namespace com.garrarel.coltexpress
{
	public class CardManager : MonoSingleton<CardManager>
	{
		[Serializable]
		public class Character
		{
			public Material material;
		}

		[SerializeField]
		private GameObject m_CardPrefab;

		public GameObject Visual
		{
			get { return m_CardPrefab; }
		}

		private Dictionary< ECharacter, List < ActionCard >> m_instantiatedCards = new Dictionary<ECharacter, List<ActionCard>>();
		/// <summary>
		/// Returns null for an empty CardID or an owner with no cards; otherwise it returns the
		/// first registered card of that owner with the same CardID, or null.
		/// </summary>
		public ActionCard GetCard(ActionData data)
		{
			if(string.IsNullOrEmpty( data.CardID ))
			{
				return null;
			}

			if(!m_instantiatedCards.ContainsKey( data.Owner ))
			{
				return null;
			}

			ActionCard card = m_instantiatedCards[ data.Owner ].Find( delegate (ActionCard x) {	return x.ActionData.CardID == data.CardID;});
			return card;
		}

		/// <summary>
		/// Searches each owner's list in turn and returns the first card whose Visual is this
		/// object.
		/// </summary>
		public ActionCard GetCard( GameObject cardObject )
		{
			foreach ( ECharacter character in m_instantiatedCards.Keys)
			{
				ActionCard card = GetCard( cardObject, character );
				if( card != null )
				{
					return card;
				}
			}

			return null;
		}
		public ActionCard GetCard(GameObject cardObject, ECharacter character )
		{
			if(!m_instantiatedCards.ContainsKey( character ))
			{
				return null;
			}
			ActionCard card = m_instantiatedCards[ character ].Find( delegate (ActionCard x) {	return x.Visual == cardObject;});
			return card;
		}

		/// <summary>
		/// Replaces slot 0 of the renderer's shared material array with the mapped material and
		/// places the object at y = -10000. It then registers the new card under its owner before
		/// returning the card's data.
		/// </summary>
		public ActionData CreateActionCard(ECharacter  characterId, EActionType actionType)
		{
			GameObject obj = GameObject.Instantiate( Visual ) as GameObject;
			Material mat = MonoSingleton<CardManager>.Instance.GetCardMaterial( characterId, actionType);
			Renderer m_Renderer = obj.GetComponent<Renderer> ();
			int len = m_Renderer.sharedMaterials .Length;
			Material[] materials = m_Renderer.sharedMaterials;
			materials[0] = mat;
			m_Renderer.sharedMaterials = materials;

			obj.transform.position = new Vector3( 0f, -10000f, 0f );
			ActionCard newActionCard = new ActionCard( obj, characterId, actionType, GetLastIdForCard( characterId, actionType), false );

			if(!m_instantiatedCards.ContainsKey( characterId ) )
			{
				m_instantiatedCards.Add ( characterId, new List<ActionCard>() );
			}

			m_instantiatedCards[ characterId ].Add( newActionCard );
			return newActionCard.ActionData;
		}
			
		/// <summary>
		/// Unlike CreateActionCard, each card gets its own instantiated copy of the material, and
		/// its PS_SpiritCard child is deactivated.
		/// </summary>
		public List<ActionData> CreateActionCardFromTemplate( TCard aCardTemplate, int numberToCreate = 1)
		{
			List<ActionData> listActionData = new List<ActionData> ();

			for (int i = 0; i < numberToCreate; i++) {
				GameObject obj = GameObject.Instantiate (Visual) as GameObject;
				Material mat = GameObject.Instantiate (MonoSingleton<CardManager>.Instance.GetCardMaterial ((ECharacter)aCardTemplate.character, (EActionType)aCardTemplate.actionType)) as Material;

				Renderer m_Renderer = obj.GetComponent<Renderer> ();
				int len = m_Renderer.sharedMaterials.Length;
				Material[] materials = m_Renderer.sharedMaterials;
				materials [0] = mat;
				m_Renderer.sharedMaterials = materials;

				obj.transform.position = new Vector3 (0f, -10000f, 0f);
				string spiritAddon = "PS_SpiritCard";
				( obj.transform.FindChild( spiritAddon ) ).gameObject.SetActive (false);

				ActionCard newActionCard = new ActionCard (obj, (ECharacter)aCardTemplate.character, (EActionType)aCardTemplate.actionType, GetLastIdForCard ((ECharacter)aCardTemplate.character, (EActionType)aCardTemplate.actionType), false);

				if (!m_instantiatedCards.ContainsKey ((ECharacter)aCardTemplate.character)) {
					m_instantiatedCards.Add ((ECharacter)aCardTemplate.character, new List<ActionCard> ());
				}

				m_instantiatedCards [(ECharacter)aCardTemplate.character].Add (newActionCard);
				listActionData.Add (newActionCard.ActionData);
			}

			return listActionData;
		}

		/// <summary>
		/// Returns false and changes nothing when GetCard cannot resolve the card. Otherwise it
		/// disposes the material resource of the first MaterialActionMap entry with this action
		/// type, then destroys the card's object.
		/// </summary>
		public bool DestroyCard( ActionData card )
		{
			ActionCard actionCard = GetCard( card );
			if( actionCard == null )
			{
				return false;
			}

			m_instantiatedCards[ card.Owner ].Remove( actionCard );
			for( int i = 0; i < MaterialActionMap.Value[card.Owner].Actions.Count; i++ )
			{
				if( card.ActionType == MaterialActionMap.Value[card.Owner].Actions[ i ].ActionId)
				{
					MaterialActionMap.Value[card.Owner].Actions[ i ].ActionMaterial.Dispose();
					break;
				}
			}

			if( actionCard.Visual != null )
			{
				UnityEngine.Object.Destroy( actionCard.Visual );
			}
			return true;
		}

		/// <summary>
		/// Walks the owner's list from the end to find the newest card of this type, then parses
		/// the text after the last underscore in its CardID and adds 1. For example, a last id
		/// ending in _3 gives 4. With no such card it returns 0.
		/// </summary>
		private int GetLastIdForCard( ECharacter characterId, EActionType actionType)
		{
			if(! m_instantiatedCards.ContainsKey(characterId))
			{
				return 0;
			}

			List< ActionCard > cards = m_instantiatedCards[ characterId ];
			for( int i = cards.Count - 1; i >= 0; i-- )
			{
				if( cards[ i ].ActionData.ActionType == actionType )
				{
					string numberAsString = cards[ i ].ActionData.CardID.Split( '_' ).Last();
					return int.Parse( numberAsString ) + 1;
				}
			}

			return 0;
		}

		/// <summary>
		/// Linear search of the owner's entries that returns the first matching material, or null.
		/// </summary>
		public Material GetCardMaterial(ECharacter characterId, EActionType actionType)
		{
			for( int i=0; i < MaterialActionMap.Value[characterId].Actions.Count; i++ )
			{
				if( MaterialActionMap.Value[characterId].Actions[ i ].ActionId == actionType )
				{
					return ( MaterialActionMap.Value[characterId].Actions[ i ].ActionMaterial.target ) as Material ;
				}
			}

			return null;
		}

		/// <summary>
		/// Builds one owner's deck from every mapped action type except None and Bullet, each
		/// repeated as many times as DeckConfig gives for it.
		/// </summary>
		public List<ActionData> CreateDeck(ECharacter characterId)
		{
			List< ActionData > newDeck = new List<ActionData>();
			for( int i=0; i < MaterialActionMap.Value[characterId].Actions.Count; i++ )
			{
				if( MaterialActionMap.Value[characterId].Actions[ i ].ActionId == EActionType.None)
				{
					continue;
				}

				if( MaterialActionMap.Value[characterId].Actions[ i ].ActionId == EActionType.Bullet)
				{
					continue;
				}

				int numberOfCard = ApplicationManager.Instance.Configuration.DeckConfig.GetQuantity( MaterialActionMap.Value[characterId].Actions[ i ].ActionId );

				for( int j = 0; j < numberOfCard; j++ )
				{
					newDeck.Add( CreateActionCard( characterId, MaterialActionMap.Value[characterId].Actions[ i ].ActionId ) );
				}
			}

			return newDeck;
		}

		public Material GetCharacterMaterial(ECharacter characterId)
		{
			return MaterialCharacterMap.Value[characterId].Material;
		}

		protected override void Init()
		{
		}

		public void DestroyAllCards()
		{
			// Walks enum values from 0 up to the count of names, so it covers only keys in that
			// range. The final Clear drops any other keys without destroying their cards.
			for( int i=0; i < Enum.GetNames(typeof(ECharacter)).Length ; i++ )
			{
				if( m_instantiatedCards.ContainsKey( (ECharacter)i ))
				{
					// Caps the loop at 10000 passes. If DestroyCard cannot find the first card, it
					// returns false and the card stays at index 0, which would otherwise repeat
					// forever.
					int safeKey = 10000;

					while( m_instantiatedCards[ (ECharacter) i ].Count > 0 && safeKey > 0)
					{
						--safeKey;
						DestroyCard( m_instantiatedCards[ (ECharacter) i ][ 0 ].ActionData );
					}
					m_instantiatedCards[ (ECharacter) i ].Clear();
				}
			}

			m_instantiatedCards.Clear();
		}
	}
}
