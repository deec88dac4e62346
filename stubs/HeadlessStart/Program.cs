// Stand-in for the game's Windows exe (007/src/WeatherTypingM/WPF), which can't run on this
// machine: it starts the game headless and reads lines from standard input, a line of text typed
// key by key or a command (see Headless.GameHost.Execute), and after each prints what the current
// page shows. The end of the input, :quit, or the game's End (a quit the platform raises) closes
// the game as the window's closing does.
using System;
using System.Threading;
using Headless;

namespace HeadlessStart
{
    public static class Program
    {
        public static void Main(string[] args)
        {
            bool quit = false;
            HeadlessForms.Quit += (sender, e) => quit = true;
            GameHost.Start(args);
            GameHost.WaitFor(() => !(GameHost.CurrentPage is com.garvilin.WeatherTyping.view.PageEmpty));
            Show();
            string line;
            while (!quit && (line = Console.ReadLine()) != null && line != ":quit")
            {
                GameHost.Execute(line);
                Show();
            }
            GameHost.Stop();
            Console.WriteLine("== closed");
        }

        private static void Show()
        {
            // Navigation and the frame loop run on their own; give them a moment to settle.
            Thread.Sleep(300);
            HeadlessForms.WaitIdle();
            Console.WriteLine(GameHost.Describe());
        }
    }
}
