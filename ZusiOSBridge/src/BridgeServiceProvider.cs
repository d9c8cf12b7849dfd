/*
 * Serves client requests over the bridge protocol. Announcement files, station abbreviations and
 * basic data are static, so every provider instance shares them, while each instance holds only
 * the train its client picked. BridgeServer's constructor calls LoadAnnouncements before any
 * requests arrive. OnReceiveData reads a command int and its fields from ConnectionState, and
 * FindTrain looks up a train across all files. Train commands sent before a successful
 * CMD_SET_TRAIN are logged and dropped, but their fields are still read.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using log4net;

namespace ZusiOSBridge
{
    /// <summary>
    /// Serves one client: the client picks its train and asks for its announcements. The data
    /// files are shared by all clients and read once.
    /// </summary>
    public class BridgeServiceProvider : TcpServiceProvider
    {
        static readonly ILog Log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
        /// <summary>
        /// These are compared with the extension stripped and ignoring case, so "Grunddaten.ZDA" is
        /// skipped as well.
        /// </summary>
        static readonly string[] __noAnnouncements = { "betriebsstellen", "sonderansagen", "grunddaten", "zugtypen" };
        /// <summary>
        /// The path is relative to ZusiDataPath and is joined to it together with the file name.
        /// </summary>
        const string DisplayFolder = @"Timetables\Deutschland\Infrastrukturdaten\ZusiDisplay";

        private static string __zusiDataPath;
        private static Betriebsstellen __betriebsstellen;
        private static BasicData __basicData;
        /// <summary>
        /// Starts empty, so FindTrain returns null until LoadAnnouncements has run.
        /// </summary>
        private static List<AnnouncementsFile> __announcements = new List<AnnouncementsFile>();
        /// <summary>
        /// Set per connection by CMD_SET_TRAIN, and set back to null when that lookup fails.
        /// </summary>
        private Train _train;

        /// <summary>
        /// The simulator's data folder as a full path ending in a separator; a relative setting is
        /// taken from the working folder.
        /// </summary>
        public static string ZusiDataPath
        {
            get
            {
                if (__zusiDataPath == null)
                {
                    // Path.Combine keeps a rooted setting as it is, and GetFullPath resolves "..":
                    // working folder C:\Bridge with setting ..\Zusi gives C:\Zusi, then C:\Zusi\
                    // below.
                    string path = Path.GetFullPath(Path.Combine(Environment.CurrentDirectory, Properties.Settings.Default.ZusiDataPath));
                    // The trailing separator is needed because LoadAnnouncements appends
                    // "Timetables" by plain concatenation.
                    __zusiDataPath = path.EndsWith(Path.DirectorySeparatorChar.ToString()) ? path : path + Path.DirectorySeparatorChar;
                }
                return __zusiDataPath;
            }
        }

        public static Betriebsstellen Betriebsstellen
        {
            get
            {
                if (__betriebsstellen == null)
                {
                    // Built and parsed on first access only; later calls return the same object.
                    __betriebsstellen = new Betriebsstellen(StringHelper.BuildPath(ZusiDataPath, DisplayFolder, "betriebsstellen.zda"));
                    __betriebsstellen.Parse();
                }
                return __betriebsstellen;
            }
        }

        public static BasicData BasicData
        {
            get
            {
                if (__basicData == null)
                {
                    __basicData = new BasicData(StringHelper.BuildPath(ZusiDataPath, DisplayFolder, "grunddaten.zda"));
                    __basicData.Parse();
                }
                return __basicData;
            }
        }

        /// <summary>
        /// Reads every announcement file below Timetables; the data files that are not announcement
        /// files are skipped by name.
        /// </summary>
        public static void LoadAnnouncements()
        {
            List<AnnouncementsFile> files = new List<AnnouncementsFile>();
            // Subfolders are searched too. An exception from Parse ends the loop before the
            // assignment below, so the previous list stays in place.
            foreach (string filename in Directory.EnumerateFiles(ZusiDataPath + "Timetables", "*.zda", SearchOption.AllDirectories))
            {
                if (__noAnnouncements.Contains(Path.GetFileNameWithoutExtension(filename), StringComparer.OrdinalIgnoreCase))
                    continue;
                AnnouncementsFile file = new AnnouncementsFile(filename);
                file.Parse();
                files.Add(file);
            }
            // The list is replaced as a whole instead of being filled in place.
            __announcements = files;
            Log.InfoFormat("{0} announcement files with {1} trains read", files.Count, files.Sum(f => f.TrainCount));
        }

        public static Train FindTrain(string kind, string number)
        {
            // Select is lazy, so files are asked in list order and the search stops at the first
            // file that has the train.
            return __announcements.Select(f => f.FindTrain(kind, number)).FirstOrDefault(t => t != null);
        }

        public override object Clone()
        {
            // The new instance starts without a train; the current train is not carried over.
            return new BridgeServiceProvider();
        }

        public override void OnAcceptConnection(ConnectionState state)
        {
            Log.InfoFormat("new client {0}", state.RemoteEndPoint);
        }

        public override void OnDropConnection(ConnectionState state)
        {
        }

        /// <summary>
        /// Handles one command; the rest of the data is handled when the server hands it on again.
        /// Commands for the train are read whole even when the client has none.
        /// </summary>
        public override void OnReceiveData(ConnectionState state)
        {
            // Every message starts with this int. The cases below read exactly as many fields as
            // their command carries.
            BridgeCommands cmd = (BridgeCommands)state.ReadInt();
            switch (cmd)
            {
                case BridgeCommands.CMD_SET_TRAIN:
                    // Each string is a length int followed by that many bytes; "RB" arrives as 2
                    // and then two bytes.
                    string kind = state.ReadString(state.ReadInt());
                    string number = state.ReadString(state.ReadInt());
                    // Assigned even when the lookup fails, so a failed CMD_SET_TRAIN drops the
                    // previous train.
                    _train = FindTrain(kind, number);
                    if (_train == null)
                        Log.WarnFormat("train {0} {1} not found", kind, number);
                    else
                        _train.Reset();
                    break;

                case BridgeCommands.CMD_RESET_TRAIN:
                    if (HasTrain(cmd))
                        _train.Reset();
                    break;

                case BridgeCommands.CMD_SET_NEXT_STOP:
                    // Read before HasTrain so the int is consumed without a train; otherwise it
                    // would be taken as the next command.
                    int nextStop = state.ReadInt();
                    if (HasTrain(cmd) && !_train.SetNextStop(nextStop))
                        Log.WarnFormat("{0}{1}: no stop {2}", _train.Type, _train.Number, nextStop);
                    break;

                case BridgeCommands.CMD_PLAY_SOUND:
                    // Any nonzero value means cancel. A zero or negative count reads no sounds.
                    bool cancel = state.ReadInt() != 0;
                    int count = state.ReadInt();
                    List<SoundKind> sounds = new List<SoundKind>();
                    for (int i = 0; i < count; ++i)
                    {
                        sounds.Add((SoundKind)state.ReadInt());
                    }
                    if (HasTrain(cmd))
                        _train.PlaySound(sounds, cancel);
                    break;

                default:
                    Log.ErrorFormat("unknown command {0}, connection ended", (int)cmd);
                    // The fields of an unknown command have no known length, so the rest of the
                    // stream can't be split into messages.
                    state.EndConnection();
                    break;
            }
        }

        /// <summary>
        /// Logs the command by its enum name and reports whether a train is set.
        /// </summary>
        private bool HasTrain(BridgeCommands cmd)
        {
            if (_train == null)
                Log.WarnFormat("{0} ignored: no train set", cmd);
            return _train != null;
        }
    }
}
