using System;
using System.Collections.Generic;
using System.Configuration;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;
using log4net.Appender;
using log4net.Config;
using Xunit;
using ZusiOSBridge;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace ZusiOSBridge.Tests
{
    /// <summary>
    /// The sample data in stubs/Zusi3 and the log of the process. The settings are set here because
    /// Mono doesn't read them from the test assembly's config file.
    /// </summary>
    static class Sample
    {
        public const int Port = 14370;
        public static readonly string Root = Path.GetFullPath(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "../../../../.."));
        public static readonly MemoryAppender Log = new MemoryAppender();

        static Sample()
        {
            ApplicationSettingsBase settings = (ApplicationSettingsBase)typeof(BridgeServer).Assembly.GetType("ZusiOSBridge.Properties.Settings").GetProperty("Default").GetValue(null);
            settings["ZusiDataPath"] = Path.Combine(Root, "stubs", "Zusi3") + Path.DirectorySeparatorChar;
            settings["TcpPort"] = Port;
            BasicConfigurator.Configure(Log);
            // The player tells the clients of the server about each sound, so there is always one.
            new BridgeServer();
            // Made on a test's thread, the player's worker would be an operation that xunit waits for.
            Task.Run(() => SoundPlayer.PlaySound(null)).Wait();
        }

        public static Train Train(string kind, string number)
        {
            AnnouncementsFile file = new AnnouncementsFile(Path.Combine(Root, "stubs/Zusi3/Timetables/Deutschland/Talbahn/Talbahn.zda"));
            file.Parse();
            return file.FindTrain(kind, number);
        }

        public static BridgeServer StartServer()
        {
            BridgeServer server = new BridgeServer();
            Assert.True(server.Start(), server.StartError);
            return server;
        }

        public static int Mark()
        {
            return Log.GetEvents().Length;
        }

        /// <summary>
        /// The sound files named after the mark by the log lines that start with prefix; a "!"
        /// marks a sound added with break_current.
        /// </summary>
        public static List<string> Sounds(int mark, string prefix)
        {
            return Log.GetEvents().Skip(mark).Select(e => e.RenderedMessage).Where(m => m.StartsWith(prefix))
                .Select(m => Regex.Match(m, prefix + "([^,]+)(.*True)?")).Select(m => Named(m.Groups[1].Value) + (m.Groups[2].Success ? "!" : "")).ToList();
        }

        /// <summary>
        /// The file's name, or its whole path when there is no such file.
        /// </summary>
        private static string Named(string path)
        {
            return File.Exists(path) ? Path.GetFileName(path) : path;
        }

        public static List<string> Added(Action action)
        {
            int mark = Mark();
            action();
            return Sounds(mark, "add sound: ");
        }

        /// <summary>
        /// Waits until the player is done with the sound and returns what it played after the mark.
        /// </summary>
        public static List<string> PlayedUntil(int mark, string last)
        {
            for (int i = 0; i < 200; ++i)
            {
                List<string> messages = Log.GetEvents().Skip(mark).Select(e => e.RenderedMessage).ToList();
                int at = messages.FindIndex(m => m.StartsWith("play sound: ") && m.EndsWith(last));
                if (at >= 0 && messages.Skip(at).Contains("play sound done"))
                    return Sounds(mark, "play sound: ");
                Thread.Sleep(50);
            }
            throw new TimeoutException(last + " not played");
        }
    }
}
