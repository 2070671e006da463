/*
 * Gathers the tuning values as serializable sub-objects with defaults on a ScriptableObject. The
 * small methods on them pick or derive values, such as the Twitter link by platform, karma dots or
 * card counts.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace BelmeZa
{
    /// <summary>
    /// Tuning values of the application, one sub-object a feature.
    /// </summary>
    public class ApplicationConfiguration : ScriptableObject
    {
        [Serializable]
        public class LeaderboardConfig
        {
            public string m_CopperMedalSprite;
            public string m_SilverMedalSprite;
            public string m_GoldMedalSprite;
            /// <summary>
            /// Defaults of 30, 20 and 10 percent for the three medal tiers.
            /// </summary>
            public float m_PercentCopperMedal = 30f;
            public float m_PercentSilverMedal = 20f;
            public float m_PercentGoldMedal = 10f;
            public int m_NbGeneralPlayer = 100;
            public float m_TimeOutLeaderbaord = 10f;
        }

        [Serializable]
        public class RankConfig
        {
            /// <summary>
            /// Minimum rank score a player needs, by rank category.
            /// </summary>
            public List<int> Ranks = new List<int>();
        }

        [Serializable]
        public class KarmaConfig
        {
            public int m_KarmaPerDot = 20;

            /// <summary>
            /// A player cannot ask for more karma than they have.
            /// </summary>
            public int GetMinKarmaByPlayer(int aPlayerKarma)
            {
                // The bound is the player's own karma, returned unchanged.
                return aPlayerKarma;
            }

            /// <summary>
            /// One dot per full m_KarmaPerDot: with 20, a minimum of 45 shows 2 dots.
            /// </summary>
            public int GetDotKarma(int aMinKarma)
            {
                // Integer division drops the rest, so 19 gives 0 dots; m_KarmaPerDot must not be
                // 0, or the division throws.
                return aMinKarma / m_KarmaPerDot;
            }
        }

        [Serializable]
        public class BrowserConfig
        {
            public float DelayRefresh = 5f;
            public bool DisplayGameWithIgnorePlayer;
            public bool CanJoinGameWithIgnorePlayer;
        }

        [Serializable]
        public class TwitterURL
        {
            public string m_URLWeb;
            public string m_URLApp;

            /// <summary>
            /// The app link on phones, the web page elsewhere.
            /// </summary>
            public string GetURLTwitter()
            {
                bool xIsPhone = Application.platform == RuntimePlatform.Android || Application.platform == RuntimePlatform.IPhonePlayer;
                // Only Android and iPhone count as phones; on either with an empty m_URLApp the
                // web address is used, and elsewhere m_URLApp is never used.
                return xIsPhone && !string.IsNullOrEmpty(m_URLApp) ? m_URLApp : m_URLWeb;
            }
        }

        [Serializable]
        public class URLsConfig
        {
            public string m_URLYoutube;
            public string m_URLFacebook;
            public string m_URLInstagram;
            public TwitterURL m_URLTwitter = new TwitterURL();
        }

        [Serializable]
        public class AccountsConfig
        {
            /// <summary>
            /// x is the minimum length, y the maximum.
            /// </summary>
            public Vector2 m_Login = new Vector2(3, 20);
            /// <summary>
            /// Passwords take from 6 to 20 characters by default.
            /// </summary>
            public Vector2 m_Password = new Vector2(6, 20);
        }

        [Serializable]
        public class DebugRoundConfig
        {
            /// <summary>
            /// m_Actif does not affect GetSteps or GetEndOfRound, which return their values either
            /// way.
            /// </summary>
            public bool m_Actif;
            public List<string> m_Steps = new List<string>();
            /// <summary>
            /// Empty rather than null by default, so a configuration built in code gives an empty
            /// end of round.
            /// </summary>
            public string m_EndOfRound = string.Empty;

            public List<string> GetSteps()
            {
                // Returns a copy, so callers may change the steps without touching the
                // configuration.
                return new List<string>(m_Steps);
            }

            public string GetEndOfRound()
            {
                return m_EndOfRound;
            }
        }

        [Serializable]
        public class CardQuantity
        {
            public EActionType m_Action;
            public int m_Quantity;
        }

        [Serializable]
        public class DeckConfiguration
        {
            public List<CardQuantity> m_Quantities = new List<CardQuantity>();

            /// <summary>
            /// An action type without an entry has no card.
            /// </summary>
            public int GetQuantity(EActionType aAction)
            {
                // Find returns the first entry of that action, so a later duplicate is ignored.
                CardQuantity xEntry = m_Quantities.Find(aItem => aItem.m_Action == aAction);
                return xEntry == null ? 0 : xEntry.m_Quantity;
            }
        }

        public string m_BuildVersion = "0.0.0";

        /// <summary>
        /// Each sub-object is created with the field, so its defaults hold even when
        /// ApplicationManager falls back to new ApplicationConfiguration().
        /// </summary>
        public LeaderboardConfig Leaderboard = new LeaderboardConfig();
        public RankConfig GameOptionRankConfig = new RankConfig();
        public KarmaConfig GameOptionKarmaConfig = new KarmaConfig();
        public BrowserConfig ServerBrowserConfig = new BrowserConfig();
        public URLsConfig URLConfig = new URLsConfig();
        public AccountsConfig AccountConfig = new AccountsConfig();
        public DebugRoundConfig DebugRound = new DebugRoundConfig();
        public DeckConfiguration DeckConfig = new DeckConfiguration();

        /// <summary>
        /// Returns m_BuildVersion as stored, "0.0.0" unless the asset sets it.
        /// </summary>
        public string GetBuildVersion()
        {
            return m_BuildVersion;
        }
    }
}
