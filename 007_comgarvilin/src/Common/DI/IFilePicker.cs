using System.Collections.Generic;
using System.Threading.Tasks;

namespace com.garvilin.Common.DI
{
    /// <summary>
    /// The platform's open and save dialog. Returns the chosen files as (display name, path), or
    /// null when the user cancels.
    /// </summary>
    public interface IFilePicker
    {
        Task<(string name, string fileName)[]> PickFile(bool save, string title, string directory, string filter, List<string> mimeType, List<string> ext, string button, bool multi = false);
    }
}
