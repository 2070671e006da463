/*
 * Component for one key of the on-screen keyboard. The GameObject's name decides what the key
 * types, and the CheatKeyboard above it in the hierarchy decides upper or lower case. A
 * one-character name is stored as its upper-case character, while a longer name marks a confirm
 * key that has no character. Key and UpdateText both derive the lower-case letter from the stored
 * upper-case one when the keyboard is not in upper mode.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

namespace BelmeZa
{
    public class CheatKeyboardKey : UnityBehaviour
    {
        public enum ECheatKeyType
        {
            CheatKeyTypeClassic = 0,
            CheatKeyTypePoint,
            CheatKeyTypeEnter,
            CheatKeyTypeSpace,
            CheatKeyTypeBackspace,
            CheatKeyTypeMoveLeft,
            CheatKeyTypeMoveRight,
            CheatKeyTypeMinus,
            CheatKeyTypeShift,
        }

        /// <summary>
        /// Assigned as a public field; Awake does not derive it from the name.
        /// </summary>
        public ECheatKeyType m_Type = ECheatKeyType.CheatKeyTypeClassic;

        private char m_Char;
        private Text m_Text;
        private Image m_Background;
        private CheatKeyboard m_Keyboard;

        public bool IsConfirm { get; private set; }

        public bool IsNumber
        {
            get
            {
                return m_Char >= '0' && m_Char <= '9';
            }
        }

        public bool IsLetter
        {
            get
            {
                return (m_Char >= 'A' && m_Char <= 'Z') || (m_Char >= 'a' && m_Char <= 'z');
            }
        }

        private void Awake()
        {
            // A name such as "Enter" gives IsConfirm true and the character '\0', while "q" gives
            // 'Q'. A name needs at least one character, because the other branch reads index 0.
            if (name.Length > 1)
            {
                IsConfirm = true;
                m_Char = '\0';
            }
            else
            {
                m_Char = name.ToUpper()[0];
            }

            m_Text = GetComponentInChildren<Text>();
            m_Background = GetComponentInChildren<Image>();
            // The parent keyboard's IsUpper drives the case shown by UpdateText and returned by
            // Key.
            m_Keyboard = GetComponentInParent<CheatKeyboard>();
        }

        public void UpdateText()
        {
            if (m_Char >= '0' && m_Char <= '9')
            {
                m_Text.text = m_Char.ToString();
            }
            else if (m_Text != null)
            {
                // Only letters are shifted by the 'a'-'A' offset when the keyboard is lower case.
                m_Text.text = IsLetter && !m_Keyboard.IsUpper ? ((Char)(m_Char + 'a' - 'A')).ToString() : m_Char.ToString();
            }
        }

        public Color Color
        {
            get
            {
                return m_Background.color;
            }
            set
            {
                m_Background.color = value;
            }
        }

        public char Key
        {
            get
            {
                // Adding 'a' - 'A' to a stored upper-case letter gives its lower-case form, e.g.
                // 'Q' becomes 'q'; digits and other characters are returned unchanged.
                return IsLetter && !m_Keyboard.IsUpper ? (char)(m_Char + 'a' - 'A') : m_Char;
            }
        }
    }
}
