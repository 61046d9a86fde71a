/*
 * Drives the FirmwareUpgrade window through its controls, found by name, against loopback peers. A
 * peer is either a ControllerStub Controller that answers protocol requests, a Peer listener that
 * must stay untouched, or a free port where nothing listens. Window fills the connection fields,
 * and Send picks a command and clicks Send. Results are read back as text from lstStatus through
 * Status.
 */
using System.IO;
using System.Linq;
using System.Net.Sockets;
using System.Windows.Forms;
using ARMS;
using ControllerStub;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace ARMS.Tests
{
    public class FirmwareUpgradeTests
    {
        internal static T Find<T>(Form form, string name) where T : Control
        {
            // The search includes nested controls; index 0 throws if no control has the name.
            return (T)form.Controls.Find(name, true)[0];
        }

        internal static string[] Status(Form form)
        {
            return Find<ListBox>(form, "lstStatus").Items.Cast<object>().Select(o => o.ToString()).ToArray();
        }

        [Fact]
        public void OpensWithTitleAndConnectionFields()
        {
            using (FirmwareUpgrade form = new FirmwareUpgrade())
            {
                // The constructor sets the title from Global.ApplicationName.
                Assert.Equal("ARM Firmware Upgrade Utility", form.Text);
                Assert.Equal(Global.IPAddress, Find<TextBox>(form, "txtIPAddress").Text);
                Assert.Equal(Global.PortNo.ToString(), Find<TextBox>(form, "txtPortNo").Text);
                Assert.Equal(Global.SlaveNo.ToString(), Find<TextBox>(form, "txtSlaveNo").Text);
                // The index taken from ProtocolTypes.TCPProtocol must land on the "TCP" item.
                Assert.Equal("TCP", Find<ComboBox>(form, "cmbProtocol").Text);
                Assert.Equal(Properties.Settings.Default.Response_WaitTime.ToString(), Find<TextBox>(form, "txtWaitTime").Text);
            }
        }

        [Fact]
        public void GetVersionWithNothingListeningAddsFailureCode()
        {
            using (FirmwareUpgrade form = new FirmwareUpgrade())
            {
                form.Show();
                Find<TextBox>(form, "txtIPAddress").Text = "127.0.0.1";
                Find<TextBox>(form, "txtPortNo").Text = Peer.FreePort().ToString();
                Find<Button>(form, "btnSend").PerformClick();
                // Nothing listens on the port, so the form reports GetVersion's code -2.
                Assert.Contains(Status(form), line => line.Contains("Get Version failed: code -2"));
            }
        }

        [Fact]
        public void SettingsButtonSavesWaitTime()
        {
            int saved = Properties.Settings.Default.Response_WaitTime;
            using (FirmwareUpgrade form = Window(1))
            {
                Find<TextBox>(form, "txtWaitTime").Text = "250";
                Find<Button>(form, "btnSettings").PerformClick();
                // Reload rereads the stored settings, so the check sees what Save wrote rather
                // than the value in memory.
                Properties.Settings.Default.Reload();
                Assert.Equal(250, Properties.Settings.Default.Response_WaitTime);
            }
            // Restores the earlier wait time so later runs start from the same setting.
            Properties.Settings.Default.Response_WaitTime = saved;
            Properties.Settings.Default.Save();
        }

        /// <summary>
        /// A shown window whose connection fields point at port on 127.0.0.1, slave 1.
        /// </summary>
        private static FirmwareUpgrade Window(int port, string protocol = "TCP")
        {
            FirmwareUpgrade form = new FirmwareUpgrade();
            form.Show();
            Find<TextBox>(form, "txtIPAddress").Text = "127.0.0.1";
            Find<TextBox>(form, "txtPortNo").Text = port.ToString();
            Find<TextBox>(form, "txtSlaveNo").Text = "1";
            // Setting Text on a drop-down list selects the matching item, so the protocol string
            // must be "TCP" or "UDP".
            Find<ComboBox>(form, "cmbProtocol").Text = protocol;
            Find<TextBox>(form, "txtWaitTime").Text = "1000";
            return form;
        }

        private static void Send(Form form, string command, string parameter)
        {
            Find<ComboBox>(form, "cmbCommand").Text = command;
            Find<TextBox>(form, "txtParameter").Text = parameter;
            Find<Button>(form, "btnSend").PerformClick();
        }

        [Theory]
        [InlineData("TCP")]
        [InlineData("UDP")]
        public void GetVersionShowsControllerVersion(string protocol)
        {
            Controller controller = new Controller(0, "ARM-TEST 4.2");
            using (FirmwareUpgrade form = Window(controller.Port, protocol))
            {
                Send(form, "Get Version", "");
                Assert.Contains(Status(form), line => line.Contains("Version: $1ARM-TEST 4.2,"));
            }
            controller.Stop();
        }

        [Fact]
        public void UpgradeSendsWholeFileInPackets()
        {
            Controller controller = new Controller(0, "V");
            // Two full pages plus 17 bytes, so the form must send 3 packets with a last packet of
            // 17 bytes. Each value is i * 13 truncated to a byte, so the content varies from byte
            // to byte.
            byte[] firmware = Enumerable.Range(0, Global.PAGE_SIZE_BYTES * 2 + 17).Select(i => (byte)(i * 13)).ToArray();
            string path = Path.GetTempFileName();
            File.WriteAllBytes(path, firmware);
            using (FirmwareUpgrade form = Window(controller.Port))
            {
                Find<TextBox>(form, "txtFilePath").Text = path;
                Find<Button>(form, "btnUpgrade").PerformClick();
                Assert.Contains(Status(form), line => line.Contains("Firmware upgrade complete: 3 packets"));
                // The status line carries the stub's reply, which includes the file length.
                Assert.Contains(Status(form), line => line.Contains("Upgrade status: $1112,3," + firmware.Length));
            }
            // Comparing every byte the stub collected with the file checks both packet order and
            // the trimming of the last packet.
            Assert.Equal(firmware, controller.Firmware);
            controller.Stop();
            File.Delete(path);
        }

        [Fact]
        public void UpgradeWithNothingListeningStopsAtClearFwFlag()
        {
            string path = Path.GetTempFileName();
            File.WriteAllBytes(path, new byte[] { 1, 2, 3 });
            using (FirmwareUpgrade form = Window(Peer.FreePort()))
            {
                Find<TextBox>(form, "txtFilePath").Text = path;
                Find<Button>(form, "btnUpgrade").PerformClick();
                // Clear FW Flag is the first network step, so that is where an unreachable
                // controller stops the upgrade.
                Assert.Contains(Status(form), line => line.Contains("Upgrade stopped: Clear FW Flag failed: code -2"));
            }
            File.Delete(path);
        }

        [Fact]
        public void MissingFileAndEmptyDisplayNameAreRefusedWithoutSending()
        {
            TcpListener listener = Peer.Listen();
            using (FirmwareUpgrade form = Window(Peer.Port(listener)))
            {
                Find<TextBox>(form, "txtFilePath").Text = Path.Combine(Path.GetTempPath(), "missing.bin");
                Find<Button>(form, "btnUpgrade").PerformClick();
                // A single space counts as empty after trimming.
                Send(form, "Save Display Name", " ");
                Assert.Contains(Status(form), line => line.Contains("Firmware file not found"));
                Assert.Contains(Status(form), line => line.Contains("Save Display Name: enter a parameter first"));
            }
            // No pending connection shows that neither refusal opened a connection.
            Assert.False(listener.Pending());
            listener.Stop();
        }

        [Fact]
        public void SaveDisplayNameReachesController()
        {
            Controller controller = new Controller(0, "V");
            using (FirmwareUpgrade form = Window(controller.Port))
            {
                Send(form, "Save Display Name", "GATE 7");
                Assert.Contains(Status(form), line => line.Contains("Save Display Name: $1lc,12,GATE 7,OK"));
            }
            // The stub must have stored the name that was sent through Temp3.
            Assert.Equal("GATE 7", controller.DisplayName);
            controller.Stop();
        }
    }
}
