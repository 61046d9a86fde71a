/*
 * Exercises TcpCommunication against a scripted peer whose address and port are placed in Global,
 * checking outgoing frames and what lands in Global.RECEIVE_DATA. An ASCII frame is the text, one
 * XOR byte over it, and CR. A binary frame adds $, the slave number, the data, the raw checksum
 * and its hex form. Further tests cover the terminator setting, comparison against a read-back
 * page, the connect wait, refused connections, and sending several commands over one connection.
 */
using System;
using System.Diagnostics;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using ARMS;
using ARMS.Protocols;
using Xunit;

namespace ARMS.Tests
{
    public class TcpCommunicationTests
    {
        private readonly TcpCommunication tcp = new TcpCommunication();

        [Fact]
        public void AsciiFrameIsTextXorAndCrAndReplyLandsWithoutCr()
        {
            TcpListener listener = Peer.ListenAsController();
            var peer = Peer.Answer(listener, "OK,1\r");
            Assert.True(tcp.SendCommand("AB", 100, null, false));
            // For "AB", 0x41 ^ 0x42 = 0x03, so the frame is 41 42 03 0D, and the reply's trailing
            // CR is dropped.
            Assert.Equal(new byte[] { 0x41, 0x42, 0x41 ^ 0x42, 0x0D }, peer.Result);
            Assert.Equal("OK,1", Global.RECEIVE_DATA);
            listener.Stop();
        }

        [Fact]
        public void BinaryFrameCarriesHeaderDataAndChecksumsThenFallsBackToAscii()
        {
            TcpListener listener = Peer.ListenAsController();
            Global.SlaveNo = 1;
            // BinFile selects the binary frame; after the send FileType_FW is back at ASCIIFile,
            // which the last assertion checks.
            Global.FileType_FW = (int)FileType.BinFile;
            var peer = Peer.Answer(listener, "OK\r");
            byte[] data = { 0x0D, 0x00, 0x7F };
            Assert.True(tcp.SendCommand("lc,", 100, data, false));
            byte[] head = Encoding.ASCII.GetBytes("$1lc,").Concat(data).ToArray();
            byte xor = head.Aggregate((byte)0, (a, b) => (byte)(a ^ b));
            // Layout: $1lc, and the data, then the XOR byte itself and a comma, then the same XOR
            // as two hex digits, a comma and CR.
            byte[] expected = head.Concat(new byte[] { xor, (byte)',' })
                .Concat(Encoding.ASCII.GetBytes(xor.ToString("X2") + ",\r")).ToArray();
            Assert.Equal(expected, peer.Result);
            Assert.Equal((int)FileType.ASCIIFile, Global.FileType_FW);
            listener.Stop();
        }

        [Fact]
        public void TerminatorTypeOneReadsPastCrUntilMarker()
        {
            TcpListener listener = Peer.ListenAsController();
            // With type 1 the read goes on past CR characters. The expected result shows the CRs
            // dropped and nothing after the CR that follows EF kept.
            tcp.ComTerminatorType = 1;
            var peer = Peer.Answer(listener, "AB\rCDG,EF\rXY");
            Assert.True(tcp.SendCommand("W", 100, null, false));
            Assert.Equal("ABCDG,EF", Global.RECEIVE_DATA);
            // Waits for the peer task to finish before the listener is stopped.
            peer.Wait();
            listener.Stop();
        }

        [Theory]
        [InlineData(4, true)]
        [InlineData(512, false)]
        public void CompareFlagPassesOnlyWhenReadBackPageMatches(int length, bool matches)
        {
            TcpListener listener = Peer.ListenAsController();
            // Bytes start at 0x20 and wrap every 90, so they stay printable and come back
            // unchanged as ASCII.
            byte[] data = Enumerable.Range(0, length).Select(i => (byte)(0x20 + i % 90)).ToArray();
            // The read-back page is always PAGE_SIZE_BYTES long; data shorter than that leaves
            // zero padding after it.
            byte[] page = new byte[Global.PAGE_SIZE_BYTES];
            Buffer.BlockCopy(data, 0, page, 0, Math.Min(length, page.Length));
            // Corrupting byte 10 makes the comparison fail there, and the message names that
            // offset.
            if (!matches) page[10] = (byte)'~';
            // 22 filler characters come before the page in the reply, and the comparison starts
            // after them.
            Peer.Answer(listener, new string('#', 22) + Encoding.ASCII.GetString(page) + "\r");
            Assert.Equal(matches, tcp.SendCommand("lc,31,", 100, data, true));
            if (!matches) Assert.StartsWith("Compare failed at byte 10", Global.RECEIVE_DATA);
            listener.Stop();
        }

        [Fact]
        public void ConnectGivesUpWhenTheAttemptOutlastsTheWait()
        {
            TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
            // With a backlog of 0 already taken by the queued client, the next attempt is expected
            // not to complete within the 200 ms wait.
            listener.Start(0);
            using (TcpClient queued = new TcpClient("127.0.0.1", Peer.Port(listener)))
            {
                Stopwatch watch = Stopwatch.StartNew();
                Assert.False(tcp.Connect("127.0.0.1", Peer.Port(listener), 200));
                // The upper bound leaves slack over 200 ms while still showing that Connect
                // returned without waiting out the system's own connect timeout.
                Assert.InRange(watch.ElapsedMilliseconds, 0, 1500);
            }
            listener.Stop();
        }

        [Fact]
        public void NothingListeningGivesFalseAndTcpError()
        {
            Global.IPAddress = "127.0.0.1";
            Global.PortNo = Peer.FreePort();
            Assert.False(tcp.SendCommand("W", 100, null, false));
            // A refused connection gives false and leaves this fixed text in RECEIVE_DATA.
            Assert.Equal("TCP error.", Global.RECEIVE_DATA);
        }

        [Fact]
        public void SendMultiCmdSendsEachCommandOnOneConnection()
        {
            TcpListener listener = Peer.ListenAsController();
            var peer = Peer.Answer(listener, "OK\r", "OK\r");
            Assert.True(tcp.SendMultiCMD(new[] { "AB", "CD" }));
            // "AB" gives XOR 03 and "CD" gives 0x43 ^ 0x44 = 07. Both frames arrive on the one
            // connection Answer accepts.
            Assert.Equal(new byte[] { 0x41, 0x42, 0x03, 0x0D, 0x43, 0x44, 0x07, 0x0D }, peer.Result);
            listener.Stop();
        }

        [Fact]
        public void SendMultiCmdWithNothingListeningGivesFalse()
        {
            Global.IPAddress = "127.0.0.1";
            Global.PortNo = Peer.FreePort();
            Assert.False(tcp.SendMultiCMD(new[] { "AB", "CD" }));
        }
    }
}
