using com.garvilin.Common.IO;
using System.Threading.Tasks;

namespace com.garvilin.WeatherTyping.model {
    /// <summary>
    /// Fills the History passed in rather than returning one; await the Task before using it.
    /// </summary>
    public interface IHistoryReader {
        /// <summary>
        /// 指定したファイルから History を読み込みます。
        /// </summary>
        /// <param name="history"></param>
        /// <param name="file"></param>
        /// <returns></returns>
        Task Read(History history, File file);
    }
}
