/*
 * Runs the server end to end over loopback TCP. Each test starts a server through Sample, writes
 * protocol messages the way a client would, and checks the files played, the ints sent back, or
 * whether the socket closes. Send and Closed are the shared helpers. Each test that starts a
 * server stops it in finally.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Sockets;
using System.Text;
using NetFwTypeLib;
using Xunit;
using ZusiOSBridge;

namespace ZusiOSBridge.Tests
{
    public class BridgeServerTests
    {
        /// <summary>
        /// BinaryWriter writes each int as four little-endian bytes. A string goes as its UTF-8
        /// byte length followed by the bytes, which matches ReadString(ReadInt()). Enums pass
        /// through Convert.ToInt32, so CMD_SET_TRAIN becomes 1. All fields are sent in one Write.
        /// </summary>
        private static void Send(TcpClient client, params object[] fields)
        {
            MemoryStream ms = new MemoryStream();
            BinaryWriter writer = new BinaryWriter(ms);
            foreach (object f in fields)
            {
                if (f is string)
                {
                    byte[] bytes = Encoding.UTF8.GetBytes((string)f);
                    writer.Write(bytes.Length);
                    writer.Write(bytes);
                }
                else
                {
                    writer.Write(Convert.ToInt32(f));
                }
            }
            client.GetStream().Write(ms.ToArray(), 0, (int)ms.Length);
        }

        private static bool Closed(TcpClient client)
        {
            // Poll waits up to one second, given in microseconds. A socket that is readable with
            // nothing available means the server has closed it.
            return client.Client.Poll(1000000, SelectMode.SelectRead) && client.Client.Available == 0;
        }

        [Fact]
        public void ClientHearsTheAnnouncementsOfItsTrain()
        {
            BridgeServer server = Sample.StartServer();
            try
            {
                using (TcpClient client = new TcpClient("127.0.0.1", Sample.Port))
                {
                    int mark = Sample.Mark();
                    // Sent as the ints 1 and 2, the bytes of "RB", then 5 and the five digits.
                    Send(client, BridgeCommands.CMD_SET_TRAIN, "RB", "12301");
                    Send(client, BridgeCommands.CMD_SET_NEXT_STOP, 1);
                    // Cancel is 1, and there are two sounds: Gong (0) and NextStop3 (5).
                    Send(client, BridgeCommands.CMD_PLAY_SOUND, 1, 2, SoundKind.Gong, SoundKind.NextStop3);

                    List<string> played = Sample.PlayedUntil(mark, "exit_right.ogg");
                    Assert.Equal(new[] { "gong.ogg", "nextstop.ogg", "BF.ogg", "exit_right.ogg" }, played.Skip(played.Count - 4));

                    client.ReceiveTimeout = 5000;
                    BinaryReader reader = new BinaryReader(client.GetStream());
                    List<int> received = new List<int>();
                    // 100 and 101 are CMD_WILL_PLAY_SOUND and CMD_DID_PLAY_SOUND. The four files
                    // played give four pairs, so the loop reads until the last eight ints are
                    // those pairs; ReadInt32 fails if the 5 s timeout passes first.
                    int[] around = { 100, 101, 100, 101, 100, 101, 100, 101 };
                    while (received.Count < 8 || !received.Skip(received.Count - 8).SequenceEqual(around))
                    {
                        received.Add(reader.ReadInt32());
                    }
                }
            }
            finally
            {
                server.Stop();
            }
        }

        [Fact]
        public void CommandsWithoutTrainAreSkippedWholeAndAnUnknownOneEndsTheConnection()
        {
            BridgeServer server = Sample.StartServer();
            try
            {
                using (TcpClient client = new TcpClient("127.0.0.1", Sample.Port))
                {
                    // 99999 is not found, so no train is set. The 99 of CMD_SET_NEXT_STOP and the
                    // 0, 1, 99 of CMD_PLAY_SOUND are still read as fields, so none of them is
                    // taken as a command.
                    Send(client, BridgeCommands.CMD_SET_TRAIN, "RB", "99999");
                    Send(client, BridgeCommands.CMD_SET_NEXT_STOP, 99);
                    Send(client, BridgeCommands.CMD_PLAY_SOUND, 0, 1, 99);
                    Assert.False(Closed(client));

                    // 99 matches no command, so the default branch ends the connection.
                    Send(client, 99);
                    Assert.True(Closed(client));
                }
            }
            finally
            {
                server.Stop();
            }
        }

        [Fact]
        public void EleventhClientIsTurnedAway()
        {
            BridgeServer server = Sample.StartServer();
            List<TcpClient> clients = new List<TcpClient>();
            try
            {
                for (int i = 0; i < 10; ++i)
                {
                    clients.Add(new TcpClient("127.0.0.1", Sample.Port));
                }
                // The server is held until this one has reset, so the busy message meets a reset
                // connection; accepting must go on.
                lock (server)
                {
                    TcpClient reset = new TcpClient("127.0.0.1", Sample.Port);
                    reset.LingerState = new LingerOption(true, 0);
                    reset.Close();
                }
                using (TcpClient eleventh = new TcpClient("127.0.0.1", Sample.Port))
                {
                    eleventh.ReceiveTimeout = 5000;
                    // ReadToEnd returns only once the server closes the socket after its message.
                    Assert.Equal("SE001: server busy", new StreamReader(eleventh.GetStream()).ReadToEnd());
                }
                // The tenth client must still be open after the eleventh is turned away.
                Assert.False(Closed(clients.Last()));
            }
            finally
            {
                clients.ForEach(c => c.Close());
                server.Stop();
            }
        }

        [Fact]
        public void FirewallRuleIsAddedOnce()
        {
            // The second construction finds the rule by name and returns before Add, so only one
            // rule matches: TCP (6), inbound (1), enabled.
            new BridgeServer();
            new BridgeServer();

            Assert.Single(FwRules.Instance.All, r => r.LocalPorts == Sample.Port.ToString() && r.Enabled && r.Protocol == 6 && r.Direction == 1);
        }
    }
}
