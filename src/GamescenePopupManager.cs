/*
 * Keeps a fixed set of gameplay popups, created once as screens and then shown, hidden and
 * reordered as a stack. CreateAllPopupInstance must finish before any other call can find a popup,
 * because it fills the map from enum value to popup that PushPopup, ReplacePopup, ClosePopup and
 * GetPopup look up. m_ActivePopups holds the shown popups in stack order, with the last one on
 * top, and IsPopupActive searches it by each popup's PopupEnumValue.
 */
using UnityEngine;
using System.Collections;
using System;
using com.garrarel.coltexpress;
using System.Collections.Generic;
using BelmeZa;

public class GamescenePopupManager : MonoSingleton<GamescenePopupManager>
{
	
	/// <summary>
	/// Read in parallel with GameplayScreenPopup: entry i names the popup made from screen i, so
	/// that list needs at least as many entries as this one.
	/// </summary>
	public List<EGameplayPopup> GameplayPopups = new List<EGameplayPopup>();
	public List<EScreen> GameplayScreenPopup = new List<EScreen>();
	
	private List<GameplayPopup> m_ActivePopups = new List<GameplayPopup>();
	private Dictionary<EGameplayPopup, GameplayPopup> m_GameplayPopups = new Dictionary<EGameplayPopup, GameplayPopup>();
	
	protected override void Init()
	{
		m_GameplayPopups = new Dictionary<EGameplayPopup, GameplayPopup>();
		m_ActivePopups = new List<GameplayPopup>();
	}
	
	public IEnumerator CreateAllPopupInstance()
	{
		for(int i = 0; i < GameplayPopups.Count; ++i)
		{
			Coroutine<UIScreen> returnValue = Game.Instance.ShowAndGetScreen(GameplayScreenPopup[i]);
			yield return returnValue;
			
			// Dictionary.Add throws if an enum value appears twice in GameplayPopups. A screen
			// that is not a GameplayPopup is stored as null and skipped below.
			m_GameplayPopups.Add(GameplayPopups[i], returnValue.Value as GameplayPopup); 
			
			if(m_GameplayPopups[GameplayPopups[i]] != null)
			{
				m_GameplayPopups[GameplayPopups[i]].Initialize();
				m_GameplayPopups[GameplayPopups[i]].PopupEnumValue = GameplayPopups[i];
			}
		}
	}
	
	public IEnumerator DestroyAllPopupInstance()
	{
		for(int i = 0; i < GameplayPopups.Count; ++i)
		{
			Game.Instance.HideScreen(GameplayScreenPopup[i]);
		}
		
		m_GameplayPopups.Clear();
		
		yield return null; 
	}
	
	public bool IsPopupActive(EGameplayPopup aPopupEnumValue)
	{
		return m_ActivePopups.Exists(p=>{return p.PopupEnumValue == aPopupEnumValue;});
	}
	
	public bool PushPopup(EGameplayPopup aPopupToShow)
	{
		if(m_GameplayPopups.ContainsKey(aPopupToShow) && m_GameplayPopups[aPopupToShow] != null)
		{
			m_GameplayPopups[aPopupToShow].Show();
			m_ActivePopups.Add(m_GameplayPopups[aPopupToShow]);
			// Sibling order matches stack position, so in Unity UI the newest popup draws above
			// the earlier ones.
			m_GameplayPopups[aPopupToShow].transform.SetSiblingIndex(m_ActivePopups.Count - 1);
			return true;
		}
		else
		    return false;
	}
	
	public bool ReplacePopup(EGameplayPopup aPopupToShow)
	{
		if(m_ActivePopups.Count >= 1)
		{
			GameplayPopup active = m_ActivePopups[m_ActivePopups.Count - 1];
			
			// Asking for the popup already on top changes nothing and returns false.
			if(active.PopupEnumValue == aPopupToShow)
				return false;
			
			active.Hide();
			
			m_ActivePopups.Remove(active);
		}
		
		if(m_GameplayPopups.ContainsKey(aPopupToShow) && m_GameplayPopups[aPopupToShow] != null)
		{
			if(!m_ActivePopups.Contains(m_GameplayPopups[aPopupToShow]))
			{
				m_GameplayPopups[aPopupToShow].Show();
				m_ActivePopups.Add(m_GameplayPopups[aPopupToShow]);
				return true;
			}
			else
			{
				// The popup is already shown but lower in the stack, so it is moved to the top and
				// redrawn there, and the method still returns false.
				m_ActivePopups.Remove(m_GameplayPopups[aPopupToShow]);
				m_ActivePopups.Add(m_GameplayPopups[aPopupToShow]);
				m_GameplayPopups[aPopupToShow].transform.SetSiblingIndex(m_ActivePopups.Count - 1);
			}
		}
		
		return false;
	} 
	
	public void ClosePopup(EGameplayPopup aPopupToHide)
	{
		if(m_GameplayPopups.ContainsKey(aPopupToHide) && m_ActivePopups.Contains(m_GameplayPopups[aPopupToHide]))
		{
			m_GameplayPopups[aPopupToHide].Hide();
			m_ActivePopups.Remove(m_GameplayPopups[aPopupToHide]);
		}
	}
	
	public GameplayPopup GetPopup(EGameplayPopup aPopupToGet)
	{
		if(m_GameplayPopups.ContainsKey(aPopupToGet))
		{
			return m_GameplayPopups[aPopupToGet];
		}
		
		return null;
	}
}
