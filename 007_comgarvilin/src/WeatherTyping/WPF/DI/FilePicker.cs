/*
 * Shows the standard Windows open or save dialog and returns the chosen paths, each path used as
 * both the name and the file name of its tuple, or null when the user cancels. The dialog starts
 * in the given directory, or in the user's personal folder when none is given. Its single filter
 * entry lists every extension passed in.
 */
using com.garvilin.Common.DI;
using System;
using System.Collections.Generic;
using System.Linq;
using com.garvilin.Common.Resource;
using System.Threading.Tasks;

namespace com.garvilin.WeatherTyping.WPF.DI
{
    public class FilePicker : com.garvilin.Common.DI.IFilePicker
    {
        public async Task<(string name, string fileName)[]> PickFile(bool save, string title, string directory, string filter, List<string> mimeType, List<string> ext, string button, bool multi)
        {
            if (directory == null)
            {
                directory = System.Environment.GetFolderPath(System.Environment.SpecialFolder.Personal);
            }
            if (save)
            {
                Microsoft.Win32.SaveFileDialog saveFileDialog = new Microsoft.Win32.SaveFileDialog();
                // Builds the pattern list from the extensions, e.g. ext ["txt","csv"] gives
                // "*.txt; *.csv", so filter "Text" becomes "Text(*.txt; *.csv)| *.txt; *.csv". The
                // part before the bar is the label and the part after it holds the patterns.
                string allExt = String.Join("; ", ext.Select(x => "*." + x));
                saveFileDialog.Filter = filter + "(" + allExt + ")| " + allExt;
                saveFileDialog.InitialDirectory = directory;

                // ShowDialog returns bool?, so only an explicit true counts as a choice, and false
                // or null gives the caller null.
                if (saveFileDialog.ShowDialog() == true)
                {
                    // The paths are already known here, so Task.FromResult only fits the async
                    // signature.
                    return await Task.FromResult( saveFileDialog.FileNames.Select(x => (x, x)).ToArray());
                }
                else
                {
                    return null;
                }
            }
            else
            {
                Microsoft.Win32.OpenFileDialog openFileDialog = new Microsoft.Win32.OpenFileDialog();
                string allExt = String.Join("; ", ext.Select(x => "*." + x));
                openFileDialog.Filter = filter + "(" + allExt + ")| " + allExt;
                openFileDialog.InitialDirectory = directory;
                // Multiselect is set only on the open dialog.
                openFileDialog.Multiselect = multi;
                if (openFileDialog.ShowDialog() == true)
                {
                    return await Task.FromResult(openFileDialog.FileNames.Select(x => (x, x)).ToArray());
                }
                else
                {
                    return null;
                }
            }
        }
    }
}
