namespace com.garvilin.WeatherTyping.common
{
  /// <summary>
  /// Subclasses set _version; it is 0 until they do.
  /// </summary>
  public abstract class ApplicationVersion
  {
    protected int _version;

    public ApplicationVersion()
    {
    }

    public int GetVersion()
    {
      return _version;
    }
  }
}
