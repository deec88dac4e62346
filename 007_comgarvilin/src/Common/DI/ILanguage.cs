namespace com.garvilin.Common.DI
{
    /// <summary>
    /// The platform's user interface language, as a culture name such as "en-US".
    /// </summary>
    public interface ILanguage
    {
        string GetLanguage();
        void Changed();
    }
}
