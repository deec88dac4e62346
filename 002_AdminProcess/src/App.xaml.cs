/*
 * On startup, deletes any SetFirewall.log in the write folder, starts a fresh debug-level log
 * there, then reads the command-line arguments to add or remove firewall port entries and shuts
 * the application down. Exec reads commands left to right, and each command consumes its own fixed
 * number of values, so several can be chained in one run.
 */
using com.garvilin.Common.IO;
using com.garvilin.Common.Log;
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows;

namespace AdminProcess
{
    /// <summary>
    /// App.xaml の相互作用ロジック
    /// </summary>
    public partial class App : Application
    {
        private async void OnStartup(object sender, StartupEventArgs e)
        {
            // Removing the old log means each run's log holds only that run's entries.
            if (await PathManager.GetWriteFolder().IsExist("SetFirewall.log"))
            {
                await ((await PathManager.GetWriteFolder().GetFile("SetFirewall.log", false)) ).Delete();
            }
            // The logger must exist before Exec runs, because Exec and the catch block write
            // through LogWriter.Instance.
            LogWriter.Instance = new LogWriterFile((await PathManager.GetWriteFolder().GetFile("SetFirewall.log", true)).PathName);
            LogWriter.Instance.Level = LogWriter.LogLevel.Debug;
            try
            {
                this.Exec(e.Args);
            }
            catch (Exception ex)
            {
                // A failure ends any remaining commands; only its message is logged.
                LogWriter.Instance.Out("AdminProcess Error:" + ex.Message, LogWriter.LogLevel.Debug);
            }
            finally
            {
                // Always shut down, even after an error: the helper has no window, so nothing
                // else ends it.
                this.Shutdown();
            }


        }

        private void Exec(string[] args)
        {
            // With no arguments nothing happens, and the finally block still shuts the application
            // down.
            if (args.Count() < 1)
            {
                return;
            }

            int i = 0;
            while (i < args.Count())
            {

                if (args[i] == "/openport")
                {
                    i++;
                    // /openport takes four values after it: label, program path, description and
                    // port. If fewer remain, this and every later command are skipped.
                    if (args.Count() < i + 4)
                    {
                        return;
                    }
                    LogWriter.Instance.Out("OpenPort start", LogWriter.LogLevel.Info);
                    string entryPath = System.Reflection.Assembly.GetEntryAssembly().Location;
                    string label = args[i++];
                    // The program path is taken as relative to the entry assembly's folder, so
                    // "tool.exe" becomes that folder plus "tool.exe".
                    string path = Path.Combine(Path.GetDirectoryName(entryPath), args[i++]);
                    string description = args[i++];
                    // The port, the fourth value on the command line, is passed third here, before
                    // the description.
                    new com.garvilin.Common.Net.Firewall().AddPort(label, path, args[i++], description);

                    LogWriter.Instance.Out("OpenPort end", LogWriter.LogLevel.Info);
                }
                else if (args[i] == "/closeport")
                {
                    i++;
                    // /closeport takes two values after it: program path and port.
                    if (args.Count() < i + 2)
                    {
                        return;
                    }
                    LogWriter.Instance.Out("ClosePort start", LogWriter.LogLevel.Info);
                    string entryPath = Assembly.GetEntryAssembly().Location;
                    string path = Path.Combine(Path.GetDirectoryName(entryPath), args[i++]);
                    new com.garvilin.Common.Net.Firewall().DeletePort(path, args[i++]);
                    LogWriter.Instance.Out("ClosePort end", LogWriter.LogLevel.Info);
                }
                else
                {
                    // An unrecognised argument stops parsing, so any later commands are ignored;
                    // for example, "/openport a b c 80 /closeport b 80" runs both commands.
                    break;
                }
            }
        }
    }
}
