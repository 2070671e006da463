namespace BelmeZa
{
    /// <summary>
    /// Gamepad input of the cheat panel. Its two on-screen keyboards, one for numbers and one for
    /// words, are shared with the panel rows.
    /// </summary>
    public class CheatControllerInput : UnityBehaviour
    {
        public static CheatKeyboard s_NumKeyboard;
        public static CheatKeyboard s_WordKeyboard;

        public CheatKeyboard m_NumKeyboard;
        public CheatKeyboard m_WordKeyboard;

        private void Awake()
        {
            s_NumKeyboard = m_NumKeyboard;
            s_WordKeyboard = m_WordKeyboard;
        }
    }
}
