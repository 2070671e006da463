/*
 * Drives one player row in a matchmaking list. The row holds one Match_Player child per PrefabType
 * value, shows only the child for the current type, and writes the number and name into that
 * child's labels. A name click on any child is forwarded as OnNameClicked with the row's Player.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class MatchMaking_Player_Item : MonoBehaviour
{
    public enum PrefabType
    {
        PlayerIsYou_GreenCheck,
        PlayerNotYou_GreenCheck,
        PlayerJoining,
        Private_AddPlayer,
        Public_Wait4Player
    };

    /// <summary>
    /// Indexed by PrefabType values cast to int, so the order of entries must follow the enum and
    /// there must be an entry for every type in use.
    /// </summary>
    public Match_Player[] PlayerItemType;
    public com.zenmerix.Player Player;


    private PrefabType m_PrefabType;
    private int m_Number;
    private string m_Name;
    private string m_IconUrl;


    //--Events--
    public event Action<com.zenmerix.Player> OnNameClicked;


    //--Properties--
    public PrefabType Prefab
    {
        get { return m_PrefabType; }
        set
        {
            for (int i = 0; i < PlayerItemType.Length; i++)
            {
                if (PlayerItemType[i] != null && PlayerItemType[i].gameObject != null)
                {
                    PlayerItemType[i].gameObject.SetActive(i == (int)value);
                }
            }
            m_PrefabType = value;
        }
    }


    public int Number
    {
        get { return m_Number; }
        set
        {
            // Writes into the child for the type set at that moment, so Prefab should be set
            // first; a later Prefab change does not carry the text over to the new child.
            PlayerItemType[(int)m_PrefabType].Number.text = value.ToString();
            m_Number = value;
        }
    }


    public string Name
    {
        get { return m_Name; }
        set
        {
            // The name label is written only for these three types; for the other types the value
            // is just stored.
            if (m_PrefabType == PrefabType.PlayerIsYou_GreenCheck ||
                m_PrefabType == PrefabType.PlayerJoining ||
                m_PrefabType == PrefabType.PlayerNotYou_GreenCheck)
            {
                PlayerItemType[(int)m_PrefabType].Name.text = value.ToString();
            }
            m_Name = value;
        }
    }



    //--Unity Methods--
    private void Awake()
    {
        // Every child gets the listener, so a click on whichever child is active raises the same
        // event.
        foreach (Match_Player playerItem in PlayerItemType)
        {
            if (playerItem.NameButton != null)
            {
                playerItem.NameButton.onClick.AddListener(OnNameClickedHandler);
            }
        }
    }

    private void OnNameClickedHandler()
    {
        if (OnNameClicked != null)
        {
            OnNameClicked(Player);
        }
    }
}
