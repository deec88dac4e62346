/*
 * A game state that ignores all input. Init and Destroy are empty, and OnKey, OnTouch and
 * OnCommand each return a command of kind none with value 0, leaving their ref flags as the caller
 * passed them. GeneratePage hands back the shared PageWaitWord instance, so repeated calls return
 * the same page object until PageWaitWord.Reconstruct clears it.
 */
using System.Windows.Controls;
using com.garvilin.WeatherTyping.control;
using com.garvilin.Common.Resource;
using com.garvilin.WeatherTyping.model;
using com.garvilin.Common.Log;
using com.garvilin.WeatherTyping.game;
using com.garvilin.Common.Graphics;
using System.Windows;
using com.garvilin.WeatherTyping.view;

namespace com.garvilin.WeatherTyping.viewmodel
{
    public class GameStateWaitWord : GameState
    {
        #region Singleton
        private static GameStateWaitWord instance = null;

        /// <summary>
        /// The instance is created on first access, and the private constructor keeps it the only
        /// one.
        /// </summary>
        public static GameStateWaitWord Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = new GameStateWaitWord();
                }
                return instance;
            }
        }

        private GameStateWaitWord()
            : base()
        {
        }
        #endregion

        public override Page GeneratePage()
        {
            return PageWaitWord.Instance();
        }

        public override void Init(Player player)
        {
        }

        public override void Destroy(Player player)
        {
        }

        public override ExecCommand OnKey(Player player, int key, ref bool nextword, ref bool remove)
        {
            return new ExecCommand(CommandItem.Kind.none, 0);
        }

        public override ExecCommand OnTouch(CommandItem.Kind command)
        {
            return new ExecCommand(CommandItem.Kind.none, 0);
        }

        public override ExecCommand OnCommand(Player player, CommandItem.Kind command, ref bool end, ref bool remove)
        {
            return new ExecCommand(CommandItem.Kind.none, 0);
        }
    }
}
