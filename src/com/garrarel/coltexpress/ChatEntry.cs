/*
 * Holds one chat message as plain settable properties: the sender's name and numeric id, the text,
 * a timestamp, and three display flags.
 */
using System;

namespace com.garrarel.coltexpress
{
    public class ChatEntry
    {
        public ChatEntry()
        {
        }
        public string PlayerName { get; set; }
        public Int32 PlayerId { get; set; }
        public string Text { get; set; }
        public DateTime DateTime { get; set; }
        public bool ShowDate { get; set; }
        public bool IsLocalPlayer { get; set; }
        public bool IsCensored { get; set; }
    }
}
