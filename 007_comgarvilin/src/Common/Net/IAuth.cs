namespace com.garvilin.Common.Net
{
    /// <summary>
    /// A page that can show the proxy sign-in popup; MainPage.ProxyAuth asks the current page for
    /// it when a proxy wants credentials.
    /// </summary>
    public interface IAuth
    {
        ProxyAuth GetProxyAuth();
    }
}
