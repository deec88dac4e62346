using System;

namespace com.garvilin.Common.DI
{
    /// <summary>
    /// The version of the installed program, or null when it cannot be read.
    /// </summary>
    public interface IAppVersion
    {
        Version GetVersion();
    }
}
