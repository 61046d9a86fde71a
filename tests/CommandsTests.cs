/*
 * Checks Commands with fixed strings for the checksum and hex helpers, and against local peers for
 * sending. SendCommand is run against a TCP peer that answers with a given reply, or against a
 * free port where nothing listens. send and ReceiveMessage are run against a UDP listener. The
 * network tests point Global.IPAddress and Global.PortNo at loopback and read replies from
 * Global.RECEIVE_DATA.
 */
using System;
using System.Diagnostics;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using ARMS;
using Xunit;

namespace ARMS.Tests
{
    public class CommandsTests
    {
        private readonly Commands commands = new Commands();

        [Fact]
        public void GetChecksumXorsBytesAndReseedsWhenRunningXorIsZero()
        {
            // 'A' XOR 'B' is 0x41 ^ 0x42 = 0x03, written as "3".
            Assert.Equal("3", commands.GetChecksum("AB"));
            Assert.Equal("0", commands.GetChecksum("A"));
            // "AA" brings the XOR to 0, so 'B' is XORed with the first byte again.
            Assert.Equal("3", commands.GetChecksum("AAB"));
        }

        [Fact]
        public void HexHelpersDecodePairs()
        {
            // Pairs are summed as hex, so 0x0A + 0x0B = 21; an odd length runs past the end and
            // throws.
            Assert.Equal(21, commands.Get_NewCheckSum("0A0B"));
            Assert.Equal("AB", commands.HEX2ASCII("4142"));
            Assert.Equal('B', commands.HEX2ASCIIA("4142"));
            Assert.Throws<ArgumentOutOfRangeException>(() => commands.Get_NewCheckSum("0A0"));
        }

        [Theory]
        [InlineData("$1OK,", true)]
        [InlineData("$1E,", false)]
        public void SendCommandGivesReplyAndFailsOnErrorReply(string reply, bool expected)
        {
            TcpListener listener = Peer.ListenAsController();
            var peer = Peer.Answer(listener, reply);
            // An error reply makes SendCommand return false, yet the reply is still kept in
            // Global.RECEIVE_DATA.
            Assert.Equal(expected, commands.SendCommand("$1W,"));
            Assert.Equal("$1W,", Encoding.ASCII.GetString(peer.Result));
            Assert.Equal(reply, Global.RECEIVE_DATA);
            listener.Stop();
        }

        [Fact]
        public void SendCommandWithNothingListeningFails()
        {
            Global.IPAddress = "127.0.0.1";
            Global.PortNo = Peer.FreePort();
            Assert.False(commands.SendCommand("$1W,"));
        }

        [Fact]
        public void SendReachesSettingsAddressAndReceiveMessageKeepsAnswer()
        {
            using (UdpClient listener = new UdpClient(new IPEndPoint(IPAddress.Loopback, 0)))
            {
                listener.Client.ReceiveTimeout = 5000;
                Global.IPAddress = "127.0.0.1";
                Global.PortNo = ((IPEndPoint)listener.Client.LocalEndPoint).Port;
                Global.RECEIVE_DATA = "";
                Assert.Equal(4, commands.send("PING"));
                // ReceiveMessage runs on a background thread and fills RECEIVE_DATA
                // asynchronously, so the test polls it for up to 5 s.
                new Thread(commands.ReceiveMessage) { IsBackground = true }.Start();
                IPEndPoint sender = new IPEndPoint(IPAddress.Any, 0);
                Assert.Equal("PING", Encoding.ASCII.GetString(listener.Receive(ref sender)));
                listener.Send(Encoding.ASCII.GetBytes("PONG"), 4, sender);
                Stopwatch watch = Stopwatch.StartNew();
                while (Global.RECEIVE_DATA != "PONG" && watch.ElapsedMilliseconds < 5000) Thread.Sleep(20);
                Assert.Equal("PONG", Global.RECEIVE_DATA);
            }
        }
    }
}
