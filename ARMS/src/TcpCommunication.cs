/*
 * Sends commands to a device over one reused TcpClient and reads back the reply. Connect opens the
 * connection or reuses it, keyed by the last IP address and port, and waits a bounded time for the
 * connect to finish. NewSendCommand frames the command according to Global.FileType_FW, writes it,
 * and polls the stream for a terminator; it can also compare a read-back page against the payload.
 * SendCommand and SendMultiCMD wrap it with logging and disconnect handling. NewSendCommand reads
 * tcpclnt without a null check, so a client must exist before it is called.
 */
using System;
using System.IO;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using ARMS.Protocols;

namespace ARMS
{
    /// <summary>
    /// Passed as an int severity to Global.MessageLog and Global.ErrorLog.
    /// </summary>
    public enum LogLevel
    {
        LOG_SYS_MESSAGE = 0,
        LOG_USER_VIEW = 1,
        LOG_INFO = 2,
        LOG_WARNING = 3,
        LOG_ERROR = 4,
        LOG_EXCEPTION = 5,
        LOG_DUBUG = 6
    }

    public enum ProtocolTypes
    {
        UDPProtocol = 0,
        TCPProtocol = 1
    }

    /// <summary>
    /// Values are not contiguous: the ERR_ names use negatives and 11–13, while 5 and 6 sit between
    /// them.
    /// </summary>
    public enum ReturnCode
    {
        SUCCESS = 0,
        FALSE = 1,
        DUPLICATE = 2,
        ERR_Exception = -1,
        ERR_SocketException = -2,
        ERR_DB = -3,
        ERR_TIMEOUT = -4,
        ERR_COMM_FAIL = 11,
        ERR_NO_VERSION = 12,
        ERR_MEMORY_FULL = 13,
        TIME_SYNC_OFF = 5,
        TIME_SYNC_NORMAL = 6,
    }

    /// <summary>
    /// ConnectIPaddress and ConnectPortNo record which endpoint tcpclnt was opened for, so Connect
    /// can tell reuse from a new target.
    /// </summary>
    public class TcpCommunication
    {
        private TcpClient tcpclnt;
        public string CommIPAddress;
        /// <summary>
        /// NewSendCommand replaces its Response_WaitTime argument with CommandRespTime, so this
        /// field sets the total reply polling time.
        /// </summary>
        public int CommPortNo, CommandRespTime;

        /// <summary>
        /// With 0 the reply ends at the first CR or LF byte; with 1 CR or LF only ends it once the
        /// byte pair 0x47 0x2C has been seen.
        /// </summary>
        public int ComTerminatorType;
        /// <summary>
        /// These start as 0 and null, so the first Connect to a real endpoint takes the
        /// dispose-and-create branch.
        /// </summary>
        int ConnectPortNo = 0;
        string ConnectIPaddress;

        /// <summary>
        /// Only arrays of two or more commands are sent; a single command or an empty array returns
        /// false. Each command goes through Connect, which returns early while still connected to
        /// the same endpoint, so one connection serves the whole batch. A failed command does not
        /// stop the loop.
        /// </summary>
        public bool SendMultiCMD(string[] CmdStr)
        {
            var Msg = false;
            if (CmdStr.Length > 1)
            {
                if (tcpclnt == null) tcpclnt = new TcpClient();
                var cnt = 0;
                foreach (var item in CmdStr)
                {
                    var status = Connect(Global.IPAddress, Global.PortNo, CommandRespTime + 200);
                    var OutData = string.Empty;
                    // The && short-circuits, so a failed Connect skips sending that command; reply
                    // text is discarded.
                    if (status && NewSendCommand(item, CommandRespTime, null, ref OutData, false) == 1)
                        cnt++;
                }

                Disconnect();
                // True only if every command returned 1; for example, 2 successes out of 3 gives
                // false.
                Msg = cnt == CmdStr.Length;
            }

            return Msg;
        }

        public bool SendCommand(string CommandString, int Response_WaitTime, byte[] FileByte, bool CompairFlag)
        {
            var OutData = string.Empty;
            var CmdMessage = string.Empty;
            int SendCmdStatus;
            bool connectionStatus;
            if (FileByte != null)
                CmdMessage = CommandString + " : " + Encoding.UTF8.GetString(FileByte);
            else
                CmdMessage = CommandString;

            Global.MessageLog("TcpCommunication", (int) LogLevel.LOG_INFO,
                "SendCommand IP: " + Global.IPAddress + " || Port: " + Global.PortNo, CmdMessage, "CMD_LOG");
            connectionStatus = false;
            // Connects only when no client exists yet; a client that exists but has dropped is
            // reconnected inside NewSendCommand.
            if (tcpclnt == null) connectionStatus = Connect(Global.IPAddress, Global.PortNo, Response_WaitTime + 150);

            // Example: a wait of 1000 gives 1200 ms of polling in NewSendCommand, as ten sleeps of
            // 120 ms.
            CommandRespTime = Response_WaitTime + 200;
            SendCmdStatus = NewSendCommand(CommandString, Response_WaitTime, FileByte, ref OutData, CompairFlag);
            if (SendCmdStatus == 1)
            {
                Global.MessageLog("TcpCommunication", (int) LogLevel.LOG_INFO, "Responce : ", OutData, "CMD_LOG");
                Global.MessageLog("TcpCommunication", (int) LogLevel.LOG_INFO, "Responce : ", OutData,
                    "CMD_LOG_BYTEDATA");
            }
            else
            {
                Global.MessageLog("TcpCommunication", (int) LogLevel.LOG_INFO, "Responce : ", OutData, "CMD_LOG");

                Global.MessageLog("TcpCommunication", (int) LogLevel.LOG_INFO,
                    "SendCommand IP: " + Global.IPAddress + " || Port: " + Global.PortNo, CommandString, "ERROR_LOG");

                Global.MessageLog("TcpCommunication", (int) LogLevel.LOG_INFO, "ErrorResponce : ", OutData, "ERROR_LOG");
            }

            // Holds either the device reply or the error text that NewSendCommand put in OutData.
            Global.RECEIVE_DATA = OutData;

            // ConnType 0 closes the connection after each command; other values keep it open for
            // the next call.
            if (Global.ConnType == 0)
                Disconnect();

            if (SendCmdStatus == 1)
                return true;
            return false;
        }


        /// <summary>
        /// Connect assigns this from its argument on entry, so ResetWaitTimeout and
        /// IncreaseWaitTimeout only change the value seen through WaitTimeout between calls.
        /// </summary>
        private int waitTimeout;

        public int WaitTimeout
        {
            get => waitTimeout;
            private set => waitTimeout = value;
        }

        private void ResetWaitTimeout()
        {
            WaitTimeout = 200;
        }

        private void IncreaseWaitTimeout()
        {
            // This grows in 200 ms steps and stops growing once the value reaches 1000: 200
            // becomes 400, then 600, up to 1000.
            if (WaitTimeout < 1000) WaitTimeout += 200;
        }


        /// <summary>
        /// XORs every byte except the last two, which are the slots the checksum fills. CRC[1] is
        /// always 13. For example, {0x41, 0x42, 0, 0} gives CRC[0] = 0x03. The message must hold at
        /// least one byte, and CRC at least two.
        /// </summary>
        public void GetCRC(byte[] message, ref byte[] CRC)
        {
            CRC[0] = message[0];
            for (var i = 1; i < message.Length - 2; i++)
                CRC[0] = (byte) (CRC[0] ^ message[i]);
            CRC[1] = 13;
        }

        /// <summary>
        /// Leaves tcpclnt null, so Connect must run before NewSendCommand is used again.
        /// </summary>
        public void DisposeFun()
        {
            DissCon();
            if (tcpclnt != null)
                tcpclnt = null;

            GC.Collect();
        }

        /// <summary>
        /// Closes only a connected client and keeps the reference; Connect later finds it
        /// disconnected and builds a new one.
        /// </summary>
        public void Disconnect()
        {
            if (!(tcpclnt == null || !tcpclnt.Connected))
                tcpclnt.Close();
        }

        public void DissCon()
        {
            if (tcpclnt != null)
                tcpclnt.Close();
        }

        /// <summary>
        /// Returns 1 with the reply in OutData, or -1 with an error message. Every -1 path except a
        /// failed page compare disposes the client.
        /// </summary>
        public int NewSendCommand(string commandText, int Response_WaitTime, byte[] FileByte, ref string OutData,
            bool CmpairFlag)
        {

            if (!tcpclnt.Connected)
                Connect(Global.IPAddress, Global.PortNo, Response_WaitTime + 150);

            if (tcpclnt.Connected)
            {
                string mystr = string.Empty;
                try
                {
                    var networkstream = tcpclnt.GetStream();
                    var asen = new ASCIIEncoding();

                    var CRCAsByte = new byte[2];

                    // ASCII frame: the command bytes, then the XOR byte, then 13. A command of n
                    // bytes becomes n+2 bytes.
                    if (Global.FileType_FW == (int) FileType.ASCIIFile)
                    {
                        byte[] StringBuff = System.Text.Encoding.Default.GetBytes(commandText);
                        var bWriteData = new byte[StringBuff.Length + 2];
                        for (var i = 0; i < StringBuff.Length; i++)
                            bWriteData[i] = StringBuff[i];
                        GetCRC(bWriteData, ref CRCAsByte);
                        bWriteData[bWriteData.Length - 2] = CRCAsByte[0];
                        bWriteData[bWriteData.Length - 1] = CRCAsByte[1];
                        networkstream.Write(bWriteData, 0, bWriteData.Length);
                    }
                    else
                    {
                        // Resetting the flag here means only this one command uses binary framing
                        // unless the caller sets it again.
                        Global.FileType_FW = (int) FileType.ASCIIFile;
                        var StringBuff = System.Text.Encoding.Default.GetBytes(commandText);
                        // Layout for an n-byte command and f-byte payload: 36, slave digit,
                        // command, payload, XOR byte, ',', two hex digits, ',', 13. That totals
                        // n+f+8 bytes; for example, n=3 and f=4 gives 15.
                        var bWriteData = new byte[StringBuff.Length + 2 + 2 + 4 + FileByte.Length];
                        bWriteData[0] = 36; //'$';
                        // Gives a single digit byte only for slave numbers 0–9.
                        bWriteData[1] = (byte) (Global.SlaveNo + '0');

                        for (var i = 0; i < StringBuff.Length; i++)
                            bWriteData[i + 2] = StringBuff[i];
                        for (var i = 0; i < FileByte.Length; i++)
                            bWriteData[i + StringBuff.Length + 2] = FileByte[i];

                        var CRCSTR = string.Empty;
                        // The checksum covers the header, command and payload (n+2+f bytes) but
                        // not the trailer. The returned hex string is used only for the log.
                        CRCSTR = GetCRCByByte(bWriteData, StringBuff.Length + 2 + FileByte.Length, ref CRCAsByte);
                        bWriteData[StringBuff.Length + 2 + FileByte.Length] = CRCAsByte[0];
                        bWriteData[StringBuff.Length + 2 + FileByte.Length + 1] = (byte) ',';

                        // The same checksum is repeated as two uppercase hex characters; for
                        // example, 0x3C gives 3 and 12, written as '3' and 'C'.
                        int ChecksumVal = CRCAsByte[0];
                        ChecksumVal = ChecksumVal & 0xFF;
                        bWriteData[bWriteData.Length - 4] = IntToHexByte(ChecksumVal / 16);
                        bWriteData[bWriteData.Length - 3] = IntToHexByte(ChecksumVal % 16);
                        bWriteData[bWriteData.Length - 2] = (byte) ',';
                        bWriteData[bWriteData.Length - 1] = 0x0D;

                        var AsciiData = string.Empty;
                        if (FileByte != null)
                            AsciiData = "CommandText : " + commandText + " FWData : " +
                                        Encoding.UTF8.GetString(FileByte) + " ChkSum : " + CRCSTR;

                        Global.MessageLog("TcpCommunication", (int) LogLevel.LOG_INFO,
                            "SendCommand IP: " + Global.IPAddress + " || Port: " + Global.PortNo, AsciiData,
                            "CMD_LOG_BYTEDATA");

                        networkstream.Write(bWriteData, 0, bWriteData.Length);
                    }

                    networkstream.Flush();

                    var outStream = new byte[5000];
                    var byTemp = new byte[5000];
                    Response_WaitTime = CommandRespTime;
                    var OutStream_IDX = 0;
                    var Terminator_flag = 0;
                    // Runs up to ten rounds, each sleeping a tenth of the wait before a read. If
                    // no data arrives within the 3000 ms ReceiveTimeout, Read throws, and the
                    // general catch fails the command.
                    for (var ii = 0; ii < 10; ii++)
                    {
                        Thread.Sleep(Response_WaitTime / 10);

                        var readCnt = networkstream.Read(byTemp, 0, 5000);
                        for (var j = 0; j < readCnt; j++)
                        {
                            // Reply bytes beyond 5000 are dropped.
                            if (OutStream_IDX >= outStream.Length)
                                break;
                            outStream[OutStream_IDX] = byTemp[j];
                            OutStream_IDX++;

                            // The terminator byte is stored before the loop breaks, and any bytes
                            // after it in the same read are discarded.
                            if (ComTerminatorType == 0 || Terminator_flag == 2)
                            {
                                if (byTemp[j] == 0x0A || byTemp[j] == 0x0D)
                                {
                                    Terminator_flag = 1;
                                    break;
                                }
                            }

                            // The pair is only detected inside a single read and at j of 2 or
                            // more.
                            if (ComTerminatorType == 1 && Terminator_flag == 0)
                                if (j > 1)
                                    if (byTemp[j - 1] == 0x47 && byTemp[j] == 0x2C)
                                        Terminator_flag = 2;
                        }

                        if (Terminator_flag == 1)
                            break;
                    }

                    var readBackPage = new byte[512];
                    if (CmpairFlag)
                    {
                        // Copies from the last read chunk at offset 22, not from the accumulated
                        // outStream; PAGE_SIZE_BYTES must fit in the 512-byte page.
                        Buffer.BlockCopy(byTemp, 22, readBackPage, 0, Global.PAGE_SIZE_BYTES);
                        var hex = new StringBuilder(readBackPage.Length * 2);
                        foreach (var b in readBackPage)
                            hex.AppendFormat("{0:x2}", b);
                        var pageHex = hex.ToString();
                        Global.Global_HexData = pageHex;
                        Global.MessageLog("TCPSend", (int) LogLevel.LOG_EXCEPTION, "Log2", pageHex, "Log2");
                        // Only the first min(payload length, page size) bytes are compared. The
                        // first mismatch returns -1 but keeps the connection open.
                        for (var i = 0; i < Math.Min(FileByte.Length, Global.PAGE_SIZE_BYTES); i++)
                            if (FileByte[i] != readBackPage[i])
                            {
                                var expected = FileByte[i].ToString();
                                var actual = readBackPage[i].ToString();
                                OutData = "Compare failed at byte " + i + ": expected " + expected + ", actual " + actual;
                                return -1;
                            }
                    }

                    // Decodes the whole 5000-byte buffer, then strips NULs and CR; LF bytes stay
                    // in the reply.
                    mystr = asen.GetString(outStream).Replace("\0", "");
                    mystr = mystr.Replace("\r", "");
                }

                catch (TimeoutException)
                {
                    OutData = "Connection Time Out";
                    DisposeFun();
                    return -1;
                }
                catch (Exception E)
                {
                    // Covers every other failure, including read timeouts raised by the stream.
                    Global.ErrorLog("TcpCommunication", (int) LogLevel.LOG_INFO, "TimeoutException : ", E,
                        "ERROR_LOG");
                    OutData = "Error in command : Check Parameter";
                    DisposeFun();
                    return -1;
                }

                OutData = mystr;
                return 1;
            }
            // Reached when the reconnect attempt above left the client disconnected.
            DisposeFun();
            OutData = "TCP error.";
            return -1;
        }

        /// <summary>
        /// The CommandRespTime parameter shadows the field of the same name and only sets the
        /// connect wait. A live connection to the same endpoint is reused. Any other case disposes
        /// the old client and opens a new one with 3000 ms send and receive timeouts.
        /// </summary>
        public bool Connect(string ipAddress, int portno, int CommandRespTime)
        {
            WaitTimeout = CommandRespTime;
            var timedOut = false;
            try
            {
                if (ConnectPortNo == portno && ipAddress == ConnectIPaddress)
                {
                    if (tcpclnt != null)
                    {
                        if (tcpclnt.Connected)
                        {
                            return true; //already connected
                        }

                        DisposeFun();
                        GC.Collect();
                    }
                }
                else
                {
                    DisposeFun();
                }

                tcpclnt = new TcpClient();
                ConnectPortNo = portno;
                ConnectIPaddress = ipAddress;
                tcpclnt.ReceiveTimeout = 3000;
                tcpclnt.SendTimeout = 3000;

                var result = tcpclnt.BeginConnect(ipAddress, portno, null, null);
                // WaitOne bounds the connect attempt to WaitTimeout ms.
                var success = result.AsyncWaitHandle.WaitOne(WaitTimeout, true);
                if (!success)
                {
                    // Closing the socket abandons the attempt, so the wait is all it takes.
                    tcpclnt.Client.Close();
                    return false;
                }

                // Buffer sizes are set only after a completed connect, and the wait is reset to
                // 200.
                tcpclnt.ReceiveBufferSize = 1024;
                tcpclnt.SendBufferSize = 1024;
                ResetWaitTimeout();
            }
            catch (SocketException)
            {
                // Every exception path grows the wait and makes Connect return false.
                timedOut = true;
                IncreaseWaitTimeout();
            }
            catch (IOException)
            {
                timedOut = true;
                IncreaseWaitTimeout();
            }
            catch (Exception)
            {
                timedOut = true;
                IncreaseWaitTimeout();
            }

            if (timedOut)
            {
                return false;
            }

            // A completed but refused attempt still signals the wait handle, so Connected is
            // checked rather than trusting the wait.
            if (tcpclnt.Connected)
                return true;
            return false;
        }

        /// <summary>
        /// XORs the first len bytes and returns the result as two uppercase hex digits; for
        /// example, {0x24, 0x31} gives 0x15 and "15". If len exceeds the array, the result is an
        /// empty string.
        /// </summary>
        public static string GetCRCByByte(byte[] message, int len, ref byte[] CRC)
        {
            var CheckSum_Data = string.Empty;
            try
            {
                CRC[0] = 0;
                for (var i = 0; i < len; i++)
                    CRC[0] = (byte) (CRC[0] ^ message[i]);
                int Checksum_Temp = CRC[0];
                Checksum_Temp = Checksum_Temp & 0xFF;
                CheckSum_Data = Checksum_Temp.ToString("X2");
            }
            catch (Exception)
            {
                CheckSum_Data = string.Empty;
            }

            return CheckSum_Data;
        }

        /// <summary>
        /// Maps 0–9 to '0'–'9' and 10–15 to 'A'–'F'; for example, 12 gives 'C'. Callers pass a
        /// quotient or remainder by 16 of a byte value, so the input stays within 0–15.
        /// </summary>
        public static byte IntToHexByte(int nibble)
        {
            try
            {
                if (nibble >= 0 && nibble <= 9)
                    return (byte) (nibble + '0');
                var d = nibble - 10 + 'A';

                return (byte) d;
            }
            catch (Exception)
            {
                return 0;
            }
        }
    }
}
