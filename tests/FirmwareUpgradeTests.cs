using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Windows.Forms;
using ARMS;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace ARMS.Tests
{
    public class FirmwareUpgradeTests
    {
        internal static T Find<T>(Form form, string name) where T : Control
        {
            return (T)form.Controls.Find(name, true)[0];
        }

        internal static int FreePort()
        {
            TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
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
                Assert.Equal("ARM Firmware Upgrade Utility", form.Text);
                Assert.Equal(Global.IPAddress, Find<TextBox>(form, "txtIPAddress").Text);
                Assert.Equal(Global.PortNo.ToString(), Find<TextBox>(form, "txtPortNo").Text);
                Assert.Equal(Global.SlaveNo.ToString(), Find<TextBox>(form, "txtSlaveNo").Text);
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
                Find<TextBox>(form, "txtPortNo").Text = FreePort().ToString();
                Find<Button>(form, "btnSend").PerformClick();
                Assert.Contains(Status(form), line => line.Contains("Get Version failed: code 1"));
            }
        }
    }
}
