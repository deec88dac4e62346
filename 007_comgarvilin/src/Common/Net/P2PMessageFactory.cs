namespace com.garvilin.Common.Net
{
    /// <summary>
    /// Builds an empty message of one type; P2PMessageBuilder fills it with FromBinary.
    /// </summary>
    public interface P2PMessageFactory
    {
        P2PMessage Create();
    }
}
