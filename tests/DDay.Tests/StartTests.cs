/*
 * Checks the game's start-up against a running game: the server log must show the login steps in
 * order, and the home island must hold the logged-in player's buildings. Two more tests drive the
 * client socket session directly against a loopback listener. One checks that frames split across
 * TCP reads still arrive whole. The other checks that requests written in quick succession all
 * reach the listener in order.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using GameServer.Network;
using Xunit;

namespace DDay.Tests
{
    /// <summary>
    /// xUnit runs the tests of one named collection one after another, so these tests and the other
    /// "Game" tests never drive the game at the same time.
    /// </summary>
    [Collection("Game")]
    public class StartTests
    {
        private readonly Game game;

        public StartTests(Game game)
        {
            this.game = game;
        }

        [Fact]
        public void StartLogsInDownloadsTheConfigsAndShowsThePlayersHomeIsland()
        {
            Assert.True(game.Started);
            string[] log = game.ServerLog;
            // The steps must appear in this order. Each search resumes at the line where the
            // previous step matched, so two steps on one line both pass.
            string[] steps = { "config/address", "GetBindStatus", "Login", "Time", "Config/VersionManager_1_2_3_0", "Config/GemTechnologyConfig", "LoadPlayer" };
            int at = 0;
            foreach (string step in steps)
            {
                int found = System.Array.FindIndex(log, at, l => l.Contains(step));
                Assert.True(found >= 0, "the server never saw " + step + " after line " + at);
                at = found;
            }
            Assert.Equal("HomeIslands", UnityEngine.Application.loadedLevelName);
            int buildings = NetworkDataAcquisition.LogonUserJson.Buildings.Facilitys.Count;
            Assert.True(buildings > 0);
            // Every building in the login reply must stand on the island; null slots and entries
            // of type 0 are not counted.
            Assert.Equal(buildings, Islands.buildingList.Count(b => b != null && b.Properties.Type != 0));
        }

        /// <summary>
        /// A reply that comes in the same read as the start of the next one, whose rest comes later, is read whole, and
        /// so is the next: the game's session reads its server's frames as the TCP stream splits them.
        /// </summary>
        [Fact]
        public void FramesSplitAcrossReadsReachTheGameWhole()
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            var read = new List<string>();
            // Each frame is recorded as its flag and text; the lock guards the list against the
            // test thread polling it.
            SwallowNet.SwallowClient<ClientSessionFactory, ClientSession>.CreateSession("127.0.0.1", ((IPEndPoint)listener.LocalEndpoint).Port,
                (session, error, state) => session.Read += (s, data) => { lock (read) read.Add(data.ReadInt() + " " + data.ReadString(data.stringLength)); });
            using TcpClient server = listener.AcceptTcpClient();
            listener.Stop();
            byte[] first = Frame(1, "{\"ErrorCode\":0}"), second = Frame(2, "{\"ErrorCode\":0,\"Result\":\"second\"}");
            // The first write holds frame 1 whole plus 7 bytes of frame 2: its 0xFF, its four
            // length bytes and two of its four flag bytes, so the split falls inside the flag.
            server.GetStream().Write(first.Concat(second.Take(7)).ToArray());
            Assert.True(SpinWait.SpinUntil(() => { lock (read) return read.Count == 1; }, 5000));
            // The pause lets the session consume the first write, so the rest arrives in a read of
            // its own.
            Thread.Sleep(200);
            server.GetStream().Write(second.Skip(7).Concat(Frame(3, "third")).ToArray());
            Assert.True(SpinWait.SpinUntil(() => { lock (read) return read.Count == 3; }, 5000));
            Assert.Equal(new[] { "1 {\"ErrorCode\":0}", "2 {\"ErrorCode\":0,\"Result\":\"second\"}", "3 third" }, read);
        }

        /// <summary>Requests written faster than the socket sends them all reach the server, in the order they were written.</summary>
        [Fact]
        public void RequestsWrittenAtOnceAllReachTheServer()
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            ClientSession client = null;
            SwallowNet.SwallowClient<ClientSessionFactory, ClientSession>.CreateSession("127.0.0.1", ((IPEndPoint)listener.LocalEndpoint).Port,
                (session, error, state) => client = session);
            using TcpClient server = listener.AcceptTcpClient();
            listener.Stop();
            Assert.True(SpinWait.SpinUntil(() => client != null, 5000));
            for (int i = 1; i <= 10; i++)
            {
                var request = new NetworkEntityStream();
                request.WriteInt(i);
                client.NetworkWrite(request);
            }
            // Ten requests of one four-byte int make 40 bytes, expected back to back with nothing
            // added around them.
            var received = new byte[40];
            server.ReceiveTimeout = 5000;
            // The loop is needed because TCP may deliver the 40 bytes in pieces; a read of 0 means
            // the client closed, and the timeout stops a missing byte from hanging the test.
            int read = 0, count;
            while (read < received.Length && (count = server.GetStream().Read(received, read, received.Length - read)) > 0) read += count;
            Assert.Equal(Enumerable.Range(1, 10), Enumerable.Range(0, 10).Select(i => BitConverter.ToInt32(received, 4 * i)));
        }

        /// <summary>A frame as the game server writes it: 0xFF, the length of what follows, the flag, the text.</summary>
        private static byte[] Frame(int flag, string text)
        {
            byte[] body = Encoding.UTF8.GetBytes(text);
            // For "third" the body is 5 bytes, so the length field is 9 and the whole frame is 14
            // bytes.
            return new byte[] { 0xFF }.Concat(BitConverter.GetBytes(4 + body.Length)).Concat(BitConverter.GetBytes(flag)).Concat(body).ToArray();
        }
    }
}
