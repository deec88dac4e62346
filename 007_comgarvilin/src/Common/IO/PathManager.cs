/*
 * Resolves two lazily cached folders. The read folder is the directory of the executing assembly.
 * The write folder is that same directory, unless it lies under Program Files; then the same
 * relative path under the user's application data folder is used, and created if missing. Both are
 * held in static fields, so the first call fixes them for the rest of the process.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;

namespace com.garvilin.Common.IO
{
    public class PathManager
    {
        private static Folder _readFolder = null;
        private static Folder _writeFolder = null;
        public static async Task InitFolder()
        {
            await Task.FromResult<Task>(null);
        }
        public static Folder GetReadFolder()
        {
            if (_readFolder != null)
            {
                return _readFolder;
            }
            else
            {
                _readFolder = new Folder(Path.GetDirectoryName(System.Reflection.Assembly.GetExecutingAssembly().Location));
            }
            return _readFolder;
        }
        public static string GetWritePath()
        {
            return GetWriteFolder().PathName;
        }

        public static Folder GetWriteFolder()
        {
            if (_writeFolder != null)
            {
                return _writeFolder;
            }
            else
            {
                string dir = Path.GetDirectoryName(System.Reflection.Assembly.GetExecutingAssembly().Location);

                string pgDir = Environment.GetFolderPath(Environment.SpecialFolder.ProgramFiles);
                string appDir = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData);


                // Where no Program Files folder exists (an empty name), the exe folder is used.
                if (pgDir != "" && dir.StartsWith(pgDir))
                {
                    //revert to user dir
                    string dest = dir.Substring(pgDir.Count() + 1);
                    // With ProgramFiles at "C:\Program Files" and the assembly in "C:\Program
                    // Files\App\bin", dest is "App\bin" (the +1 skips the separator), and the
                    // write folder becomes "App\bin" under ApplicationData.
                    dir = Path.Combine(appDir, dest);
                }
                if (!Directory.Exists(dir))
                {
                    Directory.CreateDirectory(dir);
                }
                _writeFolder = new Folder(dir);
            }
            
            return _writeFolder;
        }
    }

}
