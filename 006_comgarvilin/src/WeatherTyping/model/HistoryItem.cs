/*
 * Holds one stored typing result: the word list it used, its date, word count, comment and one
 * PlayerScore per player. It also computes the check string that ties those values together.
 * getCheckAll packs the word author and name, the date fields, the word count and every score's
 * fields into a byte buffer with PutString and PutInt, passes it to the native getCheck and
 * returns the output as hex. Compare and the readers match that hex against the stored Check.
 * getCheckLocal builds a shorter buffer from the local player only. The setters of No, Comment and
 * the three flags raise PropertyChanged so bound views refresh.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using com.garvilin.Common.Log;
using com.garvilin.Common.Resource;
using com.garvilin.Common.UI;
using com.garvilin.WeatherTyping.game;
using com.garvilin.Common;
using System.Collections.ObjectModel;
using com.garvilin.Common.Primitive;
using System.ComponentModel;

namespace com.garvilin.WeatherTyping.model.history
{
	public class HistoryItem : ISmartListItem, INotifyPropertyChanged
	{
		/// <summary>
		/// Newest result format number. In the checks below, Version values from 300 to 402 use the
		/// older input-method layout.
		/// </summary>
		public const int CurrentVersion = 404;

		public event PropertyChangedEventHandler PropertyChanged;

		public int Rank { get; set; }

		int _no;
		public int No
		{
			get
			{
				return _no;
			}
			// Raises PropertyChanged on every set, even when the value has not changed.
			set
			{
				this._no = value;
				if (PropertyChanged != null)
				{
					PropertyChanged(this,
						new System.ComponentModel.PropertyChangedEventArgs("No"));
				}
			}
		}
		public int Version { get; set; }
		public string WordAuthor { get; set; }
		public string WordLanguage { get; set; }
		public string WordName { get; set; }
		/// <summary>
		/// The year, month, day, hour, minute and second of Date are hashed into the check, so
		/// changing Date invalidates Check; DateLocal is not hashed.
		/// </summary>
		public DateTime Date { get; set; }
		/// <summary>
		/// Date in local time, for display.
		/// </summary>
		public DateTime DateLocal { get; set; }
		public string Platform { get; set; }
		public int Words { get; set; }
		public List<string> WordHistory { get; set; }
		string _comment;
		public string Comment
		{
			get
			{
				return _comment;
			}
			set
			{
				this._comment = value;
				if (PropertyChanged != null)
				{
					PropertyChanged(this,
						new System.ComponentModel.PropertyChangedEventArgs("Comment"));
				}
			}
		}
		public ObservableCollection<ISmartListItem> PlayerScores { get; set; }
		/// <summary>
		/// With exactly one score, that score is returned whatever its PlayerType. Otherwise it is
		/// the first score whose PlayerType is "Local Player", or null when none matches, which
		/// includes an empty list.
		/// </summary>
		public HistoryItem.PlayerScore LocalScore
		{
			get
			{
				if (PlayerScores.Count() == 1)
				{
					return PlayerScores[0] as HistoryItem.PlayerScore;
				}
				var displays = from x in PlayerScores
							   where (x as HistoryItem.PlayerScore).PlayerType == "Local Player"
							   select x;
				if (displays.Count() <= 0)
				{
					return null;
				}
				return displays.First() as HistoryItem.PlayerScore;
			}
		}
		public string LinkLabel
		{
			get
			{
				return ResourceManager.Instance.GetString(null, "RankDetail", null);
			}
		}
		public string Replay { get; set; }
		/// <summary>
		/// Hex string produced by getCheckAll. The V2 reader drops items whose recomputed value
		/// differs from it, and the V1 reader sets it afresh after verifying the old check.
		/// </summary>
		public string Check { get; set; }
		bool _isEnableReplay;
		/// <summary>
		/// Whether the replay file of this result is there (History.UpdateCache).
		/// </summary>
		public bool IsEnableReplay
		{
			get { return _isEnableReplay; }
			set { _isEnableReplay = value; PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("IsEnableReplay")); }
		}
		bool _isEnableUpload;
		/// <summary>
		/// Whether this result may go to the web ranking (History.UpdateCache).
		/// </summary>
		public bool IsEnableUpload
		{
			get { return _isEnableUpload; }
			set { _isEnableUpload = value; PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("IsEnableUpload")); }
		}
		bool _isSelected;
		public bool IsSelected
		{
			get { return _isSelected; }
			set { _isSelected = value; PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("IsSelected")); }
		}

		/// <summary>
		/// Whether item holds the same result: the check covers its word, date and scores.
		/// </summary>
		public bool Compare(HistoryItem item)
		{
			return item.Check == Check;
		}

		public class PlayerScore : ISmartListItem
		{
			public int Rank { get; set; }

			/// <summary>
			/// The Player of a result just played; not stored.
			/// </summary>
			public object Player { get; set; }
			public bool IsGallery { get; set; }
			public string PlayerType { get; set; }
			public string Name { get; set; }
			public Color Color { get; set; }

			public int Speed { get; set; }
			/// <summary>
			/// Integer division, so any fraction is dropped.
			/// </summary>
			public int SpeedDisplay { get { return Speed / History.SPEED_ADJUST; } }
			public double SpeedD { get; set; }
			public List<int?> SpeedHistory { get; set; }

			public int Accuracy { get; set; }
			public double AccuracyD { get; set; }
			public List<int?> AccuracyHistory { get; set; }

			public int Complete { get; set; }
			public List<int> CompleteHistory { get; set; }
			public string InputMethod { get; set; }
			public string InputMethodName { get; set; }
			public string InputMethodAuthor { get; set; }
			public int InputMethodVersion { get; set; }
			public Dictionary<string, double?> InputMethodWeight { get; set; }
			/// <summary>
			/// The languages of the words played, for the input method's weights.
			/// </summary>
			public List<string> Languages { get; set; }

			public int TotalPoint { get; set; }

			public override string ToString()
			{
				return Name + " " + TotalPoint;
			}
		}

		/// <summary>
		/// Only PlayerScores is created here. WordHistory and each score's history lists stay null
		/// until a reader fills them, and getCheckAll enumerates the history lists.
		/// </summary>
		public HistoryItem()
		{
			PlayerScores = new ObservableCollection<ISmartListItem>();
		}

		/// <summary>
		/// Writes the UTF-8 bytes with no length prefix or terminator, so adjacent strings run
		/// together in the buffer.
		/// </summary>
		private void PutString(List<byte> buf, string value)
		{
			buf.AddRange(System.Text.Encoding.UTF8.GetBytes(value));
		}

		/// <summary>
		/// Appends the value big-endian in four bytes; for example 404 (0x194) becomes 00 00 01 94.
		/// </summary>
		private void PutInt(List<byte> buf, int value)
		{
			buf.Add((byte)(value >> 24));
			buf.Add((byte)((value & 0xFFFFFF) >> 16));
			buf.Add((byte)((value & 0xFFFF) >> 8));
			buf.Add((byte)(value & 0xFF));
		}

		public string getCheckAll()
		{
			var bin = new List<byte>();
			PutString(bin, this.WordAuthor);
			PutString(bin, this.WordName);
			PutInt(bin, this.Date.Year);
			PutInt(bin, this.Date.Month);
			PutInt(bin, this.Date.Day);
			PutInt(bin, this.Date.Hour);
			PutInt(bin, this.Date.Minute);
			PutInt(bin, this.Date.Second);
			PutInt(bin, this.Words);
			// Scores are hashed in list order, so reordering PlayerScores changes the check. Each
			// entry is cast to PlayerScore and its three history lists are enumerated.
			for (var i = 0; i < this.PlayerScores.Count(); i++)
			{
				var score = this.PlayerScores[i] as HistoryItem.PlayerScore;
				PutString(bin, score.Name);
				PutString(bin, score.Color.ToString());
				PutInt(bin, score.Speed);
				foreach (var h in score.SpeedHistory)
				{
					// A null history entry hashes as 0, so a null and a real 0 give the same
					// check.
					PutInt(bin, h.HasValue ? (h.Value) : 0);
				}
				PutInt(bin, score.Accuracy);
				foreach (var h in score.AccuracyHistory)
				{
					PutInt(bin, h.HasValue ? (h.Value) : 0);
				}
				PutInt(bin, score.Complete);
				foreach (var h in score.CompleteHistory)
				{
					PutInt(bin, h);
				}
				// Versions 300 to 402 hash the single InputMethod string; every other version
				// hashes the author and then the name.
				if (Version >= 300 && Version <= 402)
				{
					PutString(bin, score.InputMethod);
				}
				else
				{
					PutString(bin, score.InputMethodAuthor);
					PutString(bin, score.InputMethodName);
				}
				PutInt(bin, score.TotalPoint);
			}
			// Native check mode 2 writes CheckSize bytes. A non-zero return is logged in hex and
			// turned into a score-load error.
			var output = new byte[CommonNative.CheckSize];
			var rtn = CommonNative.Instance.Functions.getCheck(2, bin.ToArray(), bin.Count, output, output.Length);
			if (rtn != 0)
			{
				LogWriter.Instance.Out("HistoryItem:getCheck:" + rtn.ToString("x"), LogWriter.LogLevel.Warning);
				throw new System.Exception(ResourceManager.Instance.GetString(null, "ErrorScoreLoad", null));
			}
			// BitConverter gives dash-separated uppercase hex; removing the dashes leaves two hex
			// digits per byte.
			return BitConverter.ToString(output).Replace("-", "");
		}

		/// <summary>
		/// Uses the same header as getCheckAll, followed only by the given name, the local score's
		/// input-method fields and its total point; speed, accuracy and histories are not hashed.
		/// Here every Version up to 402 hashes the InputMethod string.
		/// </summary>
		public string getCheckLocal(string name)
		{
			var bin = new List<byte>();
			PutString(bin, this.WordAuthor);
			PutString(bin, this.WordName);
			PutInt(bin, this.Date.Year);
			PutInt(bin, this.Date.Month);
			PutInt(bin, this.Date.Day);
			PutInt(bin, this.Date.Hour);
			PutInt(bin, this.Date.Minute);
			PutInt(bin, this.Date.Second);
			PutInt(bin, this.Words);
			var score = this.LocalScore;
			PutString(bin, name);
			if (Version <= 402)
			{
				PutString(bin, score.InputMethod);
			}
			else
			{
				PutString(bin, score.InputMethodAuthor);
				PutString(bin, score.InputMethodName);
			}
			PutInt(bin, score.TotalPoint);
			var output = new byte[CommonNative.CheckSize];
			var rtn = CommonNative.Instance.Functions.getCheck(2, bin.ToArray(), bin.Count, output, output.Length);
			if (rtn != 0)
			{
				LogWriter.Instance.Out("HistoryItem:getCheck:" + rtn.ToString("x"), LogWriter.LogLevel.Warning);
				throw new System.Exception(ResourceManager.Instance.GetString(null, "ErrorScoreLoad", null));
			}
			return BitConverter.ToString(output).Replace("-", "");
		}

		public override string ToString()
		{
			// A null LocalScore adds nothing after the space.
			return No.ToString() + " " + LocalScore;
		}
	}
}
