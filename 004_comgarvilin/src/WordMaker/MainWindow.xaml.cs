using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using Microsoft.Win32;

using com.garvilin.Common.IO;
using com.garvilin.Common.Log;
using com.garvilin.Common.Resource;
using com.garvilin.Common.Security;
using com.garvilin.Common.UI;
using com.garvilin.WeatherTyping.model.word;
using File = com.garvilin.Common.IO.File;
using SmartListView = com.garvilin.Common.UI.WPF.SmartListView;

namespace com.garvilin.WordMaker
{
  /// <summary>
  /// The word-list editor: a word list's name, author, language and memo, its parts, and the words
  /// of the selected part in the list "Word" (display, reading). Saving signs the list with the
  /// local key.
  /// </summary>
  public partial class MainWindow : Window
  {
    /// <summary>
    /// The languages the list offers (LangJapanese, LangEnglish), as the word model stores them.
    /// </summary>
    private static readonly string[] Languages = { "ja-JP", "en-US" };

    private WordSourceLocal _source;
    private string _path;
    private bool _modified;
    private bool _closing;

    private static string Res(string key)
    {
      return ResourceManager.Instance.GetString(WeatherTyping.CommonWT.ResourceModule, key);
    }

    public MainWindow()
    {
      InitializeComponent();

      Title = Res("Title");
      _new.Content = Res("New");
      _open.Content = Res("Ref");
      _save.Content = Res("Save");
      _nameLabel.Content = Res("WordName");
      _authorLabel.Content = Res("WordAuthor");
      _languageLabel.Content = Res("Language");
      _memoLabel.Content = Res("WordMemo");
      _partLabel.Content = Res("Part");
      _addPart.Content = Res("AddPart");
      _deletePart.Content = Res("DeletePart");
      _addWord.Content = Res("AddWord");
      _deleteWord.Content = Res("DeleteWord");
      _language.ItemsSource = new[] { Res("LangJapanese"), Res("LangEnglish") };

      Word.Init(new ObservableCollection<SmartListView.ColumnInfo>
      {
        new SmartListView.ColumnInfo { type = SmartListView.ColumnType.Editable, PropertyName = "Kanji", HeaderName = Res("HeaderKanji") },
        new SmartListView.ColumnInfo { type = SmartListView.ColumnType.Editable, PropertyName = "Hira", HeaderName = Res("HeaderHira") },
      });
      Word.EditCallback = (item, name, oldItem, newItem) => _modified = true;

      WordMakerConfig.Instance.SizeManager.WindowInit(this);
      WordMakerConfig.Instance.SizeManager.SplitterInit(Splitter);
      WordMakerConfig.Instance.SizeManager.ColumnInit(Word);

      SetSource(NewSource(), null);
    }

    /// <summary>
    /// An empty list of one part, in the language of the UI.
    /// </summary>
    private static WordSourceLocal NewSource()
    {
      WordSourceLocal source = new WordSourceLocal();
      source.Language = CultureInfo.CurrentUICulture.Name == "ja-JP" ? "ja-JP" : "en-US";
      source.Words.Add(new ObservableCollection<ISmartListItem>());
      return source;
    }

    private void SetSource(WordSourceLocal source, string path)
    {
      if (_source != null)
      {
        _source.PropertyChanged -= OnSourceChanged;
      }
      _source = source;
      _path = path;
      DataContext = _source;
      _language.SelectedIndex = Array.IndexOf(Languages, _source.Language);
      _parts.SelectedIndex = 0;
      _source.PropertyChanged += OnSourceChanged;
      _modified = false;
    }

    private void OnSourceChanged(object sender, PropertyChangedEventArgs e)
    {
      _modified = true;
    }

    private static string WordFolder()
    {
      return Path.Combine(PathManager.GetWritePath(), Res("FolderWord"));
    }

    /// <summary>
    /// Reads a word list through the word model; only a local list (parts of words) can be edited.
    /// </summary>
    public static async Task<WordSourceLocal> Read(string path)
    {
      WordSourceLocal source = await new WordSourceFactory().CreateWordSource(new File(path), false) as WordSourceLocal;
      if (source == null)
      {
        throw new Exception(Res("ErrorWordLoad"));
      }
      return source;
    }

    /// <summary>
    /// The first problem that keeps the list from being saved, or null.
    /// </summary>
    private string CheckSave()
    {
      if (string.IsNullOrEmpty(_source.Name))
      {
        return Res("ErrorWordName");
      }
      if (_source.Words.Any(part => part.Count == 0))
      {
        return Res("ErrorNoWord");
      }
      if (_source.Words.Any(part => part.Cast<Words.Word>().Any(w => string.IsNullOrWhiteSpace(w.Kanji) || string.IsNullOrWhiteSpace(w.Hira) || w.Kanji.Contains(" ") || w.Hira.Contains(" "))))
      {
        return Res("ErrorEmptyWord");
      }
      return null;
    }

    /// <summary>
    /// Writes the list signed with the local key, to its file or, for a new list, to the file the
    /// user names in the word folder.
    /// </summary>
    private async Task<bool> Save()
    {
      string error = CheckSave();
      if (error != null)
      {
        MessageBox.Show(this, error, Res("Title"));
        return false;
      }
      string path = _path;
      if (path == null)
      {
        SaveFileDialog dlg = new SaveFileDialog { Filter = Res("FileFilter"), DefaultExt = Res("WordExt"), InitialDirectory = WordFolder() };
        if (dlg.ShowDialog(this) != true)
        {
          return false;
        }
        path = dlg.FileName;
      }
      try
      {
        KeyManager.Instance.Name = _source.Author;
        await new WordSourceLocalWriterV2File(File.Create(path)).Write(_source, KeyManager.Instance.SignatureInfo);
        _path = path;
        _modified = false;
        return true;
      }
      catch (Exception ex)
      {
        LogWriter.Instance.Out("MainWindow:Save:" + ex.Message, LogWriter.LogLevel.Error);
        MessageBox.Show(this, Res("ErrorWordSave"), Res("Title"));
        return false;
      }
    }

    /// <summary>
    /// False when the user cancels or the save fails.
    /// </summary>
    private async Task<bool> SaveIfModified()
    {
      if (!_modified)
      {
        return true;
      }
      MessageBoxResult res = MessageBox.Show(this, Res("SaveConfirm"), Res("Title"), MessageBoxButton.YesNoCancel, MessageBoxImage.Question);
      if (res == MessageBoxResult.Cancel)
      {
        return false;
      }
      return res == MessageBoxResult.No || await Save();
    }

    private async void OnNew(object sender, RoutedEventArgs e)
    {
      if (await SaveIfModified())
      {
        SetSource(NewSource(), null);
      }
    }

    private async void OnOpen(object sender, RoutedEventArgs e)
    {
      if (!await SaveIfModified())
      {
        return;
      }
      OpenFileDialog dlg = new OpenFileDialog { Filter = Res("OpenFilter"), InitialDirectory = WordFolder() };
      if (dlg.ShowDialog(this) != true)
      {
        return;
      }
      try
      {
        SetSource(await Read(dlg.FileName), dlg.FileName);
      }
      catch (Exception ex)
      {
        LogWriter.Instance.Out("MainWindow:Open:" + ex.Message, LogWriter.LogLevel.Error);
        MessageBox.Show(this, ex.Message, Res("Title"));
      }
    }

    private async void OnSave(object sender, RoutedEventArgs e)
    {
      await Save();
    }

    private void OnLanguageChanged(object sender, SelectionChangedEventArgs e)
    {
      if (_language.SelectedIndex >= 0)
      {
        _source.Language = Languages[_language.SelectedIndex];
      }
    }

    private void OnPartChanged(object sender, SelectionChangedEventArgs e)
    {
      Word.ItemsSource = _parts.SelectedItem as ObservableCollection<ISmartListItem>;
    }

    /// <summary>
    /// A new empty part after the selected one.
    /// </summary>
    private void OnAddPart(object sender, RoutedEventArgs e)
    {
      int index = _parts.SelectedIndex + 1;
      _source.Words.Insert(index, new ObservableCollection<ISmartListItem>());
      _parts.SelectedIndex = index;
      _modified = true;
    }

    /// <summary>
    /// Removes the border of the selected part: its words join the part above it (the one below,
    /// for the first part).
    /// </summary>
    private void OnDeletePart(object sender, RoutedEventArgs e)
    {
      int index = _parts.SelectedIndex;
      if (index < 0 || _source.Words.Count < 2)
      {
        return;
      }
      if (MessageBox.Show(this, Res("DeletePartMessage"), Res("Title"), MessageBoxButton.YesNo, MessageBoxImage.Question) != MessageBoxResult.Yes)
      {
        return;
      }
      ObservableCollection<ISmartListItem> into = _source.Words[index == 0 ? 1 : index - 1];
      foreach (ISmartListItem word in _source.Words[index])
      {
        into.Add(word);
      }
      _source.Words.RemoveAt(index);
      _parts.SelectedItem = into;
      _modified = true;
    }

    private void OnAddWord(object sender, RoutedEventArgs e)
    {
      ObservableCollection<ISmartListItem> part = _parts.SelectedItem as ObservableCollection<ISmartListItem>;
      if (part == null)
      {
        return;
      }
      Words.Word word = new Words.Word { Language = _source.Language };
      part.Add(word);
      Word.SelectWithScroll(new ISmartListItem[] { word });
      _modified = true;
    }

    private void OnDeleteWord(object sender, RoutedEventArgs e)
    {
      ObservableCollection<ISmartListItem> part = _parts.SelectedItem as ObservableCollection<ISmartListItem>;
      if (part == null)
      {
        return;
      }
      foreach (ISmartListItem word in Word.SelectedItems.Cast<ISmartListItem>().ToList())
      {
        part.Remove(word);
      }
      _modified = true;
    }

    /// <summary>
    /// The first close asks to save; the window then closes with its sizes kept for the config.
    /// </summary>
    private async void OnClosing(object sender, CancelEventArgs e)
    {
      if (_closing)
      {
        WordMakerConfig.Instance.SizeManager.WindowUpdate(this);
        WordMakerConfig.Instance.SizeManager.SplitterUpdate(Splitter);
        WordMakerConfig.Instance.SizeManager.ColumnUpdate(Word);
        return;
      }
      e.Cancel = true;
      if (await SaveIfModified())
      {
        _closing = true;
        await Dispatcher.BeginInvoke(new Action(Close));
      }
    }
  }
}
