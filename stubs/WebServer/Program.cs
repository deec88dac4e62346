// Stand-in web server (see WebServer.cs), with the central lobby it points the game at: the
// project's own LobbyServer, started here. `dotnet run --project stubs/WebServer -- [port]`.
using System;
using System.Collections.Generic;
using com.garvilin.Common.Log;
using com.garvilin.Common.Net;
using com.garvilin.WeatherTyping.model.word;
using File = com.garvilin.Common.IO.File;

namespace WebServer
{
    public static class Program
    {
        public static void Main(string[] args)
        {
            int port = args.Length > 0 ? int.Parse(args[0]) : 8080;
            // The lobby's rooms update their lists through the Xamarin.Forms main thread.
            Headless.HeadlessForms.Init();
            com.garvilin.Common.Common.Init();
            com.garvilin.CommonWT.CommonWT.Init();
            com.garvilin.CommonLobby.CommonLobby.Init();
            LogWriter.Instance = new LogWriterFile(System.IO.Path.Combine(AppContext.BaseDirectory, "WebServer.log"));
            // The word list picks its words with the native random.
            com.garvilin.Common.CommonNative.Instance = new com.garvilin.Common.CommonNative();
            com.garvilin.Common.CommonNative.Instance.Initialize();

            var lobby = new LobbyServer(new List<LobbyApp>
            {
                new LobbyApp("WeatherTyping", true, "Weather Typing", new Dictionary<string, string> { { "en", "Welcome to the lobby." }, { "jp", "ロビーへようこそ。" } }),
            });
            lobby.Start();

            var server = new WebServer(port);
            server.LobbyLocation = "localhost:" + LobbyServer.LobbyPort;
            server.Words = new WordSourceFactory().CreateWordSource(new File(System.IO.Path.Combine(AppContext.BaseDirectory, "word1jp.xml")), false).Result;
            server.Start();
            Console.WriteLine("listening on " + server.URL + ", lobby on port " + LobbyServer.LobbyPort + "; end with Enter");
            // Without a console to read from, it runs until it is stopped.
            if (Console.ReadLine() == null)
            {
                System.Threading.Thread.Sleep(System.Threading.Timeout.Infinite);
            }
            server.Stop();
            lobby.Shutdown();
        }
    }
}
