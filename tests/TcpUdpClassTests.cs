/*
 * Pins the TcpUdpClass return codes for TCP and UDP against loopback peers. Connect and Disconnect
 * return 0 on success. SendData returns 1 when it sends without waiting, and 0 when it waits and
 * copies the answer into the ref buffer. A waiting UDP send to a port with no listener gives -2
 * and adds an error-log entry.
 */
using System.Net;
using System.Net.Sockets;
using System.Text;
using ARMS;
using Xunit;

namespace ARMS.Tests
{
    public class TcpUdpClassTests
    {
        private readonly TcpUdpClass transport = new TcpUdpClass();
        private readonly byte[] command = Encoding.ASCII.GetBytes("$1W,6E,\r");
        /// <summary>
        /// Not readonly because SendData takes it by ref; 1024 bytes is room enough for the short
        /// replies used here.
        /// </summary>
        private byte[] reply = new byte[1024];

        [Fact]
        public void TcpReturnCodes()
        {
            TcpListener listener = Peer.Listen();
            var peer = Peer.Answer(listener, "ONE", "TWO");
            Assert.Equal(0, transport.Connect("127.0.0.1", Peer.Port(listener), ProtocolTypes.TCPProtocol, 1000, 1000));
            // Connecting a second time while already connected still returns 0.
            Assert.Equal(0, transport.Connect("127.0.0.1", Peer.Port(listener), ProtocolTypes.TCPProtocol, 1000, 1000));
            // The send without waiting returns 1; the peer still answers "ONE", which the next,
            // waiting call reads.
            Assert.Equal(1, transport.SendData(command, false, ref reply));
            Assert.Equal(0, transport.SendData(command, true, ref reply));
            Assert.StartsWith("ONE", Encoding.ASCII.GetString(reply));
            Assert.Equal(0, transport.Disconnect());
            // The second Disconnect finds nothing open and returns 1.
            Assert.Equal(1, transport.Disconnect());
            listener.Stop();
        }

        [Fact]
        public void UdpReturnCodes()
        {
            using (UdpClient peer = new UdpClient(new IPEndPoint(IPAddress.Loopback, 0)))
            {
                int port = ((IPEndPoint)peer.Client.LocalEndPoint).Port;
                Assert.Equal(0, transport.Connect("127.0.0.1", port, ProtocolTypes.UDPProtocol, 1000, 1000));
                Assert.Equal(1, transport.SendData(command, false, ref reply));
                IPEndPoint sender = new IPEndPoint(IPAddress.Any, 0);
                // Takes the unanswered first datagram and learns the client's endpoint so that the
                // reply can be sent back to it.
                peer.Receive(ref sender);
                peer.Send(Encoding.ASCII.GetBytes("ONE"), 3, sender);
                Assert.Equal(0, transport.SendData(command, true, ref reply));
                Assert.StartsWith("ONE", Encoding.ASCII.GetString(reply));
                // The waiting send still transmits the command, which is read here after the reply
                // was already queued for it.
                Assert.Equal(command, peer.Receive(ref sender));
                Assert.Equal(0, transport.Disconnect());
            }
        }

        [Fact]
        public void UdpWithNothingListeningGivesMinusTwoAndLogsError()
        {
            int port = Peer.FreePort();
            // The log length is taken first so the assertion looks only at text added by this
            // test.
            int before = Peer.LogText("ERROR").Length;
            Assert.Equal(0, transport.Connect("127.0.0.1", port, ProtocolTypes.UDPProtocol, 1000, 1000));
            // Connect still returns 0 for UDP with nothing listening; the failure shows only in
            // the waiting send.
            Assert.Equal(-2, transport.SendData(command, true, ref reply));
            Assert.Contains("|| Protocols-SendCommand || SendCmd || ", Peer.LogText("ERROR").Substring(before));
            transport.Disconnect();
        }
    }
}
