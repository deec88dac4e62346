/*
 * Works out on first use the folder holding the executing assembly, for reading, and a folder for
 * writing, caching them in static fields. The write folder is the assembly folder unless that lies
 * under Program Files; then the part below Program Files is moved under the roaming
 * ApplicationData folder, and that folder is created. The string and Folder variants compute and
 * cache their results separately.
 */
namespace com.garvilin.Common.IO
{
    using System;
    using System.Reflection;
    using System.IO;
    using System.Linq;
    using Log;

    public class PathManager
    {
        private static string _read = null;
        private static string _write = null;
        private static Folder _readFolder = null;
        private static Folder _writeFolder = null;

        public static string GetReadPath()
        {
            if (_read == null)
            {
                _read = Path.GetDirectoryName(
                    System.Reflection.Assembly.GetExecutingAssembly().Location);
            }
            return _read;
        }
        public static Folder GetReadFolder()
        {
            if(_readFolder == null)
            {
                _readFolder = new Folder(Path.GetDirectoryName(
                    System.Reflection.Assembly.GetExecutingAssembly().Location));
            }
            return _readFolder;
        }
        public static string GetWritePath()
        {
            if (_write == null)
            {
                try
                { 
                _write = Path.GetDirectoryName(
                    System.Reflection.Assembly.GetExecutingAssembly().Location);

                string readpath = System.Environment.GetFolderPath(System.Environment.SpecialFolder.ProgramFiles);
                string writepath = System.Environment.GetFolderPath(System.Environment.SpecialFolder.ApplicationData);
                if (_write.StartsWith(readpath))
                {
                    // Example: an assembly folder of C:\Program Files\Tool\bin under a Program
                    // Files path of C:\Program Files leaves Tool\bin once the separator is skipped
                    // (+1), and that subpath is placed under ApplicationData.
                    var ap = _write.Substring(readpath.Count() + 1);
                    _write = Path.Combine(writepath, ap);
                    // フォルダ
                    if (!new Folder(_write).IsExistNoAsync())
                    {
                        Folder.Create(_write);
                    }
                }
                }
                catch (Exception ex)
                {
                    // Logged, not rethrown: if _write was already assigned, that value is returned
                    // and kept; otherwise null is returned and the next call tries again.
                    LogWriter.Instance.Out("Can't write " + _write + " " + ex.Message, LogWriter.LogLevel.LOG_ERROR);
                }
            }
            return _write;
        }
        /// <summary>
        /// Cached apart from GetWritePath; here errors are not caught, and the resulting folder is
        /// created if missing, whether or not it was moved out of Program Files.
        /// </summary>
        public static Folder GetWriteFolder()
        {
            if(_writeFolder != null)
            {
                return _writeFolder;
            }

            string writepath = Path.GetDirectoryName(
                System.Reflection.Assembly.GetExecutingAssembly().Location);

            string readpath = System.Environment.GetFolderPath(System.Environment.SpecialFolder.ProgramFiles);
            string appdata = System.Environment.GetFolderPath(System.Environment.SpecialFolder.ApplicationData);

            if (writepath.StartsWith(readpath))
            {
                var ap = writepath.Substring(readpath.Count() + 1);
                writepath = Path.Combine(appdata, ap);
            }
            if (!Directory.Exists(writepath))
            {
                Directory.CreateDirectory(writepath);
            }
            _writeFolder = new Folder(writepath);
            return _writeFolder;
        }
    }
}
