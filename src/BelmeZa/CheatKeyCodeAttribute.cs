using UnityEngine;

namespace BelmeZa
{
    /// <summary>
    /// A cheat also run by a shortcut: the cheat manager's two modifier keys and then Key.
    /// </summary>
    public class CheatKeyCodeAttribute : CheatAttribute
    {
        public CheatKeyCodeAttribute(string aCategory, string aTitle, KeyCode aKey) : base(aCategory, aTitle)
        {
            Key = aKey;
        }

        public KeyCode Key { get; private set; }
    }
}
