using System.IO;

namespace com.garvilin.Common.Sound
{
    /// <summary>
    /// Fills a Music from a stream in one file format.
    /// </summary>
    public interface IMusicReader
    {
        void Read(Music music, Stream reader);
    }
}
