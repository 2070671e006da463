/*
 * Fills one row of a server browser list from a GameDetails entry and forwards clicks on that row.
 * SetElement stores the row data and writes the title, player count, and minimum rank and karma
 * labels. It then calls SetKarma, SetOptions and SetVariants, which all read the stored
 * m_GameData, so SetElement must run before any of them and before OnClick. The row title is the
 * name of the first player in the game, and odd list positions flip the outline so neighbouring
 * rows alternate.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using System.Linq;
using TMPro;
using com.zenmerix.async;
using BelmeZa;
using BelmeZa.Extension.Unity;
using com.zenmerix;
using com.garrarel.coltexpress;

public class ServerBrowserElement : MonoBehaviour 
{
    [Header("Label")]
    public TextMeshProUGUI  m_GameTitle;
    public TextMeshProUGUI  m_NbPlayers;
    public TextMeshProUGUI  m_RankLevel;
    public TextMeshProUGUI  m_KarmaLevel;
	[Header("Label")]
	public GameObject		m_FriendsOnline;
	[Header("Options")]
    public GameObject       m_RankedGame;
    public List<GameObject> m_KarmaBarrel;  
    public GameObject       m_RandomCharactere;  
    public GameObject       m_Password;
	[Header("Variants")]
    public GameObject       m_Varaint1;  
    public GameObject       m_Varaint2;
	[Header("Others")]
	public ImageIgloo		m_Outline;
    /// <summary>
    /// Set by SetElement and read by every other method; it stays null until SetElement runs.
    /// </summary>
    private ServerBrowserElementData m_GameData = null;

	/// <summary>
	/// Per-row input supplied by the list owner: the row's position in the list, flags for an
	/// ignored player or a friend being in the game, the game itself and the callback to run on
	/// click.
	/// </summary>
	public class ServerBrowserElementData
	{
        public int          ListPosition;
		public Boolean		HasIgnore			= false;
		public Boolean		HasFriends			= false;
		public Action<GameDetails> ClickAction 	= null;
		public GameDetails Details				= null;		
	}
	
    // ----------------------------------------------
	//	METHODES
	// ----------------------------------------------	
    public void SetElement(ServerBrowserElementData aInfos)
	{
		Debug.Log("ServerBrowserElement::SetElement");
        m_GameData                       = aInfos;
        // First() throws on an empty player list, so a listed game needs at least one player.
        m_GameTitle.text                 = aInfos.Details.players.First().name;
        // Shows current over maximum players; for example, 3 players in a 6-seat game gives "3/6".
        m_NbPlayers.text                 = aInfos.Details.players.Count + "/" + aInfos.Details.configuration.max_players;
		m_RankLevel.text 				 = aInfos.Details.configuration.min_rankscore + "+";
        m_KarmaLevel.text                = aInfos.Details.configuration.min_karma + "+";

        // A row with an ignored player is dimmed to half opacity only when the configuration
        // allows such games to be listed; this needs a CanvasGroup on the same object.
        if (MonoSingleton<ApplicationManager>.Instance.Configuration.ServerBrowserConfig.DisplayGameWithIgnorePlayer && m_GameData.HasIgnore )
        {
             GetComponent<CanvasGroup>().alpha = 0.5f;
        }

		m_FriendsOnline.SetActive(m_GameData.HasFriends);
        SetKarma();
        SetOptions();
        SetVariants();
        // Odd positions flip the outline; for example, positions 0, 1 and 2 give unflipped,
        // flipped, unflipped.
        m_Outline.FlipVertical = aInfos.ListPosition % 2 != 0 ? true : false;
	}

    /// <summary>
    /// Shows at most one karma barrel, the one at index dot count minus one. For example, a count
    /// of 3 activates only index 2, while a count of 0 or one above the list size leaves every
    /// barrel hidden.
    /// </summary>
    private void SetKarma()
    {
        int nbDotToDisplay = MonoSingleton<ApplicationManager>.Instance.Configuration.GameOptionKarmaConfig.GetDotKarma(m_GameData.Details.configuration.min_karma);

        for (int i = 0; i < m_KarmaBarrel.Count; ++i)
        {
            m_KarmaBarrel[i].SetActive(i == nbDotToDisplay - 1);
        }
    }

    /// <summary>
    /// Options come from the configuration that match making returns for this game, not directly
    /// from the details.
    /// </summary>
    private void SetOptions()
    {
        m_RandomCharactere.SetActive(false);
        m_RankedGame.SetActive(false);
        GameConfiguratonData config = MonoSingleton<Game>.Instance.MatchMaking.GetGameConfiguration(m_GameData.Details);

        // Any option string that contains the random-characters name turns the icon on; further
        // matches change nothing.
        for (int i = 0; i < config.options.Length; ++i)
        {
            if (config.options[i].Contains(EGameOption.RandomCharacters.ToString()))
            {
                m_RandomCharactere.SetActive(true);
            }
        }
        
        m_RankedGame.SetActive(m_GameData.Details.configuration.rated);
        m_Password.SetActive(m_GameData.Details.configuration.@private);

        // The inner ranked image follows the same rated flag as its parent.
        m_RankedGame.transform.FindChildByNameExt("IMG_Ranked").gameObject.SetActive(m_GameData.Details.configuration.rated);
        // The rank label is shown only when a minimum rank score above zero is set.
        m_RankLevel.gameObject.SetActive(m_GameData.Details.configuration.min_rankscore > 0);
    }

    /// <summary>
    /// Shows up to two variant icons from the first two variant names in the game configuration;
    /// any further names are ignored, and both icons start hidden.
    /// </summary>
    private void SetVariants()
    {
        EGameVariantType variantTypeOne = EGameVariantType.None;
        EGameVariantType variantTypeTwo = EGameVariantType.None;

        m_Varaint1.SetActive(false);
        m_Varaint2.SetActive(false);
        GameConfiguratonData config = MonoSingleton<Game>.Instance.MatchMaking.GetGameConfiguration(m_GameData.Details);

        if (config.variantes.Length > 0)
        {
            // Enum.Parse throws if the name is not an EGameVariantType member.
            variantTypeOne = (EGameVariantType) Enum.Parse(typeof(EGameVariantType), config.variantes[0]);

            if( config.variantes.Length > 1)
            {
                variantTypeTwo = (EGameVariantType) Enum.Parse(typeof(EGameVariantType), config.variantes[1]);
            }
            else
            {
                variantTypeTwo = EGameVariantType.None;
            }
        }

        if (variantTypeOne != EGameVariantType.None)
        {
            m_Varaint1.SetActive(true);
            SetSpriteVariante(variantTypeOne, m_Varaint1.transform.FindChild("ICO_Variant").GetComponent<ImageIgloo>());
        }

        if (variantTypeTwo != EGameVariantType.None)
        {
            m_Varaint2.SetActive(true);
            SetSpriteVariante(variantTypeTwo, m_Varaint2.transform.FindChild("ICO_Variant").GetComponent<ImageIgloo>());
        }
    }
    
    /// <summary>
    /// Builds a sprite name from a fixed prefix plus a suffix for each variant. A variant without a
    /// case clears the name, and the icon's parent is then hidden instead of the sprite being
    /// changed.
    /// </summary>
    private void SetSpriteVariante(EGameVariantType aVariant, ImageIgloo aSprite)
    {
        string sprite = "IMG_UI_Illus_Variants_";
        switch (aVariant)
        {
            case EGameVariantType.Amulet:
            {
                sprite += "Amulet";
            }
            break;
            case EGameVariantType.Dynamite:
            {
                sprite += "Dynamite";
            }
            break;
            
            case EGameVariantType.Flame:
            {
                sprite += "Fire";
            }
            break;
            case EGameVariantType.NoRoofWagon:
            {
                sprite += "NoRoof";
            }
            break;
            case EGameVariantType.UnhookLastWagon:
            {
                sprite += "Unhooked";
            }
            break;
            case EGameVariantType.VolleyGun:
            {
                sprite += "Volleygun";
            }
            break;
            default:
                sprite = String.Empty;
            break;
        }

        if(String.IsNullOrEmpty(sprite))
        {
            aSprite.transform.parent.gameObject.SetActive(false);
        }
        else
        {
           aSprite.ChangeSprite(sprite);
        }
    }

    // ----------------------------------------------
	//	CALLBACKS
	// ----------------------------------------------  	
    public void OnClick()
	{
        Debug.Log("ServerBrowserElement::OnClick");
        // Passes this row's game to the callback supplied in the row data.
        m_GameData.ClickAction(m_GameData.Details);
    }    
    
}
