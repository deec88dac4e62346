/*
 * Defines the "p" lobby message, which carries no fields: FromCommands ignores its input and
 * ToCommands returns an empty list. The factory creates a new instance on each call.
 */
using System.Collections.Generic;
namespace com.garvilin.Common.Net
{
    public class LobbyCommandPingFactory : LobbyCommandFactory
    {
        public LobbyCommand Create()
        {
            return new LobbyCommandPing();
        }
    }
    public class LobbyCommandPing : LobbyCommand
    {
        public override string GetMessageType()
        {
            return "p";
        }

        public LobbyCommandPing()
        {
        }
        public override void FromCommands(List<string> commands)
        {
        }
        public override List<string> ToCommands()
        {
            return new List<string> { };
        }
    }
}
