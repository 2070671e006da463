/*
 * Tracks progress on a table of achievements, each climbing through Bronze, Silver and Gold tiers
 * as its count rises. AchievementManager loads counts and server flags from Savegame on Start, and
 * its Complete sends a one-step advance to the AchievementData indexed by the enum value.
 * AchievementData.Complete saves the new count and reports tier changes to analytics and
 * listeners. It can also chain into one of the night-environment achievements, and it asks
 * DoWAccountManager to unlock the achievement, then waits for that account's success or failure
 * event. The player's selected achievement is stored separately under its own save key.
 */
using UnityEngine;
using BelmeZa;
using System;
using System.Collections.Generic;

namespace com.garrarel.coltexpress
{
	public class SelectedAchievementData
	{
		public EAchievement Achievement;
		public EAchievementCompletion Completion;

		public string AchievementName;
		
		public SelectedAchievementData(EAchievement achievement, EAchievementCompletion completion)
		{
			Achievement = achievement;
			Completion = completion;
			AchievementName = LocalizationUtil.LocalizeAchivementTrophy(achievement);
		}
	}
	
	[Serializable]
	public class AchievementData : ScrollListElementData
	{
		public EAchievement m_Achievement;
		public EAchievementType m_AchievementType;
		public int m_BronzeCount;
		public int m_SilverCount;
		public int m_GoldCount;
		public bool m_AlwaysTrigger;
		public EGameMode m_GameMode;

		[HideInInspector] public int m_CurrentCount;
		[HideInInspector] public bool m_OnServer;
		
		public override bool IsUnlocked()
		{
			if(GetCompletion() == EAchievementCompletion.None)
				return false;
			return true;
		}

		public void Complete()
		{
			EAchievementCompletion lastCompletion = GetCompletion();
			
			// The count stops at m_GoldCount, so calls made after reaching Gold change no tier but
			// still save and resend.
			m_CurrentCount = Mathf.Min(m_CurrentCount + 1, m_GoldCount);

			EAchievementCompletion newCompletion = GetCompletion();

			if(lastCompletion != newCompletion)
			{
				if(m_Achievement != EAchievement.Comic)
				{
					Dictionary<string,string> achievementCompleteParams = new Dictionary<string, string>();
					achievementCompleteParams["AchievementId"] =  m_Achievement.ToString();
					achievementCompleteParams["Award"] = newCompletion.ToString();
					MonoSingleton<AmplitudeManager>.Instance.LogEvent(AmplitudeEvent.AchievementDone, achievementCompleteParams);
				}
                
                // Reaching tier T completes the night achievement for T once
                // GetAchievementCompletionCount(T) is at least five. That nested Complete skips
                // the game-mode check.
                EAchievement envAchievement = EAchievement.None;
                switch(newCompletion)
                {
                    case EAchievementCompletion.Bronze :
                        envAchievement = EAchievement.EnvNightClear;
                        break;
                    case EAchievementCompletion.Silver :
                        envAchievement = EAchievement.EnvNightRainy;
                        break;
                    case EAchievementCompletion.Gold :
                        envAchievement = EAchievement.EnvNightThunder;
                        break;
                }
                if(envAchievement != EAchievement.None && MonoSingleton<AchievementManager>.Instance.GetAchievementCompletionCount(newCompletion) >= 5)
                {
                    MonoSingleton<AchievementManager>.Instance.Complete(envAchievement, false);
                }

				MonoSingleton<AchievementManager>.Instance.RaiseOnAchievementCompleted(this);
			}

			if(m_AlwaysTrigger)
			{
				// The reset comes after the tier check. With a Bronze threshold of 1, every call
				// goes from 0 to 1 and reports Bronze again.
				m_CurrentCount = 0;
			}
			
			// Saved under "<enum name>Count", the key that ReloadAchievementData and
			// GetSelectedAchievementData read back.
			Savegame.Instance.SetGameData(m_Achievement.ToString()+"Count", m_CurrentCount, SaveData.ESaveType.Both);

			SendToServer();
		}
		
		public EAchievementCompletion GetCompletion()
		{
			// Thresholds are checked in order. Example: thresholds 1, 5 and 10 with a count of 7
			// give Silver. A Bronze threshold of 0 makes a count of 0 already Bronze.
			if(m_CurrentCount < m_BronzeCount)
				return EAchievementCompletion.None;
			else if(m_CurrentCount < m_SilverCount)
				return EAchievementCompletion.Bronze;
			else if(m_CurrentCount < m_GoldCount)
				return EAchievementCompletion.Silver;
			else
				return EAchievementCompletion.Gold;
		}
		
		public EAchievementCompletion GetCompletion(int aCount)
		{
			if(aCount < m_BronzeCount)
				return EAchievementCompletion.None;
			else if(aCount < m_SilverCount)
				return EAchievementCompletion.Bronze;
			else if(aCount < m_GoldCount)
				return EAchievementCompletion.Silver;
			else
				return EAchievementCompletion.Gold;
		}

		public int GetCompletionCount()
		{
			// Returns the threshold of the next tier, and Silver and Gold both report the Gold
			// threshold. With thresholds 1, 5 and 10 and a count of 3 (Bronze), it returns 5.
			switch(GetCompletion())
			{
				case EAchievementCompletion.None:
					return m_BronzeCount;
				case EAchievementCompletion.Bronze:
					return m_SilverCount;
				case EAchievementCompletion.Silver:
				case EAchievementCompletion.Gold:
				    return m_GoldCount;
			}
			return m_BronzeCount;
		}

		public bool IsGold()
		{
			return GetCompletion() == EAchievementCompletion.Gold;
		}

		private void SendToServer()
		{
            // Every achievement shares these DoWAccountManager events, so OnSuccess checks the
            // name before removing both handlers.
            DoWAccountManager.Instance.OnAchievementUnlocked += OnSuccess;
            DoWAccountManager.Instance.OnAchievementUnlockFail += OnFail;
            
            DoWAccountManager.Instance.UnlockAchievement(m_Achievement.ToString());
		}
		
		public void UpdateToServer()
		{
			// Only Gold achievements not yet confirmed by the server are sent again, as
			// ReloadAchievementData does at load.
			if(IsGold() && !m_OnServer)
			{
				SendToServer();
			}
		}
		
		public void OnSuccess(string aAchievement)
		{
            if(aAchievement != m_Achievement.ToString())
                return;
            DoWAccountManager.Instance.OnAchievementUnlocked -= OnSuccess;
            DoWAccountManager.Instance.OnAchievementUnlockFail -= OnFail;
            
			m_OnServer = true;
			Savegame.Instance.SetGameData(m_Achievement.ToString()+"OnServer", Convert.ToInt32(m_OnServer), SaveData.ESaveType.Local);
			Debug.Log("Achievement "+aAchievement+" Completed!");
		}
		
		public void OnFail(string aAchievement, string aErrorDesc)
		{
			m_OnServer = false;
			Savegame.Instance.SetGameData(m_Achievement.ToString()+"OnServer",  Convert.ToInt32(m_OnServer), SaveData.ESaveType.Local);
			Debug.Log("Achievement "+aAchievement+" Failed Error : "+aErrorDesc);
		}
	}
		
	public class AchievementManager : MonoSingleton<AchievementManager>
	{
		public AchievementData[] m_Achievement;

		public System.Action OnSelectedAchievementChanged;
		public System.Action<AchievementData> OnAchievementCompleted;
		
		public GameAction m_LastAction;
		
		public static SelectedAchievementData GetSelectedAchievementData(SaveData aData)
		{
			if(aData.SavedObjects.Count <= 0)
				return null;
			if(!aData.SavedObjects.ContainsKey("CurrentAchivement"))
				return null;
			
			SaveData.SavedObject t_Achievement = aData.SavedObjects["CurrentAchivement"];
			// int.Parse throws if the saved value is not an integer string.
			EAchievement t_Achievement_e = (EAchievement)int.Parse(t_Achievement.Object.ToString());
			
			if(aData.SavedObjects.ContainsKey(t_Achievement_e.ToString()+"Count"))
			{
				SaveData.SavedObject t_Count = aData.SavedObjects[t_Achievement_e.ToString()+"Count"];
				AchievementData t_AchievementData = MonoSingleton<AchievementManager>.Instance.GetAchievementData(t_Achievement_e);
				
				int t_CountVal = int.Parse(t_Count.Object.ToString());
				
				// The tier comes from the saved count, not from the live m_CurrentCount.
				return new SelectedAchievementData(t_Achievement_e, t_AchievementData.GetCompletion(t_CountVal));
			}
			
			return new SelectedAchievementData(t_Achievement_e, EAchievementCompletion.None);
		}
		
		public void RaiseOnAchievementCompleted(AchievementData aAchievementData)
		{
			if(OnAchievementCompleted != null)
			{
				OnAchievementCompleted(aAchievementData);
			}
			else
			{
				Debug.LogError("Achievement completed event was triggered but there are no event handlers listening to it! User will never see achievement.");
			}
		}
		
		public EAchievement SelectedAchievement
		{
			get
			{
				if(!Savegame.Instance.GameDataExist("CurrentAchivement"))
					return EAchievement.None;
				
				return (EAchievement)Savegame.Instance.GetGameData<int>("CurrentAchivement");
			}
			set
			{
				// Saved with ESaveType.Server, unlike the counts (Both) and the server flags
				// (Local).
				Savegame.Instance.SetGameData("CurrentAchivement", (int)value, SaveData.ESaveType.Server);
				
				if(OnSelectedAchievementChanged != null)
					OnSelectedAchievementChanged();
			}
		}

		protected override void Init()
		{
		}
		
		void Start()
		{
			ReloadAchievementData();
		}
		
		public void ReloadAchievementData()
		{
			for(int i = 0; i < m_Achievement.Length; i++)
			{
				string t_Achievement = m_Achievement[i].m_Achievement.ToString();
				m_Achievement[i].m_CurrentCount = Savegame.Instance.GetGameData<int>(t_Achievement+"Count");
				
				m_Achievement[i].m_OnServer = Convert.ToBoolean(Savegame.Instance.GetGameData<int>(t_Achievement+"OnServer"));
				
				m_Achievement[i].UpdateToServer();
			}
		}
		
		public int GetAchievementCompletionCount(EAchievementCompletion aCompletion)
		{
			int t_Count = 0;
			// Counts the first 18 enum values by their own GetCompletion, comparing each tier with
			// aCompletion using the enum's ordering. Those values also index m_Achievement, so the
			// array needs at least 18 entries.
			for(int i = 0; i < 18; i++)
			{
                if(GetAchievementCompletion((EAchievement)i) <= aCompletion)
					t_Count++;
			}
			return t_Count;
		}
		
		public void Complete(EAchievement aAchievement, bool aCheckGameMode = true)
		{
			// The raw enum integer is the array index, so m_Achievement must be ordered by enum
			// value.
			AchievementData t_Data = m_Achievement[(int)aAchievement];
			
			if(aCheckGameMode && t_Data.m_GameMode != Game.Instance.Setup.GameMode)
				return;
			
			t_Data.Complete();
		}
		
		public EAchievementCompletion GetAchievementCompletion(EAchievement aAchievement)
		{
			return m_Achievement[(int)aAchievement].GetCompletion();
		}
		
		public AchievementData GetAchievementData(EAchievement aAchievement)
		{
			return m_Achievement[(int)aAchievement];
		}
		
		public AchievementData GetSelectedAchievementData()
		{
			EAchievement t_Achievement = SelectedAchievement;
			if(t_Achievement == EAchievement.None || t_Achievement == EAchievement.None)
				return null;
			
			return m_Achievement[(int)t_Achievement];
		}

		public void Update()
		{
		}
		
		public void UnlockAll()
		{
			for(int i = 0; i < 18; i++)
			{
				EAchievement t_Achievement = (EAchievement)i;
				// Every other achievement advances by a single count, ignoring game mode. One call
				// brings it to Gold only if its Gold threshold is 1 or less.
				if(t_Achievement == EAchievement.Count || t_Achievement == EAchievement.None)
					continue;
				
				Complete(t_Achievement, false);
			}
		}
	}
}
