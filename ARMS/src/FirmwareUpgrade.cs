/*
 * Drives a controller from a form. Each button handler reads the connection fields through
 * GetCtrlDetails, opens a fresh TcpUdpClass, calls one or more ProtocolCommunication requests with
 * it, and disconnects in a finally block. The upgrade path reads the .bin file through
 * SynchronizeFile and computes its checksum with Commands. It then clears the firmware flag, sends
 * the file page by page, compares the controller's checksum, queries status, clears firmware data
 * and resets. Results and failure codes go to the status list through AddStatus, and exceptions
 * are also written to Global.ErrorLog.
 */
using System;
using System.Collections;
using System.Windows.Forms;
using ARMS.Protocols;

namespace ARMS
{
    /// <summary>
    /// Main window: reads the controller's version, uploads a .bin firmware file in packets of
    /// Global.PAGE_SIZE_BYTES and sends the maintenance commands, all through ProtocolCommunication.
    /// Every result is added to the status list.
    /// </summary>
    public partial class FirmwareUpgrade : Form
    {
        /// <summary>
        /// One protocol object serves every request; each handler supplies its own connection
        /// object.
        /// </summary>
        private ProtocolCommunication objProtocol = new ProtocolCommunication();
        private SynchronizeFile objSyncFile = new SynchronizeFile();
        /// <summary>
        /// Used only to turn the firmware bytes into the checksum that the controller's total is
        /// compared with.
        /// </summary>
        private Commands objCommands = new Commands();

        public FirmwareUpgrade()
        {
            InitializeComponent();
            this.Text = Global.ApplicationName;
            // GetCtrlDetails writes IP, port and slave back into Global, so a window opened later
            // starts from the last values used.
            txtIPAddress.Text = Global.IPAddress;
            txtPortNo.Text = Global.PortNo.ToString();
            txtSlaveNo.Text = Global.SlaveNo.ToString();
            // The enum value doubles as the item index, so ProtocolTypes must follow the list
            // order UDP, TCP. GetCtrlDetails casts the index back the same way.
            cmbProtocol.SelectedIndex = (int)ProtocolTypes.TCPProtocol;
            txtWaitTime.Text = Properties.Settings.Default.Response_WaitTime.ToString();
            // Index 0 is "Get Version", so pressing Send without choosing a command asks for the
            // version.
            cmbCommand.SelectedIndex = 0;
        }

        /// <summary>
        /// Fills the connection parameters from the fields as they stand and copies IP, port and
        /// slave into Global.
        /// </summary>
        private ProtocolCommunication.CtrlComPara GetCtrlDetails()
        {
            ProtocolCommunication.CtrlComPara CtrlDetails = new ProtocolCommunication.CtrlComPara();
            CtrlDetails.IpAddress = txtIPAddress.Text.Trim();
            // Convert.ToInt32 throws FormatException on empty or non-numeric text, and every
            // caller catches it and reports a failure. Global is written only after all
            // conversions succeed, so a bad field leaves Global unchanged.
            CtrlDetails.PortNo = Convert.ToInt32(txtPortNo.Text);
            CtrlDetails.SlaveNo = Convert.ToInt32(txtSlaveNo.Text);
            CtrlDetails.Protocol_Type = (ProtocolTypes)cmbProtocol.SelectedIndex;
            CtrlDetails.ReceiveTimeout = Convert.ToInt32(txtWaitTime.Text);
            // The send timeout reuses the wait time, so one field bounds both directions.
            CtrlDetails.SendTimeout = CtrlDetails.ReceiveTimeout;
            Global.IPAddress = CtrlDetails.IpAddress;
            Global.PortNo = CtrlDetails.PortNo;
            Global.SlaveNo = CtrlDetails.SlaveNo;
            return CtrlDetails;
        }

        private void AddStatus(string Message)
        {
            lstStatus.Items.Add(DateTime.Now.ToString("HH:mm:ss") + "  " + Message);
            // Setting TopIndex to the last item keeps the newest line in view.
            lstStatus.TopIndex = lstStatus.Items.Count - 1;
        }

        private void btnSettings_Click(object sender, EventArgs e)
        {
            try
            {
                // Bad text throws here before Save, so nothing is stored and the catch reports it.
                Properties.Settings.Default.Response_WaitTime = Convert.ToInt32(txtWaitTime.Text);
                Properties.Settings.Default.Save();
                AddStatus("Response wait time saved: " + Properties.Settings.Default.Response_WaitTime + " ms");
            }
            catch (Exception ex)
            {
                AddStatus("Settings not saved: " + ex.Message);
                Global.ErrorLog("FirmwareUpgrade", Global.LOG_EXCEPTION, "btnSettings_Click", ex, "ERROR");
            }
        }

        private void btnBrowse_Click(object sender, EventArgs e)
        {
            if (ofdFirmware.ShowDialog(this) == DialogResult.OK)
                txtFilePath.Text = ofdFirmware.FileName;
        }

        private void btnUpgrade_Click(object sender, EventArgs e)
        {
            // One connection object is shared by every request of the upgrade and is closed once
            // in finally, whichever step ends the upgrade.
            TcpUdpClass objTcpUdp = new TcpUdpClass();
            try
            {
                ProtocolCommunication.CtrlComPara CtrlDetails = GetCtrlDetails();
                ProtocolCommunication.RefCtrlDetails ReturnDetails = new ProtocolCommunication.RefCtrlDetails();
                // ReadData receives only a file type, so the chosen path is handed over through
                // Global first.
                Global.HexFilePath = txtFilePath.Text;
                ArrayList FileData = objSyncFile.ReadData((int)FileType.BinFile);
                if (FileData.Count == 0)
                {
                    AddStatus("Firmware file not found: " + Global.HexFilePath);
                    return;
                }
                byte[] BinData = (byte[])FileData[0];
                // The bytes become an unseparated hex string before summing; per the tests, bytes
                // 0A 0B give 21. The controller's TotalChkSum must later equal this value.
                Global.TOTAL_DECVAL_OF_HEXFILE = objCommands.Get_NewCheckSum(BitConverter.ToString(BinData).Replace("-", ""));

                // Clearing the flag comes first; if it fails, nothing of the file is sent.
                int chkError = objProtocol.TOClear_FW_Flag(objTcpUdp, CtrlDetails, ref ReturnDetails);
                if (chkError != 0)
                {
                    AddStatus("Upgrade stopped: Clear FW Flag failed: code " + chkError);
                    return;
                }
                // This is ceiling division: 2 × PAGE_SIZE_BYTES + 17 bytes gives 3 packets, with
                // the last holding 17 bytes. An empty file gives 0 packets and skips the loop.
                int PacketCount = (BinData.Length + Global.PAGE_SIZE_BYTES - 1) / Global.PAGE_SIZE_BYTES;
                pbUpgrade.Value = 0;
                // Math.Max keeps the maximum at least 1 even when there are no packets.
                pbUpgrade.Maximum = Math.Max(PacketCount, 1);
                for (int PacketNo = 1; PacketNo <= PacketCount; PacketNo++)
                {
                    // Packets are numbered from 1, so packet 1 starts at offset 0, and Math.Min
                    // trims the last packet to the bytes left.
                    int Offset = (PacketNo - 1) * Global.PAGE_SIZE_BYTES;
                    byte[] Packet = new byte[Math.Min(Global.PAGE_SIZE_BYTES, BinData.Length - Offset)];
                    Buffer.BlockCopy(BinData, Offset, Packet, 0, Packet.Length);
                    if (objProtocol.SendFirmWare_BinData(objTcpUdp, CtrlDetails, ref ReturnDetails, Packet, PacketNo) != 0)
                    {
                        AddStatus("Upgrade stopped: packet " + PacketNo + " of " + PacketCount + " was not sent.");
                        return;
                    }
                    pbUpgrade.Value = PacketNo;
                    // The loop runs on the UI thread, so DoEvents lets the progress bar repaint
                    // between packets.
                    Application.DoEvents();
                }

                // Its return code is not checked; only the checksum it fills into ReturnDetails
                // decides whether to go on.
                objProtocol.Get_TotalSizeOfFlashData(objTcpUdp, CtrlDetails, ref ReturnDetails);
                if (ReturnDetails.TotalChkSum != Global.TOTAL_DECVAL_OF_HEXFILE)
                {
                    AddStatus("Upgrade stopped: controller checksum " + ReturnDetails.TotalChkSum + ", file checksum " + Global.TOTAL_DECVAL_OF_HEXFILE);
                    return;
                }
                // The remaining steps run in order, each only while the previous one returned 0,
                // so the first nonzero code is the one reported.
                chkError = objProtocol.Get_UpgradeStatus(objTcpUdp, CtrlDetails, ref ReturnDetails);
                if (chkError == 0) AddStatus("Upgrade status: " + ReturnDetails.RowData);
                if (chkError == 0) chkError = objProtocol.TOClear_FW_Data(objTcpUdp, CtrlDetails, ref ReturnDetails);
                if (chkError == 0) chkError = objProtocol.Reset_System(objTcpUdp, CtrlDetails, ref ReturnDetails);
                if (chkError != 0)
                {
                    AddStatus("Upgrade stopped after the packets: code " + chkError);
                    return;
                }
                AddStatus("Firmware upgrade complete: " + PacketCount + " packets, " + BinData.Length + " bytes.");
            }
            catch (Exception ex)
            {
                AddStatus("Upgrade failed: " + ex.Message);
                Global.ErrorLog("FirmwareUpgrade", Global.LOG_EXCEPTION, "btnUpgrade_Click", ex, "ERROR");
            }
            finally
            {
                objTcpUdp.Disconnect();
            }
        }

        private void btnSend_Click(object sender, EventArgs e)
        {
            string Command = cmbCommand.Text;
            string Parameter = txtParameter.Text.Trim();
            // This check runs before any connection is made, so nothing reaches the controller.
            // The parameter is trimmed, so blanks count as empty.
            if ((Command == "Save Display Name" || Command == "Send Command") && Parameter == "")
            {
                AddStatus(Command + ": enter a parameter first; nothing was sent.");
                return;
            }
            TcpUdpClass objTcpUdp = new TcpUdpClass();
            try
            {
                ProtocolCommunication.CtrlComPara CtrlDetails = GetCtrlDetails();
                ProtocolCommunication.RefCtrlDetails ReturnDetails = new ProtocolCommunication.RefCtrlDetails();
                // The parameter travels in Temp3 for commands that read it from the connection
                // details; SetInfoPacket receives it directly instead.
                CtrlDetails.Temp3 = Parameter;
                int chkError;
                switch (Command)
                {
                    case "Get Version": chkError = objProtocol.GetVersion(objTcpUdp, CtrlDetails, ref ReturnDetails); break;
                    case "Reset System": chkError = objProtocol.Reset_System(objTcpUdp, CtrlDetails, ref ReturnDetails); break;
                    case "Initialize Transaction": chkError = objProtocol.Initialize_Transaction(objTcpUdp, CtrlDetails, ref ReturnDetails); break;
                    case "Initialize Card": chkError = objProtocol.Initialize_Card(objTcpUdp, CtrlDetails, ref ReturnDetails); break;
                    case "Delete All Data": chkError = objProtocol.Delete_AllData(objTcpUdp, CtrlDetails, ref ReturnDetails); break;
                    case "Upgrade Status": chkError = objProtocol.Get_UpgradeStatus(objTcpUdp, CtrlDetails, ref ReturnDetails); break;
                    case "Clear FW Flag": chkError = objProtocol.TOClear_FW_Flag(objTcpUdp, CtrlDetails, ref ReturnDetails); break;
                    case "Clear FW Data": chkError = objProtocol.TOClear_FW_Data(objTcpUdp, CtrlDetails, ref ReturnDetails); break;
                    case "Save Display Name": chkError = objProtocol.DisplayName_Save(objTcpUdp, CtrlDetails, ref ReturnDetails); break;
                    // Covers "Send Command" and any text not matched above.
                    default: chkError = objProtocol.SetInfoPacket(objTcpUdp, CtrlDetails, ref ReturnDetails, Parameter); break;
                }
                // Only Get Version reads Version; every other success shows RowData.
                if (chkError != 0)
                    AddStatus(Command + " failed: code " + chkError);
                else if (Command == "Get Version")
                    AddStatus("Version: " + ReturnDetails.Version);
                else
                    AddStatus(Command + ": " + ReturnDetails.RowData);
            }
            catch (Exception ex)
            {
                AddStatus(Command + " failed: " + ex.Message);
                Global.ErrorLog("FirmwareUpgrade", Global.LOG_EXCEPTION, "btnSend_Click", ex, "ERROR");
            }
            finally
            {
                objTcpUdp.Disconnect();
            }
        }
    }
}
