namespace com.garvilin.Common.Util
{
  /// <summary>
  /// Subclasses set _version; it is 0 until they do.
  /// </summary>
  public abstract class ApplicationVersion
  {
    /// <summary>
    /// The version the program runs as, set by the program at start.
    /// </summary>
    public static ApplicationVersion Instance { get; set; }

    protected int _version;

    public ApplicationVersion()
    {
    }

    public int GetVersion()
    {
      return _version;
    }

    /// <summary>
    /// Steps down to a peer's older version, so that both sides use what the older one knows.
    /// </summary>
    public virtual void AdjustVersion(int version)
    {
      if (version < _version)
      {
        _version = version;
      }
    }

    /// <summary>
    /// Whether P2P messages carry the sender's player ID.
    /// </summary>
    public virtual bool P2PMessagePlayerID()
    {
      return true;
    }
  }
}
