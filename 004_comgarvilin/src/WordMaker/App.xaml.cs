/*
 * Runs the WPF application's startup and shutdown: OnStartup passes the command-line arguments to
 * Initialize, and OnExit calls Destroy. Initialize registers the resource modules, sets the UI
 * language from the current culture, opens a log file in the writable data directory and picks its
 * level, then loads the config and the key store. Destroy saves both back.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Markup;
using System.Globalization;
using System.IO;

using com.garvilin.Common;
using com.garvilin.Common.Log;
using com.garvilin.Common.Security;
using com.garvilin.WeatherTyping;

namespace com.garvilin.WordMaker
{
  /// <summary>
  /// App.xaml の相互作用ロジック
  /// </summary>
  public partial class App : Application
  {
    void Initialize(string[] args)
    {
      CommonWPF.Init();
      // Must run before ReadConfig, which looks up the config file name through the common_wt
      // module registered here.
      WeatherTyping.CommonWT.Init();

      // Set language to xml:lang
      FrameworkElement.LanguageProperty.OverrideMetadata(
              typeof(FrameworkElement),
              new FrameworkPropertyMetadata(
                  XmlLanguage.GetLanguage(CultureInfo.CurrentCulture.Name)));

      // Log ファイル出力先指定
      LogWriter.Instance = new LogWriterFile (Path.Combine(
        com.garvilin.Common.IO.PathManager.GetWritePath ( ),
        "WordMaker.log" ));

      // 起動引数にdebugがあったらログ出力をデバッグレベルにする
      if (args.Count() > 0 && args[0] == "debug")
      {
      		// Only the first argument is checked, and the Count guard keeps an empty array from
      		// being indexed, so starting with no arguments gives Error level.
      		LogWriter.Instance.Level = LogWriter.LogLevel.Debug;
      }
				else
				{
					LogWriter.Instance.Level = LogWriter.LogLevel.Error;
				}

      // 設定ファイルの読み込み
      WordMakerConfig.Instance.ReadConfig();

      // 暗号鍵の初期化
      KeyManager.Instance.Read();
    }


    void Destroy()
    {
      // 設定ファイルの書き込み
      WordMakerConfig.Instance.WriteConfig();

      // 暗号鍵の書き込み
      KeyManager.Instance.Write();
    }


    protected override void OnStartup(StartupEventArgs e)
    {
      base.OnStartup(e);

      Initialize(e.Args);
    }


    protected override void OnExit(ExitEventArgs e)
    {
      base.OnExit(e);

      Destroy();
    }
  }
}
