/*
 * Turns a stream of text into lobby commands and back. A command is a type line, then a line
 * giving the number of content lines, then that many content lines. Input buffers text across
 * calls, cuts out complete lines and feeds them one at a time to InputLine. InputLine is a state
 * machine that creates the command through the static factory registry once its last line arrives.
 * Output writes the same layout.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace com.garvilin.Common.Net
{
    public class LobbyCommandBuilder
    {
        /// <summary>
        /// Static, so registrations made through AddFactory affect every builder instance; the
        /// static constructor fills it before first use.
        /// </summary>
        public static Dictionary<String, LobbyCommandFactory> _factory;
        private String _messageType;
        private int _messageSize = -1;
        private List<String> _messageContents = new List<string>();
        private StringBuilder builder = new StringBuilder();

        static LobbyCommandBuilder()
        {
            _factory = new Dictionary<String, LobbyCommandFactory>();
            _factory.Add("connected", new LobbyCommandConnectedFactory());
            _factory.Add("disconnected", new LobbyCommandDisconnectedFactory());
            _factory.Add("system", new LobbyCommandSystemFactory());
            _factory.Add("error", new LobbyCommandErrorFactory());
            _factory.Add("join", new LobbyCommandJoinFactory());
            _factory.Add("change", new LobbyCommandChangeFactory());
            _factory.Add("bye", new LobbyCommandByeFactory());
            _factory.Add("send", new LobbyCommandSendFactory());
            _factory.Add("host", new LobbyCommandHostFactory());
            _factory.Add("connect", new LobbyCommandConnectFactory());
            _factory.Add("cancel", new LobbyCommandCancelFactory());
            _factory.Add("gamestart", new LobbyCommandGameStartFactory());
            _factory.Add("gameover", new LobbyCommandGameOverFactory());
            _factory.Add("createroom", new LobbyCommandCreateRoomFactory());
            _factory.Add("destroyroom", new LobbyCommandDestroyRoomFactory());
            _factory.Add("joinroom", new LobbyCommandJoinRoomFactory());
            _factory.Add("quitroom", new LobbyCommandQuitRoomFactory());
            _factory.Add("createapp", new LobbyCommandCreateAppFactory());
            _factory.Add("destroyapp", new LobbyCommandDestroyAppFactory());
            _factory.Add("p", new LobbyCommandPingFactory());
            _factory.Add("member", new LobbyCommandMemberFactory());
            _factory.Add("room", new LobbyCommandRoomFactory());
            _factory.Add("createuser", new LobbyCommandCreateUserFactory());
        }
        public static void AddFactory(String messageType, LobbyCommandFactory factory)
        {
            // Dictionary.Add throws ArgumentException for a type that is already registered.
            _factory.Add(messageType, factory);
        }
        public static LobbyCommandFactory GetFactory(String messageType)
        {
            // The indexer throws KeyNotFoundException for an unregistered type, and the exception
            // passes out through InputLine and Input.
            return _factory[messageType];
        }

        /// <summary>
        /// A trailing partial line stays in builder for the next call. For example, Input("sys")
        /// returns an empty list, and a later Input("tem\n1\nhi\n") returns one system command with
        /// Message hi.
        /// </summary>
        public List<LobbyCommand> Input(String buffer)
        {
            List<LobbyCommand> inputList = new List<LobbyCommand>();
            builder.Append(buffer);

            while (true)
            {
                String tempLine = builder.ToString();
                int pos = tempLine.IndexOf('\n');
                if (pos == -1)
                {
                    break;
                }
                // Carriage returns are stripped, so CRLF input parses the same as LF.
                LobbyCommand command = InputLine(tempLine.Substring(0, pos).Replace("\r", ""));
                builder.Remove(0, pos + 1);

                if (command != null)
                {
                    inputList.Add(command);
                }
            }
            return inputList;
        }
        /// <summary>
        /// When _messageType is null, the next line is a type. When _messageSize is -1, the next
        /// line is the count. Otherwise, lines are collected until the count is reached, and then
        /// the command is built and all three fields are reset.
        /// </summary>
        public LobbyCommand InputLine(String line)
        {
            if (_messageType == null)
            {
                _messageType = line.ToString();
            }
            else if (_messageSize == -1)
            {
                // Int32.Parse throws FormatException when the count line is not a number.
                _messageSize = Int32.Parse(line.ToString());
                // A zero count completes the command at once, as for connected.
                if (_messageSize == 0)
                {
                    LobbyCommand command = GetFactory(_messageType).Create();
                    // The same list is cleared right after this call, so FromCommands must copy
                    // out anything it needs to keep.
                    command.FromCommands(_messageContents);
                    _messageType = null;
                    _messageSize = -1;
                    _messageContents.Clear();
                    return command;
                }
            }
            else
            {
                _messageContents.Add(line.ToString());
                if (_messageContents.Count() == _messageSize)
                {
                    LobbyCommand command = GetFactory(_messageType).Create();
                    command.FromCommands(_messageContents);
                    _messageType = null;
                    _messageSize = -1;
                    _messageContents.Clear();
                    return command;
                }
            }
            return null;
        }
        /// <summary>
        /// Builds the same framing as the client's SendCommand; a command with no lines comes out
        /// as type\n0\n.
        /// </summary>
        public String Output(LobbyCommand message)
        {
            List<String> contents = message.ToCommands();
            StringBuilder builder = new StringBuilder();
            builder.Append(message.GetMessageType());
            builder.Append("\n");
            builder.Append(contents.Count());
            builder.Append("\n");
            if (contents.Count() > 0)
            {
                builder.Append(String.Join("\n", contents));
                builder.Append("\n");
            }
            return builder.ToString();
        }
    }
}
