/*
 * Carries one lobby message: its text and whether it is a system or chat message.
 */
using System;
using System.Windows;
using System.Windows.Controls;

namespace com.garvilin.Common.Net
{
    using System;

    public class LobbyMessage
    {
        public enum MessageType
        {
            System,
            Chat
        }

        // Message type.
        public MessageType Type { get; set; }

        // Message.
        public string Message { get; set; }
    }
}
