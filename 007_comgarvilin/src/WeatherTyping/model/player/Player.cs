using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;

using com.garvilin.Common.Primitive;
using com.garvilin.WeatherTyping.model.history;
using com.garvilin.WeatherTyping.model.input;
using com.garvilin.WeatherTyping.model.word;
using com.garvilin.WeatherTyping.plugin.input;
using com.garvilin.WeatherTyping.viewmodel;

namespace com.garvilin.WeatherTyping.model.player
{
    /// <summary>
    /// A player of a game: who it is, its input method, the word it types and its score. A player
    /// with an input filter follows its keys through the word's input automaton; a remote player
    /// without one takes each key's result and its typed string from its messages.
    /// </summary>
    public abstract class Player : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        public enum PlayerKind
        {
            Local,
            Remote,
            CPU,
            PrePlayer,
            WPM,
        }

        public PlayerKind Kind { get; protected set; }

        public string ID { get; set; }

        private string _name;
        public virtual string Name
        {
            get { return _name; }
            set { _name = value; OnPropertyChanged("Name"); }
        }

        private Color _playerColor;
        public Color PlayerColor
        {
            get { return _playerColor; }
            set { _playerColor = value; OnPropertyChanged("PlayerColor"); }
        }

        public string Platform { get; set; }

        /// <summary>
        /// The key the players are shown in order by.
        /// </summary>
        public virtual string Order { get; set; }

        private bool _isGallery;
        public bool IsGallery
        {
            get { return _isGallery; }
            set { _isGallery = value; OnPropertyChanged("IsGallery"); }
        }

        private bool _isHost;
        public bool IsHost
        {
            get { return _isHost; }
            set { _isHost = value; OnPropertyChanged("IsHost"); }
        }

        private bool _isRetired;
        public bool IsRetired
        {
            get { return _isRetired; }
            set { _isRetired = value; OnPropertyChanged("IsRetired"); }
        }

        private bool _isPenalty;
        public bool IsPenalty
        {
            get { return _isPenalty; }
            set { _isPenalty = value; OnPropertyChanged("IsPenalty"); }
        }

        private bool _isWaiting;
        /// <summary>
        /// Whether the player waits in the rule page for the game to start.
        /// </summary>
        public bool IsWaiting
        {
            get { return _isWaiting; }
            set { _isWaiting = value; OnPropertyChanged("IsWaiting"); }
        }

        /// <summary>
        /// Whether the player is in the game proper, after the count.
        /// </summary>
        public bool IsStarted
        {
            get { return _state == GameStateGame.Instance; }
        }

        /// <summary>
        /// Whether the word is still within its shown-only time (CalcWaitTime).
        /// </summary>
        public bool WaitTime { get; set; }

        private int _point;
        public int Point
        {
            get { return _point; }
            set { _point = value; OnPropertyChanged("Point"); }
        }

        private int _complete;
        /// <summary>
        /// Words completed in this game.
        /// </summary>
        public int Complete
        {
            get { return _complete; }
            set { _complete = value; OnPropertyChanged("Complete"); }
        }

        /// <summary>
        /// For each word ended, 1 when the player completed it, else 0.
        /// </summary>
        public List<int> CompleteHistory { get; set; } = new List<int>();

        private int _wordCount;
        /// <summary>
        /// Words ended in this game.
        /// </summary>
        public int WordCount
        {
            get { return _wordCount; }
            set { _wordCount = value; OnPropertyChanged("WordCount"); }
        }

        /// <summary>
        /// Percentage of right keys among the keys typed for the current word; 100 before any.
        /// </summary>
        public int WordAccuracy
        {
            get { return _wordInput + _wordMiss == 0 ? 100 : 100 * _wordInput / (_wordInput + _wordMiss); }
        }

        /// <summary>
        /// For each word ended, the speed (keys a minute times History.SPEED_ADJUST), null when
        /// the player typed nothing of it.
        /// </summary>
        public List<int?> SpeedHistory { get; set; } = new List<int?>();

        /// <summary>
        /// For each word ended, the percentage of right keys, null when the player typed nothing
        /// of it.
        /// </summary>
        public List<int?> AccuracyHistory { get; set; } = new List<int?>();

        /// <summary>
        /// Right keys in this game.
        /// </summary>
        public int TotalInput { get; set; }

        /// <summary>
        /// Wrong keys in this game.
        /// </summary>
        public int TotalMiss { get; set; }

        /// <summary>
        /// Active typing time in this game, in milliseconds.
        /// </summary>
        public int TotalTime { get; set; }

        public void AddTotalTime(int time)
        {
            TotalTime += time;
            _wordTime += time;
        }

        /// <summary>
        /// Seconds the player waits after a word is shown before it can type.
        /// </summary>
        public double Handicap { get; set; }

        public PlayerLevel Level { get; set; } = new PlayerLevel();

        /// <summary>
        /// Frames of actions taken (GetActions).
        /// </summary>
        public int Frame { get; set; }

        private long _frameTime;
        public virtual long FrameTime
        {
            get { return _frameTime; }
            set { _frameTime = value; }
        }

        private long _startTime;
        public virtual long StartTime
        {
            get { return _startTime; }
            set { _startTime = value; }
        }

        private long _endTime;
        public virtual long EndTime
        {
            get { return _endTime; }
            set { _endTime = value; }
        }

        private string _typedString = "";
        /// <summary>
        /// The part of the spelling typed.
        /// </summary>
        public virtual string TypedString
        {
            get { return _typedString; }
            set { _typedString = value; }
        }

        private string _missedString = "";
        /// <summary>
        /// The character a wrong key stopped at.
        /// </summary>
        public virtual string MissedString
        {
            get { return _missedString; }
            set { _missedString = value; }
        }

        private string _toTypeString = "";
        /// <summary>
        /// The part of the spelling still to type, after MissedString.
        /// </summary>
        public virtual string ToTypeString
        {
            get { return _toTypeString; }
            set { _toTypeString = value; }
        }

        private string _inputString;
        /// <summary>
        /// The whole spelling of the word; a remote player's comes from its messages.
        /// </summary>
        public virtual string InputString
        {
            get { return _inputString; }
            set { _inputString = value; }
        }

        private bool _isMiss;
        public virtual bool IsMiss
        {
            get { return _isMiss; }
            set { _isMiss = value; }
        }

        private int? _position;
        /// <summary>
        /// Characters of InputString typed; a remote player's comes from its messages.
        /// </summary>
        public virtual int? Position
        {
            get { return _position; }
            set { _position = value; }
        }

        private string _compositeString = "";
        /// <summary>
        /// The text a software keyboard composes.
        /// </summary>
        public string CompositeString
        {
            get { return _compositeString; }
            set { _compositeString = value; OnPropertyChanged("CompositeString"); }
        }

        /// <summary>
        /// Characters of CompositeString that follow the word.
        /// </summary>
        public int CompositeCorrect { get; set; }

        /// <summary>
        /// The languages of the words given in this game.
        /// </summary>
        public List<string> WordLanguages { get; set; } = new List<string>();

        public InputMethod CurrentInputMethod { get; set; }
        public IKeyCustom CurrentKeyCustom { get; set; }
        public IInputCustom CurrentInputCustom { get; set; }
        public InputKeyboardImpl CurrentKeyboard { get; set; }

        public bool IsInitInputMethod { get; private set; }

        /// <summary>
        /// The state of the word's automaton the player is in; null without an input filter or a
        /// word.
        /// </summary>
        protected InputAutomaton _current;
        private InputAutomaton _start;

        private string _typed = "";
        private bool _accepted;
        private int _wordInput;
        private int _wordMiss;
        private int _wordTime;
        private bool _completed;
        private GameState _state;
        private Queue<List<ExecCommand>> _actions = new Queue<List<ExecCommand>>();

        protected Player()
        {
        }

        public virtual void InitInputMethod(InputMethod inputmethod, IKeyCustom keyCustom, IInputCustom inputCustom, InputKeyboardImpl inputKeyboard)
        {
            CurrentInputMethod = inputmethod;
            CurrentKeyCustom = keyCustom;
            CurrentInputCustom = inputCustom;
            CurrentKeyboard = inputKeyboard;
            IsInitInputMethod = true;
        }

        /// <summary>
        /// Lets the next InitInputMethod of a game set the input method again.
        /// </summary>
        public void ResetInputMethod()
        {
            IsInitInputMethod = false;
        }

        /// <summary>
        /// Starts a word: its automaton from the input filter, and an empty typed string.
        /// </summary>
        public virtual void SetWord(string language, string kanji, string hira)
        {
            if (language != null && !WordLanguages.Contains(language))
            {
                WordLanguages.Add(language);
            }
            IInputFilter filter = CurrentInputMethod?.InputFilter;
            _current = _start = filter == null ? null : InputAutomaton.Build(filter, hira);
            _typed = "";
            _accepted = false;
            _completed = false;
            _wordInput = 0;
            _wordMiss = 0;
            _wordTime = 0;
            _isMiss = false;
            CompositeCorrect = 0;
            CompositeString = "";
            if (_current == null)
            {
                _inputString = null;
                _position = null;
            }
            Refresh();
        }

        /// <summary>
        /// Takes one key of the word: true when it is right. A player with an automaton checks it
        /// there; one without takes result (Ok or Accept for a right key, Accept for the last).
        /// </summary>
        public bool Input(int key, CommandItem.Result result)
        {
            bool matched = false;
            if (_current != null)
            {
                InputAutomaton.Connect connect = _current.GetConnect(key);
                _current = _current.Input(key, ref matched, CurrentInputCustom);
                if (matched)
                {
                    _typed += connect.Addstring;
                    _accepted = _current.IsAccept();
                }
            }
            else
            {
                matched = result == CommandItem.Result.Ok || result == CommandItem.Result.Accept;
                _accepted |= result == CommandItem.Result.Accept;
            }
            if (matched)
            {
                TotalInput++;
                _wordInput++;
            }
            else
            {
                TotalMiss++;
                _wordMiss++;
            }
            _isMiss = !matched;
            Refresh();
            return matched;
        }

        /// <summary>
        /// Whether the word has been typed to its end.
        /// </summary>
        public bool IsAccept()
        {
            return _accepted;
        }

        /// <summary>
        /// Counts the word as completed.
        /// </summary>
        public void CompleteWord()
        {
            _completed = true;
            Complete++;
        }

        /// <summary>
        /// Closes the word: its speed, accuracy and completion go to the histories.
        /// </summary>
        public void EndWord()
        {
            bool typed = _wordInput + _wordMiss != 0;
            SpeedHistory.Add(_wordTime != 0 ? (int?)(60000L * _wordInput * History.SPEED_ADJUST / _wordTime) : (typed ? 0 : null));
            AccuracyHistory.Add(typed ? 100 * _wordInput / (_wordInput + _wordMiss) : null);
            CompleteHistory.Add(_completed ? 1 : 0);
            WordCount++;
            _wordInput = 0;
            _wordMiss = 0;
            _wordTime = 0;
            _completed = false;
        }

        /// <summary>
        /// Drops what was typed of the word: it starts again.
        /// </summary>
        public virtual void CancelWord()
        {
            _current = _start;
            _typed = "";
            _accepted = false;
            _isMiss = false;
            CompositeCorrect = 0;
            CompositeString = "";
            Refresh();
        }

        /// <summary>
        /// Clears the score and the word for a new game.
        /// </summary>
        public virtual void ClearInfo()
        {
            Point = 0;
            Complete = 0;
            WordCount = 0;
            CompleteHistory.Clear();
            SpeedHistory.Clear();
            AccuracyHistory.Clear();
            WordLanguages.Clear();
            TotalInput = 0;
            TotalMiss = 0;
            TotalTime = 0;
            Frame = 0;
            IsRetired = false;
            IsPenalty = false;
            _wordInput = 0;
            _wordMiss = 0;
            _wordTime = 0;
            _completed = false;
            // Queued actions stay: every peer plays the same actions from the first one sent,
            // whichever peer reached the game's start first.
            CancelWord();
        }

        public void ClearActions()
        {
            lock (_actions)
            {
                _actions.Clear();
            }
        }

        /// <summary>
        /// Queues the actions of one frame.
        /// </summary>
        public void AddActions(List<ExecCommand> actions)
        {
            lock (_actions)
            {
                _actions.Enqueue(new List<ExecCommand>(actions));
            }
        }

        /// <summary>
        /// Adds the actions of the oldest queued frame to actions.
        /// </summary>
        public void GetActions(List<ExecCommand> actions)
        {
            lock (_actions)
            {
                if (_actions.Count > 0)
                {
                    actions.AddRange(_actions.Dequeue());
                    Frame++;
                }
            }
        }

        public bool HasAction()
        {
            lock (_actions)
            {
                return _actions.Count > 0;
            }
        }

        public GameState GetState()
        {
            return _state;
        }

        public void ChangeMode(GameState state)
        {
            _state = state;
            OnPropertyChanged("IsStarted");
        }

        /// <summary>
        /// How long a word is shown before the player can type it, in milliseconds: its handicap,
        /// in seconds.
        /// </summary>
        public long CalcWaitTime()
        {
            return (long)(Handicap * 1000);
        }

        /// <summary>
        /// Updates the shown strings and tells the view.
        /// </summary>
        public void UpdateDisplayString()
        {
            Refresh();
            UpdateBinding();
        }

        /// <summary>
        /// Tells the view that every property may have changed.
        /// </summary>
        public void UpdateBinding()
        {
            OnPropertyChanged("");
        }

        /// <summary>
        /// The whole spelling, and the number of its characters typed.
        /// </summary>
        public void GetString(ref string input, ref int position)
        {
            input = InputString ?? "";
            position = Position ?? 0;
        }

        /// <summary>
        /// The typed, missed and still-to-type strings: from the automaton, or from InputString
        /// and Position.
        /// </summary>
        private void Refresh()
        {
            string rest = null;
            IInputFilter filter = CurrentInputMethod?.InputFilter;
            if (_current != null && filter != null)
            {
                rest = filter.FromAutomaton(_current, _current, CurrentInputCustom, out int position, out int first);
                _typedString = _typed;
                _inputString = _typed + rest;
                _position = _typed.Length;
            }
            else if (_inputString != null && _position != null && _position.Value <= _inputString.Length)
            {
                _typedString = _inputString.Substring(0, _position.Value);
                rest = _inputString.Substring(_position.Value);
            }
            else
            {
                _typedString = "";
            }
            rest = rest ?? "";
            _missedString = _isMiss && rest.Length > 0 ? rest.Substring(0, 1) : "";
            _toTypeString = rest.Substring(_missedString.Length);
        }

        public abstract string GetKindName();

        public virtual P2PMessageAction CreateActionMessage()
        {
            return null;
        }

        public virtual P2PMessageWord CreateWordMessage(Words.Word word)
        {
            return null;
        }

        public virtual P2PMessagePlayerInfo CreatePlayerInfoMessage()
        {
            return null;
        }

        protected void OnPropertyChanged(string name)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
        }
    }
}
