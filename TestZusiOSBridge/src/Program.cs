/*
 * Reports passenger trains whose timetable has no matching entry in any announcements file. Main
 * parses the .zda files under the timetables folder into _files, then checks each passenger
 * timetable against them with CheckTrainExists. Misses are recorded in _missings, grouped by the
 * timetable file's folder. Finally it logs each folder's misses and a total count, then waits for
 * a key press.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using log4net;
using log4net.Config;
using ZusiOSBridge;

namespace TestZusiOSBridge
{
    class Program
    {
        private static readonly ILog Log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        private static List<AnnouncementsFile> _files = new List<AnnouncementsFile>();
        private static Dictionary<string, List<MissingTrain>> _missings = new Dictionary<string, List<MissingTrain>>(); 

        static void Main(string[] args)
        {
            // Configures log4net from the application config before any Log call is made.
            XmlConfigurator.Configure();
            TimeTables.Init();

            // The folder name is appended without a separator, so ZusiDataPath must end with its
            // own separator for the search to land inside it.
            foreach (var file in Directory.EnumerateFiles(BridgeServiceProvider.ZusiDataPath + "Timetables", "*.zda", SearchOption.AllDirectories))
            {
                var filename = Path.GetFileNameWithoutExtension(file);
                // Names are compared ignoring case, and files with these names are skipped without
                // being parsed.
                if (string.Compare(filename, "betriebsstellen", true) == 0
                    || string.Compare(filename, "sonderansagen", true) == 0
                    || string.Compare(filename, "grunddaten", true) == 0)
                    continue;
                if (string.Compare(filename, "zugtypen", true) == 0)
                    continue;

                var announcementsFile = new AnnouncementsFile(file);
                // Each file is parsed once here and kept in _files for every later lookup.
                announcementsFile.Parse();
                _files.Add(announcementsFile);
            }

            foreach (var tt in TimeTables.GetTimeTables(t => t.IsPassengerTrain))
                CheckTrainExists(tt);

            int cnt = 0;
            foreach (var kvp in _missings)
            {
                Log.Debug("*----*----*----*----*----*----*----*----*----*----*----*----*----*----*----*----*----*");
                Log.DebugFormat("Ordner {0}", kvp.Key);
                foreach (var missingTrain in kvp.Value)
                {
                    Log.DebugFormat("Zug ohne ZDA-Eintrag: {0} {1}", missingTrain.Kind, missingTrain.Number);
                    // The count runs across all folders, giving the total logged below.
                    cnt++;
                }
            }
            Log.DebugFormat("Gesamt: {0} Züge ohne ZDA-Eintrag gefunden.", cnt);
            Console.Write("press any key to exit: ");
            // Passing true keeps the pressed key from being echoed to the console.
            Console.ReadKey(true);
            Console.WriteLine();
        }

        private static void CheckTrainExists(TimeTable tt)
        {
            var typ = tt.Gattung;
            // A number such as 123_456 or 123/456 is checked as the separate parts 123 and 456.
            var numbers = tt.Number.Split(new char[] {'_', '/'});
            foreach (var number in numbers)
            {
                foreach (var file in _files)
                {
                    // A match for any part returns from the whole method, so the parts after it
                    // are not looked up.
                    if (file.RevFindTrain(typ, number))
                        return;
                }

                // Misses are keyed by the timetable file's folder, and that folder's list is
                // created on its first miss.
                var tableFolder = Path.GetDirectoryName(tt.Filename);
                List<MissingTrain> missings;
                if (_missings.ContainsKey(tableFolder))
                    missings = _missings[tableFolder];
                else
                {
                    missings = new List<MissingTrain>();
                    _missings[tableFolder] = missings;
                }
                missings.Add(new MissingTrain {Filename = tt.Filename, Kind = typ, Number = number});
            }
        }
    }
}
