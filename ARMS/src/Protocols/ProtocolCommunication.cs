/*
 * Frames ASCII command strings for a controller addressed by slave number, sends them through a
 * caller-owned TcpUdpClass, and copies the decoded reply into a RefCtrlDetails. Each request
 * method builds its command text and passes it to CreateCommonds, which wraps it as '$', a slave
 * character, the body, a two-hex-digit XOR checksum, ',' and a carriage return. The method then
 * calls Connect and, only if that returns 0, SendData into a 1024-byte buffer. Return values are
 * the Connect or SendData codes, with 0 meaning success. SendFirmWare_BinData instead returns 1
 * for any failure, and Get_TotalSizeOfFlashData also returns 1 for a short reply. The class has no
 * fields, so no state is kept between calls.
 */
using System;

using System.Runtime.InteropServices;
using System.Text;

namespace ARMS.Protocols
{
    public class ProtocolCommunication
    {
        /// <summary>
        /// Input to every request method. The methods here read only IpAddress, PortNo,
        /// Protocol_Type and the two timeouts for Connect, SlaveNo for framing, and Temp3 for
        /// DisplayName_Save.
        /// </summary>
        public struct CtrlComPara
        {
            public string IpAddress;
            public int SlaveNo;
            public string Version;
            public int SerialPortNo;
            public int PortNo;
            public int PacketSize;
            public int Temp1;
            public int Temp2;
            public string Temp3;
            public ProtocolTypes Protocol_Type;
            public int SendTimeout;
            public int ReceiveTimeout;
            public int ConnectionTimeOut;
        }

        /// <summary>
        /// Output record passed by ref. Methods here fill Version, RowData or TotalChkSum and leave
        /// the other fields as the caller set them. LayoutKind.Auto lets the runtime order the
        /// fields, so this struct can't be marshalled to native code.
        /// </summary>
        [StructLayout(LayoutKind.Auto)]
        public struct RefCtrlDetails
        {
            public int ControllerNo;
            public int SlaveNo;
            public string ModelNo;
            public string SerialNo;
            public string Version;
            public string WeekDay;
            public DateTime Date_Time;
            public string MACAddress;
            public string RowData;
            public long TotalChkSum;
        }

        [StructLayout(LayoutKind.Auto)]
        public struct RefReturn
        {
            public string CmdString;
            public string ResponseCmd;
            public string RowData;
            public int top;
            public int right;
            public int bottom;
            public string ErrorData;
        }

        /// <summary>
        /// Sends "W," and puts the whole reply text in Version. On a non-zero Connect or SendData
        /// code, Version keeps its previous value.
        /// </summary>
        public int GetVersion(TcpUdpClass objTcpUdp, CtrlComPara CtrlDetails, ref RefCtrlDetails ReturnDetails)
        {
            string strCommand = string.Empty;
            byte[] RecvBytes = new byte[1024];
            strCommand = "W," ;

            byte[] bResultData = CreateCommonds(FileType.ASCIIFile, strCommand, null, CtrlDetails.SlaveNo);
            int chkError = objTcpUdp.Connect(CtrlDetails.IpAddress, CtrlDetails.PortNo, CtrlDetails.Protocol_Type, CtrlDetails.ReceiveTimeout, CtrlDetails.SendTimeout);
            if (chkError == 0) chkError = objTcpUdp.SendData(bResultData, true, ref RecvBytes);
            if (chkError == 0)
            {
                // Decodes all 1024 bytes as ASCII, so bytes above 0x7F become '?', and trims NUL
                // padding from both ends. Every other method decodes its reply the same way.
                ReturnDetails.Version = Encoding.ASCII.GetString(RecvBytes).Trim('\0');
            }
            return chkError;
        }

        /// <summary>
        /// Sends one packet of raw firmware bytes. For packet 3 holding 256 bytes the text part is
        /// "lc,30,3,256,", and CreateCommonds appends the bytes, a ',' and the checksum trailer.
        /// BinData must be non-null because its Length is read first. Any failure is reported as 1,
        /// dropping the underlying code, and RowData then keeps its previous text.
        /// </summary>
        public int SendFirmWare_BinData(TcpUdpClass objTcpUdp, CtrlComPara CtrlDetails, ref RefCtrlDetails ReturnDetails, byte[] BinData,int PacketNo)
        {
            string strCommand = string.Empty;
            byte[] RecvBytes = new byte[1024];
            strCommand = "lc,30," + PacketNo + "," + BinData.Length+",";

            byte[] bResultData = CreateCommonds(FileType.BinFile, strCommand, BinData, CtrlDetails.SlaveNo);

            int chkError = objTcpUdp.Connect(CtrlDetails.IpAddress, CtrlDetails.PortNo, CtrlDetails.Protocol_Type, CtrlDetails.ReceiveTimeout, CtrlDetails.SendTimeout);
            if (chkError == 0) chkError = objTcpUdp.SendData(bResultData, true, ref RecvBytes);
            if (chkError == 0)
            {
                ReturnDetails.RowData = Encoding.ASCII.GetString(RecvBytes).Trim('\0');
                return 0;
            }
            else return 1;       
        }
        /// <summary>
        /// Sends caller-supplied command text as given. RowData is cleared first, so a failed
        /// exchange leaves it empty.
        /// </summary>
        public int SetInfoPacket(TcpUdpClass objTcpUdp, CtrlComPara CtrlDetails, ref RefCtrlDetails ReturnDetails, string Command)
        {
            string strCommand = string.Empty;
            byte[] RecvBytes = new byte[1024];
            ReturnDetails.RowData = "";
            strCommand = Command;
            byte[] bResultData = CreateCommonds(FileType.ASCIIFile, strCommand, null, CtrlDetails.SlaveNo);
            int chkError = objTcpUdp.Connect(CtrlDetails.IpAddress, CtrlDetails.PortNo, CtrlDetails.Protocol_Type, CtrlDetails.ReceiveTimeout, CtrlDetails.SendTimeout);
            if (chkError == 0) chkError = objTcpUdp.SendData(bResultData, true, ref RecvBytes);
            if (chkError == 0)
            {
                ReturnDetails.RowData = Encoding.ASCII.GetString(RecvBytes).Trim('\0');
            }
            return chkError; 

        }
        /// <summary>
        /// Returns 1 only when a non-empty reply is too short. An empty reply returns the 0 code
        /// with TotalChkSum untouched.
        /// </summary>
        public int Get_TotalSizeOfFlashData(TcpUdpClass objTcpUdp, CtrlComPara CtrlDetails, ref RefCtrlDetails ReturnDetails)
        {
           
                string strCommand = string.Empty;
                byte[] RecvBytes = new byte[1024];
                strCommand = "lc,19,";
                byte[] bResultData = CreateCommonds(FileType.ASCIIFile, strCommand, null, CtrlDetails.SlaveNo);
                int chkError = objTcpUdp.Connect(CtrlDetails.IpAddress, CtrlDetails.PortNo, CtrlDetails.Protocol_Type, CtrlDetails.ReceiveTimeout, CtrlDetails.SendTimeout);
                if (chkError == 0) chkError = objTcpUdp.SendData(bResultData, true, ref RecvBytes);
                if (chkError == 0)
                {
                    {
                        ReturnDetails.RowData = Encoding.ASCII.GetString(RecvBytes).Trim('\0');
                        if (ReturnDetails.RowData != "")
                        {
                            string strData = string.Empty;
                            int Length = ReturnDetails.RowData.Length;
                            // Drops the first two characters and the last one. A 14-character
                            // reply "$1x,65536,77,Z" gives "x,65536,77,", which is over 10
                            // characters and splits into four fields, so TotalChkSum becomes 65536
                            // and 0 is returned.
                            strData = ReturnDetails.RowData.Substring(2, Length - 3);
                            if ((strData != "") && (strData.Length > 10))
                            {
                                string[] tArray = strData.Split(',');
                                // When the stripped text is long enough but has fewer than three
                                // fields, TotalChkSum keeps its old value and 0 is still returned.
                                // Field 1 must be a decimal number within uint range for
                                // Convert.ToUInt32.
                                if (tArray.Length > 2)
                                    ReturnDetails.TotalChkSum = Convert.ToUInt32(tArray[1]);
                                return 0;
                            }
                            ReturnDetails.TotalChkSum = 0;
                            return 1;
                        }
                    }
                }
                return (chkError);
        }
        /// <summary>
        /// Returns the Connect or SendData error code, 0 on success; a failed exchange leaves
        /// RowData empty rather than holding an older reply.
        /// </summary>
        public int Reset_System(TcpUdpClass objTcpUdp, CtrlComPara CtrlDetails, ref RefCtrlDetails ReturnDetails)
        {

            string strCommand = string.Empty;
            byte[] RecvBytes = new byte[1024];
            // The lM commands here differ only in their second field: 10 here, 1 in
            // Initialize_Transaction, 11 in Initialize_Card and 0 in Delete_AllData. The third
            // field is the same fixed 123 in all four.
            strCommand = "lM,10,123,";
            byte[] bResultData = CreateCommonds(FileType.ASCIIFile, strCommand, null, CtrlDetails.SlaveNo);
            int chkError = objTcpUdp.Connect(CtrlDetails.IpAddress, CtrlDetails.PortNo, CtrlDetails.Protocol_Type, CtrlDetails.ReceiveTimeout, CtrlDetails.SendTimeout);
            if (chkError == 0) chkError = objTcpUdp.SendData(bResultData, true, ref RecvBytes);
            if (chkError == 0)
            {
                ReturnDetails.RowData = Encoding.ASCII.GetString(RecvBytes).Trim('\0');
            }
            else
            { ReturnDetails.RowData = ""; }
            return chkError;
        }
        /// <summary>
        /// Same error handling as Reset_System: the error code is returned, RowData empty on failure.
        /// </summary>
        public int Initialize_Transaction(TcpUdpClass objTcpUdp, CtrlComPara CtrlDetails, ref RefCtrlDetails ReturnDetails)
        {

            string strCommand = string.Empty;
            byte[] RecvBytes = new byte[1024];
            strCommand = "lM,1,123,";
            byte[] bResultData = CreateCommonds(FileType.ASCIIFile, strCommand, null, CtrlDetails.SlaveNo);
            int chkError = objTcpUdp.Connect(CtrlDetails.IpAddress, CtrlDetails.PortNo, CtrlDetails.Protocol_Type, CtrlDetails.ReceiveTimeout, CtrlDetails.SendTimeout);
            if (chkError == 0) chkError = objTcpUdp.SendData(bResultData, true, ref RecvBytes);
            if (chkError == 0)
            {
                ReturnDetails.RowData = Encoding.ASCII.GetString(RecvBytes).Trim('\0');
            }
            else
            { ReturnDetails.RowData = ""; }
            return chkError;
        }
        /// <summary>
        /// Same error handling as Reset_System: the error code is returned, RowData empty on failure.
        /// </summary>
        public int Initialize_Card(TcpUdpClass objTcpUdp, CtrlComPara CtrlDetails, ref RefCtrlDetails ReturnDetails)
        {

            string strCommand = string.Empty;
            byte[] RecvBytes = new byte[1024];
            strCommand = "lM,11,123,";
            byte[] bResultData = CreateCommonds(FileType.ASCIIFile, strCommand, null, CtrlDetails.SlaveNo);
            int chkError = objTcpUdp.Connect(CtrlDetails.IpAddress, CtrlDetails.PortNo, CtrlDetails.Protocol_Type, CtrlDetails.ReceiveTimeout, CtrlDetails.SendTimeout);
            if (chkError == 0) chkError = objTcpUdp.SendData(bResultData, true, ref RecvBytes);
            if (chkError == 0)
            {
                ReturnDetails.RowData = Encoding.ASCII.GetString(RecvBytes).Trim('\0');
            }
            else
            { ReturnDetails.RowData = ""; }
            return chkError;
        }

       
        /// <summary>
        /// Same error handling as Reset_System: the error code is returned, RowData empty on failure.
        /// </summary>
        public int Delete_AllData(TcpUdpClass objTcpUdp, CtrlComPara CtrlDetails, ref RefCtrlDetails ReturnDetails)
        {

            string strCommand = string.Empty;
            byte[] RecvBytes = new byte[1024];
            strCommand = "lM,0,123,";
            byte[] bResultData = CreateCommonds(FileType.ASCIIFile, strCommand, null, CtrlDetails.SlaveNo);
            int chkError = objTcpUdp.Connect(CtrlDetails.IpAddress, CtrlDetails.PortNo, CtrlDetails.Protocol_Type, CtrlDetails.ReceiveTimeout, CtrlDetails.SendTimeout);
            if (chkError == 0) chkError = objTcpUdp.SendData(bResultData, true, ref RecvBytes);
            if (chkError == 0)
            {
                ReturnDetails.RowData = Encoding.ASCII.GetString(RecvBytes).Trim('\0');
            }
            else
            { ReturnDetails.RowData = ""; }
            return chkError;
        }
        
        /// <summary>
        /// Same error handling as Reset_System: the error code is returned, RowData empty on failure.
        /// </summary>
        public int Get_UpgradeStatus(TcpUdpClass objTcpUdp, CtrlComPara CtrlDetails, ref RefCtrlDetails ReturnDetails)
        {
            string strCommand = string.Empty;
            byte[] RecvBytes = new byte[1024];
            // The reply is not parsed here; callers read RowData.
            strCommand = "lc,112,";
            byte[] bResultData = CreateCommonds(FileType.ASCIIFile, strCommand, null, CtrlDetails.SlaveNo);
            int chkError = objTcpUdp.Connect(CtrlDetails.IpAddress, CtrlDetails.PortNo, CtrlDetails.Protocol_Type, CtrlDetails.ReceiveTimeout, CtrlDetails.SendTimeout);
            if (chkError == 0) chkError = objTcpUdp.SendData(bResultData, true, ref RecvBytes);
            if (chkError == 0)
            {
                ReturnDetails.RowData = Encoding.ASCII.GetString(RecvBytes).Trim('\0');
            }
            else
            { ReturnDetails.RowData = ""; }
            return chkError;

        }
        /// <summary>
        /// Same error handling as Reset_System: the error code is returned, RowData empty on failure.
        /// </summary>
        public int DisplayName_Save(TcpUdpClass objTcpUdp, CtrlComPara CtrlDetails, ref RefCtrlDetails ReturnDetails)
        {
            string strCommand = string.Empty;
            byte[] RecvBytes = new byte[1024];
            // Temp3 is inserted verbatim between "lc,12," and the closing comma, so a null or
            // empty Temp3 sends "lc,12,,".
            strCommand = "lc,12," + CtrlDetails.Temp3 + ",";
            byte[] bResultData = CreateCommonds(FileType.ASCIIFile, strCommand, null, CtrlDetails.SlaveNo);
            int chkError = objTcpUdp.Connect(CtrlDetails.IpAddress, CtrlDetails.PortNo, CtrlDetails.Protocol_Type, CtrlDetails.ReceiveTimeout, CtrlDetails.SendTimeout);
            if (chkError == 0) chkError = objTcpUdp.SendData(bResultData, true, ref RecvBytes);
            if (chkError == 0)
            {
                ReturnDetails.RowData = Encoding.ASCII.GetString(RecvBytes).Trim('\0');
            }
            else
            { ReturnDetails.RowData = ""; }
            return chkError;

        }
        /// <summary>
        /// Same error handling as Reset_System: the error code is returned, RowData empty on failure.
        /// </summary>
        public int TOClear_FW_Flag(TcpUdpClass objTcpUdp, CtrlComPara CtrlDetails, ref RefCtrlDetails ReturnDetails)
        {
            string strCommand = string.Empty;
            byte[] RecvBytes = new byte[1024];
            // Sends lc,26 with a 0 argument; the reply is returned raw and not checked here.
            strCommand = "lc,26,0,";
            byte[] bResultData = CreateCommonds(FileType.ASCIIFile, strCommand, null, CtrlDetails.SlaveNo);
            int chkError = objTcpUdp.Connect(CtrlDetails.IpAddress, CtrlDetails.PortNo, CtrlDetails.Protocol_Type, CtrlDetails.ReceiveTimeout, CtrlDetails.SendTimeout);
            if (chkError == 0) chkError = objTcpUdp.SendData(bResultData, true, ref RecvBytes);
            if (chkError == 0)
            {
                ReturnDetails.RowData = Encoding.ASCII.GetString(RecvBytes).Trim('\0');
            }
            else
            { ReturnDetails.RowData = ""; }
            return chkError;

        }

        /// <summary>
        /// Same error handling as Reset_System: the error code is returned, RowData empty on failure.
        /// </summary>
        public int TOClear_FW_Data(TcpUdpClass objTcpUdp, CtrlComPara CtrlDetails, ref RefCtrlDetails ReturnDetails)
        {
            string strCommand = string.Empty;
            byte[] RecvBytes = new byte[1024];
            // Same lc,12 form as DisplayName_Save, with a fixed text in place of Temp3.
            strCommand = "lc,12,DONEVER1,";
            byte[] bResultData = CreateCommonds(FileType.ASCIIFile, strCommand, null, CtrlDetails.SlaveNo);
            int chkError = objTcpUdp.Connect(CtrlDetails.IpAddress, CtrlDetails.PortNo, CtrlDetails.Protocol_Type, CtrlDetails.ReceiveTimeout, CtrlDetails.SendTimeout);
            if (chkError == 0) chkError = objTcpUdp.SendData(bResultData, true, ref RecvBytes);
            if (chkError == 0)
            {
                ReturnDetails.RowData = Encoding.ASCII.GetString(RecvBytes).Trim('\0');
            }
            else
            { ReturnDetails.RowData = ""; }
            return chkError;
        }

        /// <summary>
        /// Frames a command for sending. An ASCII frame is '$', the slave character, the command
        /// bytes, two hex checksum characters, ',' and CR, so cmd.Length + 6 bytes. A binary frame
        /// adds the data bytes and a ',' before the trailer, so cmd.Length + 7 + data length. For
        /// "W," to slave 1, the bytes '$' '1' 'W' ',' XOR to 0x6E, giving "$1W,6E,\r".
        /// </summary>
        private byte[] CreateCommonds(FileType FileDataType, string commandText, byte[] ByteData, int SlaveNo)
        {
            byte[] conData = null;

                try
                {
                    byte[] CRC = new byte[2];
                    // The command text is encoded with Encoding.Default, and the frame size below
                    // uses the encoded byte count, not the character count.
                    byte[] cmd = System.Text.Encoding.Default.GetBytes(commandText);

                    if (FileType.ASCIIFile == FileDataType)
                        conData = new byte[cmd.Length + 2 + 4];
                    else
                        conData = new byte[cmd.Length + 2 + 5 + ByteData.Length];

                    conData[0] = Convert.ToByte('$');
                    // Maps slave numbers 0 to 9 to the digits '0' to '9'; for example, 3 becomes
                    // 0x33.
                    conData[1] = (byte)(SlaveNo + 0x30);

                    if (FileType.ASCIIFile == FileDataType)
                    {
                        for (int Index = 0; Index < cmd.Length; Index++)
                        {
                            conData[Index + 2] = cmd[Index];
                        }

                        // Checksums the whole buffer, trailer included. The four trailer bytes are
                        // still zero at this point and XOR with zero changes nothing, so the
                        // result covers only '$', the slave byte and the command.
                        GetCRCByByte(conData, conData.Length, ref CRC);
                    }
                    else
                    {
                        for (int Index = 0; Index < cmd.Length; Index++)
                        {
                            conData[Index + 2] = cmd[Index];
                        }
                        for (int Index = 0; Index < ByteData.Length; Index++)
                        {
                            conData[Index + cmd.Length + 2] = ByteData[Index];
                        }

                        // The comma after the data sits at Length-5 and is inside the checksummed
                        // range, which stops just before the trailer's four bytes.
                        conData[conData.Length - 5] = Convert.ToByte(',');
                        GetCRCByByte(conData, conData.Length - 4, ref CRC);
                    }

                    // The single XOR byte becomes two uppercase hex characters: 0x6E is 110,
                    // 110/16 = 6 gives '6', and 110%16 = 14 gives 'E'.
                    int crcValue = CRC[0]; crcValue = crcValue & 0xff;
                    conData[conData.Length - 4] = IntToHexByte(crcValue / 16);
                    conData[conData.Length - 3] = IntToHexByte(crcValue % 16);
                    conData[conData.Length - 2] = (byte)',';
                    conData[conData.Length - 1] = (byte)0xd;
                }
                catch (Exception)
                {
                    throw;
                }
            return conData;
        }

       
        /// <summary>
        /// XORs the first len bytes into CRC[0], which the caller must supply with at least one
        /// element, and returns the same byte as two uppercase hex characters; CreateCommonds uses
        /// only CRC[0]. If len exceeds the message length, the exception is caught and an empty
        /// string is returned, with CRC[0] holding the XOR of the bytes before that point.
        /// </summary>
        public static string GetCRCByByte(byte[] message, int len, ref byte[] CRC)
        {
            string CheckSum = string.Empty;
            try
            {
                CRC[0] = 0;
                for (int i = 0; i < len; i++) CRC[0] = (byte)(CRC[0] ^ message[i]);
                int data = CRC[0]; data = data & 0xff;
                CheckSum = (data).ToString("X2");
            }
            catch (Exception)
            {
                CheckSum = string.Empty;
            }
            return CheckSum;
        }
        /// <summary>
        /// Turns 0 to 9 into '0' to '9' and 10 to 15 into 'A' to 'F'. Callers here pass only 0 to
        /// 15, derived from one byte. Values above 15 also take the letter branch; for example, 16
        /// gives 'G'.
        /// </summary>
        public static byte IntToHexByte(int nibble)
        {
            try
            {
                if (nibble < 0 || nibble > 9)
                {
                    int data = (nibble - 10) + 'A';
                    return (byte)data;
                }
                return (byte)(nibble + '0');
            }
            catch (Exception)
            {
                return 0;
            }
        }
    }
}
