/*
 * Keeps the WordMaker settings in one static instance and saves them as UTF-8 XML in the writable
 * data directory, under a file name read from the common_wt resources. ReadConfig loads the file,
 * then adds default window, splitter and list column layouts to the WindowSizeManager before
 * calling its ReadConfig. WriteConfig first calls the manager's WriteConfig, then serializes this
 * object. CommonWT.Init must have run first so that the file name can be resolved.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Windows;
using System.IO;

using com.garvilin.Common.Util;
using com.garvilin.Common.UI.WPF;
using com.garvilin.Common.Log;
using com.garvilin.Common.Resource;
using com.garvilin.WeatherTyping;

namespace com.garvilin.WordMaker
{
  public class WordMakerConfig : Config
  {
    public static WordMakerConfig Instance { get; private set; }

    static WordMakerConfig()
    {
      Instance = new WordMakerConfig();
    }

    public WindowSizeManager SizeManager { get; private set; }


    public WordMakerConfig() : base()
    {
      SizeManager = new WindowSizeManager(this, "UI");
    }


    public void ReadConfig()
    {
      string path = Path.Combine(
        com.garvilin.Common.IO.PathManager.GetWritePath(),
        ResourceManager.Instance.GetString ( WeatherTyping.CommonWT.ResourceModule, "ConfigFile" )
        );

      ConfigReaderXML reader = new ConfigReaderXML();

      try
      {
        using (StreamReader sr = new StreamReader(path, Encoding.GetEncoding("UTF-8")) )
        {
          reader.Read (this, sr);
        }
      }
      catch (FileNotFoundException) { }
      catch (Exception e)
      {
        LogWriter.Instance.Out("WeatherTypingConfig:ReadConfig:" + e.Message, LogWriter.LogLevel.Error);
        LogWriter.Instance.Out(e.ToString(), LogWriter.LogLevel.Error);
      }

      SizeManager.Windows.Add(new WindowSizeManager.WindowInformation
      {
        WindowName = "Main",
        PosAndSize = new Rect(100, 50, 800, 600)
      });

      SizeManager.Splitters.Add(new WindowSizeManager.SplitterInformation
      {
        GridName = "Splitter",
        Widths = new List<double?> { 4, null, 5 }
      });

      SizeManager.Columns.Add(new WindowSizeManager.ColumnInformation
      {
         SmartListViewName = "Word",
         ColumnInfo = new List<WindowSizeManager.Column> { 
           new WindowSizeManager.Column { Width = 200 },
           new WindowSizeManager.Column { Width = 200 }
         }
      });

      SizeManager.ReadConfig();
    }


    public void WriteConfig()
    {
      // Runs before serialization so that whatever layout state the manager stores into this
      // config, which it was given at construction, goes into the file.
      SizeManager.WriteConfig();

      string path = Path.Combine(
        com.garvilin.Common.IO.PathManager.GetWritePath(),
        ResourceManager.Instance.GetString ( WeatherTyping.CommonWT.ResourceModule, "ConfigFile" )
        );

      ConfigWriterXML writer = new ConfigWriterXML();
      // The file is opened for overwrite (append false) outside the try, so only errors raised
      // while writing the XML are logged here.
      using (StreamWriter sw = new StreamWriter(path, false, Encoding.GetEncoding("UTF-8")))
      {
        try
        {
          writer.Write(this, sw);
        }
        catch (Exception e)
        {
          LogWriter.Instance.Out("WeatherTypingConfig:WriteConfig:" + e.Message, LogWriter.LogLevel.Error);
          LogWriter.Instance.Out(e.ToString(), LogWriter.LogLevel.Error);
        }
      }
    }
  }
}
