namespace com.garvilin.Lobby.view
{
  using System.IO;
  using System.Windows;
  using System.Windows.Controls;
  using System.Windows.Media.Imaging;

  using com.garvilin.Common.IO;
  using com.garvilin.Common.Resource;
  using System;

  /// <summary>
  /// 共通画面定義（ページ）
  /// 背景設定
  /// </summary>
  public class PageBase : Page
  {
    /// <summary>
    /// 背景画像
    /// </summary>
    static BitmapSource _background = new BitmapImage(new Uri(System.IO.Path.Combine(PathManager.GetWritePath(), ResourceManager.Instance.GetString(null, "FolderImage", null), "lobby.png")));

    /// <summary>
    /// 公開用の背景画像
    /// </summary>
    public BitmapSource PageBack { get { return _background; } }

    /// <summary>
    /// コンストラクタ
    /// </summary>
    public PageBase() { }
  }
}
