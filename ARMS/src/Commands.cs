/*
 * Sends text commands to a device at Global.IPAddress and Global.PortNo, either over TCP with a
 * reply, or as UDP datagrams with a separate receive loop, and provides hex and checksum helpers
 * for building or reading command strings. Replies are kept in Global.RECEIVE_DATA.
 * Global.TIME_OUT can stop a TCP send. The TCP path opens a new connection per command, while the
 * UDP methods share one client object.
 */
using System;
using System.Text;
using System.Net;
using System.Net.Sockets;

namespace ARMS
{
    public class Commands
    {
        /// <summary>
        /// Shared by send and ReceiveMessage, so datagrams go out and come back through the same
        /// client.
        /// </summary>
        private UdpClient udpClient = new UdpClient();
        /// <summary>
        /// XORs the ASCII bytes of the string and returns the result as uppercase hex with no zero
        /// padding; for example "AB" gives 0x41 ^ 0x42 = 0x03, returned as "3". Empty or
        /// one-character input returns "0".
        /// </summary>
        public string GetChecksum(string CommandString)
        {
            int tmpChecksum = 0;
            int cmdlen = CommandString.Length;
            string[] cmdstr = new string[cmdlen];
            ASCIIEncoding ascii = new ASCIIEncoding();
            Byte[] byteArray = ascii.GetBytes(CommandString);

            for (int i = 0; i <= byteArray.Length - 1; i++)
            {
                cmdstr[i] = String.Format("{0:X}", byteArray[i]);
                if (i >= 1)
                {
                    if (tmpChecksum == 0)
                        tmpChecksum = Convert.ToInt32(cmdstr[0], 16) ^ Convert.ToInt32(cmdstr[i], 16);
                    else
                        tmpChecksum = tmpChecksum ^ Convert.ToInt32(cmdstr[i], 16);
                }
            }
            return tmpChecksum.ToString("X");
        }

        /// <summary>
        /// Adds up each two-digit hex pair as a byte value; for example "0A1F" gives 10 + 31 = 41.
        /// Odd-length input makes Substring throw, and non-hex digits make Parse throw; both
        /// exceptions reach the caller.
        /// </summary>
        public long Get_NewCheckSum(string CMD)
        {
            long return_val = 0;
            try
            {
                for (int j = 0; j < CMD.Length; j = j + 2)
                {
                    return_val = return_val + int.Parse(CMD.Substring(j, 2), System.Globalization.NumberStyles.HexNumber);
                }
            }
            catch (Exception)
            {
                throw;
            }
            return return_val;
        }

        /// <summary>
        /// Turns each two-digit hex pair into one character; for example "4142" becomes "AB".
        /// Odd-length input throws.
        /// </summary>
        public string HEX2ASCII(string hex)
        {
            string retVal = string.Empty;
            Char tempChar = '\0';
            for (int i = 0; i < hex.Length; i = i + 2)
            {
                string temp = hex.Substring(i, 2);
                int decValue = Convert.ToInt32(temp, 16);
                tempChar = (char)decValue;
                retVal = retVal + tempChar.ToString();
            }
            return retVal;
        }

        /// <summary>
        /// Converts every pair but returns only the last one's character; for example "4142" gives
        /// 'B', and an empty string gives '\0'.
        /// </summary>
        public char HEX2ASCIIA(string hex)
        {
            Char tempChar = '\0';
            for (int i = 0; i < hex.Length; i = i + 2)
            {
                string temp = hex.Substring(i, 2);
                int decValue = Convert.ToInt32(temp, 16);
                tempChar = (char)decValue;
            }
            return tempChar;
        }

        public bool SendCommand(string CommandString)
        {
            return SendCommandTCP(CommandString);
        }

        public bool SendCommandTCP(string CommandString)
        {
            Byte[] data = new Byte[1024];
            String responseData;
            TcpClient tcpc;
            try
            {
                tcpc = new TcpClient(Global.IPAddress, Global.PortNo);
            }
            catch (SocketException)
            {
                Console.WriteLine("Unable to connect to server");
                return false;
            }
            try
            {
                NetworkStream stream = tcpc.GetStream();
                // Clears the shared reply before the exchange so that an old reply isn't left
                // there.
                Global.RECEIVE_DATA = "";
                responseData = "";
                while (true)
                {
                    // Checked on every pass, so another thread setting the flag ends the resend
                    // loop with an empty reply.
                    if (Global.TIME_OUT)
                        break;

                    // The byte count is CommandString.Length, which is correct because ASCII
                    // encodes one byte per char.
                    stream.Write(System.Text.Encoding.ASCII.GetBytes(CommandString), 0, CommandString.Length);
                    stream.Flush();

                    data = new Byte[1024];
                    // A Read that returns 0 gives an empty string, so the command is written again
                    // on the next pass.
                    Int32 bytes = stream.Read(data, 0, data.Length);
                    responseData = System.Text.Encoding.ASCII.GetString(data, 0, bytes);

                    if(responseData!="")
                        break;
                }

                
                stream.Close();
                tcpc.Close();
                // Stored before the result is judged, so a caller can read the reply even when
                // false is returned.
                Global.RECEIVE_DATA = responseData;

                // The third character 'E' or 'e' counts as failure. A reply shorter than three
                // characters, including the empty one left by a timeout, makes Substring throw and
                // ends in the catch, which returns false.
                if (responseData.Substring(2, 1).ToUpper() != "E")
                    return true;
                else
                    return false;

            }
            catch (Exception)
            {
                tcpc.Close();
                return false;
            }
        }

        /// <summary>
        /// Loops without ever returning, so the calling thread stays inside it. Each non-empty
        /// datagram replaces Global.RECEIVE_DATA, and Receive overwrites the endpoint with the
        /// sender's address.
        /// </summary>
        public void ReceiveMessage()
        {
            while (true)
            {
                IPAddress iPAddress = IPAddress.Parse(Global.IPAddress);
                IPEndPoint iPEndPoint = new IPEndPoint(iPAddress, Global.PortNo);
                Byte[] receivedBytes = udpClient.Receive(ref iPEndPoint);
                String receivedMessage;
                if (receivedBytes.Length > 0)
                {
                    receivedMessage = Encoding.ASCII.GetString(receivedBytes);
                    Global.RECEIVE_DATA = receivedMessage;
                }

            }
        }

        /// <summary>
        /// Returns the number of bytes sent, 0 if Send reports none, or -1 if Send throws.
        /// </summary>
        public int send(string data)
        {
            IPAddress iPAddress = IPAddress.Parse(Global.IPAddress);
            IPEndPoint iPEndPoint = new IPEndPoint(iPAddress, Global.PortNo);

            Byte[] dataGRAM = System.Text.Encoding.ASCII.GetBytes(data);
            Int32 s;

            try
            {
                s = udpClient.Send(dataGRAM, dataGRAM.Length, iPEndPoint);
                if (s <= 0)
                    return 0;
            }
            catch
            {
                return -1;
            }
            return s;
        }
    }

}
