/*
 * Creates empty P2PMessageAddPlayer instances for P2PMessageBuilder to fill from received
 * payloads.
 */
namespace com.garvilin.Common.Net
{
    public class P2PMessageAddPlayerFactory : P2PMessageFactory
    {
        public P2PMessage Create()
        {
            return new P2PMessageAddPlayer();
        }
    }
}
