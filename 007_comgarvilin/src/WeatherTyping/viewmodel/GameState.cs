/*
 * Defines the command kinds and results that pass between player input and game states, the
 * ExecCommand value a state hands back, and the abstract GameState each game screen implements.
 * GameStateCount is a single shared state whose page is the count page and which answers every
 * key, touch and command with a none command.
 */
using com.garvilin.WeatherTyping.model;
using com.garvilin.WeatherTyping.model.player;
using com.garvilin.WeatherTyping.view;
using System;
using Xamarin.Forms;

namespace com.garvilin.WeatherTyping.viewmodel
{
    /// <summary>
    /// コマンド
    /// </summary>
    public class CommandItem
    {
        /// <summary>
        /// Kind
        /// </summary>
        public enum Kind
        {
            none,
            /// <summary>
            /// The same as none; the game's loop compares results with this name.
            /// </summary>
            nothing = none,
            key,
            single,
            battle,
            cpu,
            record,
            preference,
            start,
            nextword,
            end,
            countup,
            back,
            ranking,
            webranking
        }
        /// <summary>
        /// Result
        /// </summary>
        public enum Result
        {
            /// <summary>
            /// Keyのときだけセットする
            /// </summary>
            None,
            Ok,
            Miss,
            Accept,
            End
        }
    }
    /// <summary>
    /// Holds a command kind, a key code and a result together as the value that states return; its
    /// properties stay settable after construction.
    /// </summary>
    public class ExecCommand
    {
        public ExecCommand(CommandItem.Kind type, int key, CommandItem.Result result)
        {
            Type = type;
            Key = key;
            Result = result;
        }
        public CommandItem.Kind Type
        {
            get; set;
        }
        public int Key
        {
            get;set;
        }
        public CommandItem.Result Result
        {
            get;set;
        }
    }
    /// <summary>
    /// GameState
    /// </summary>
    public abstract class GameState
    {
        public abstract Page GeneratePage();
        public abstract void Init(Player player);
        public abstract void Destroy(Player player);
        /// <summary>
        /// OnKey and OnCommand return the next command and report further outcomes through ref
        /// flags that the caller reads after the call.
        /// </summary>
        public abstract ExecCommand OnKey(bool first, Player player, int key, CommandItem.Result result, ref bool nextword, ref bool penalty, ref bool remove);
        public abstract ExecCommand OnTouch(CommandItem.Kind command);

        public abstract ExecCommand OnCommand(Player player, CommandItem.Kind command, ref bool end, ref bool remove);
    }
    public class GameStateCount : GameState
    {
        /// <summary>
        /// Created on first access to Instance and reused after that.
        /// </summary>
        private static GameStateCount instance;

        public static GameStateCount Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = new GameStateCount();
                }
                return instance;
            }
        }
        /// <summary>
        /// The private constructor leaves Instance as the only way to obtain this state.
        /// </summary>
        private GameStateCount()
        {
        }
        /// <summary>
        /// The same PageCount object is initialized again and returned on every call.
        /// </summary>
        public override Page GeneratePage()
        {
            PageCount.Instance().Init();
            return PageCount.Instance();
        }
        /// <summary>
        /// No per-player state exists here, so Init and Destroy do nothing.
        /// </summary>
        public override void Init(Player player)
        {
        }

        public override void Destroy(Player player)
        {
        }

        /// <summary>
        /// Every input yields a none command and the ref flags are left untouched, so the caller's
        /// values stay as they were.
        /// </summary>
        public override ExecCommand OnKey(bool first, Player player, int key, CommandItem.Result result, ref bool nextword, ref bool penalty, ref bool remove)
        {
            return new ExecCommand(CommandItem.Kind.none, 0, CommandItem.Result.None);
        }
        public override ExecCommand OnTouch(CommandItem.Kind command)
        {
            return new ExecCommand(CommandItem.Kind.none, 0, CommandItem.Result.None);
        }

        public override ExecCommand OnCommand(Player player, CommandItem.Kind command, ref bool end, ref bool remove)
        {
            return new ExecCommand(CommandItem.Kind.none, 0, CommandItem.Result.None);
        }
    }
}
