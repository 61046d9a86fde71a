/*
 * Drives ProtocolCommunication commands over a real TcpUdpClass connection to a scripted loopback
 * peer. The tests check the exact frame each command sends and how the command fills
 * RefCtrlDetails from the reply. Controller builds TCP parameters for slave 1 with one-second
 * timeouts, and each test disconnects the transport and stops its listener afterwards. The return
 * codes seen are 0 on success, 1 for a reply without the expected trailing field, and -2 when
 * nothing accepts the connection.
 */
using System.Linq;
using System.Net.Sockets;
using System.Text;
using ARMS;
using ARMS.Protocols;
using Xunit;

namespace ARMS.Tests
{
    public class ProtocolCommunicationTests
    {
        private readonly ProtocolCommunication protocol = new ProtocolCommunication();
        private readonly TcpUdpClass transport = new TcpUdpClass();
        /// <summary>
        /// Not readonly because every command takes it by ref and writes its results into it.
        /// </summary>
        private ProtocolCommunication.RefCtrlDetails details = new ProtocolCommunication.RefCtrlDetails();

        private static ProtocolCommunication.CtrlComPara Controller(int port)
        {
            return new ProtocolCommunication.CtrlComPara
            {
                IpAddress = "127.0.0.1", PortNo = port, SlaveNo = 1, Protocol_Type = ProtocolTypes.TCPProtocol,
                ReceiveTimeout = 1000, SendTimeout = 1000
            };
        }

        [Fact]
        public void GetVersionSendsAsciiFrameAndKeepsReply()
        {
            TcpListener listener = Peer.Listen();
            var peer = Peer.Answer(listener, "$1V2.5,00,\r");
            Assert.Equal(0, protocol.GetVersion(transport, Controller(Peer.Port(listener)), ref details));
            // GetVersion's frame is $, slave number and W, then a comma, two hex checksum digits,
            // a comma and CR. The reply is stored verbatim in Version, including its $ and CR.
            Assert.Equal("$1W,6E,\r", Encoding.ASCII.GetString(peer.Result));
            Assert.Equal("$1V2.5,00,\r", details.Version);
            transport.Disconnect();
            listener.Stop();
        }

        [Fact]
        public void FirmwarePacketCarriesDataThenCommaInsideChecksum()
        {
            TcpListener listener = Peer.Listen();
            var peer = Peer.Answer(listener, "$1OK\r");
            byte[] data = { 0x0D, 0x41 };
            Assert.Equal(0, protocol.SendFirmWare_BinData(transport, Controller(Peer.Port(listener)), ref details, data, 2));
            // Expected frame: the header fields, then the raw data bytes with 0x0D left unescaped,
            // then a comma, all covered by the checksum.
            byte[] head = Encoding.ASCII.GetBytes("$1lc,30,2,2,").Concat(data).Concat(new[] { (byte)',' }).ToArray();
            // The XOR runs over every byte from $ through the comma after the data, and it is sent
            // as two hex digits followed by ",\r".
            byte xor = head.Aggregate((byte)0, (a, b) => (byte)(a ^ b));
            Assert.Equal(head.Concat(Encoding.ASCII.GetBytes(xor.ToString("X2") + ",\r")), peer.Result);
            transport.Disconnect();
            listener.Stop();
        }

        /// <summary>
        /// The second comma-separated field, 0000001234, parses to 1234 with result 0; a reply
        /// lacking the trailing comma gives 1 and a total of 0.
        /// </summary>
        [Theory]
        [InlineData("$119,0000001234,5A,\r", 0, 1234)]
        [InlineData("$119,12,5A\r", 1, 0)]
        public void TotalSizeOfFlashDataReadsSecondFieldOrRefusesShortReply(string reply, int expected, long total)
        {
            TcpListener listener = Peer.Listen();
            Peer.Answer(listener, reply);
            // Seeded with 99 so the short-reply case proves the value is overwritten with 0 rather
            // than left as it was.
            details.TotalChkSum = 99;
            Assert.Equal(expected, protocol.Get_TotalSizeOfFlashData(transport, Controller(Peer.Port(listener)), ref details));
            Assert.Equal(total, details.TotalChkSum);
            transport.Disconnect();
            listener.Stop();
        }

        /// <summary>
        /// Matches the shared signature of the commands looped over below, so their method groups
        /// can be collected in one array.
        /// </summary>
        private delegate int Command(TcpUdpClass objTcpUdp, ProtocolCommunication.CtrlComPara CtrlDetails, ref ProtocolCommunication.RefCtrlDetails ReturnDetails);

        [Fact]
        public void WithNothingListeningEveryCommandGivesRefusalAndNoOldReply()
        {
            // No listener is on this port, so every command's connection attempt is refused.
            ProtocolCommunication.CtrlComPara controller = Controller(Peer.FreePort());
            Assert.Equal(-2, protocol.GetVersion(transport, controller, ref details));
            foreach (Command command in new Command[] { protocol.Reset_System, protocol.Initialize_Transaction,
                protocol.Initialize_Card, protocol.Delete_AllData, protocol.Get_UpgradeStatus, protocol.DisplayName_Save,
                protocol.TOClear_FW_Flag, protocol.TOClear_FW_Data })
            {
                // Stale text is set before each call to show that a failing command clears RowData
                // to empty.
                details.RowData = "old";
                Assert.Equal(-2, command(transport, controller, ref details));
                Assert.Equal("", details.RowData);
            }
        }
    }
}
