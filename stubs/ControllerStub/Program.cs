// Stand-in for the ARM controller, a device these machines lack. It is not the device's firmware:
// it listens on 127.0.0.1 for the frames that ProtocolCommunication.CreateCommonds builds, over TCP
// and UDP on one port, and answers each with one frame worked out from what it received, so that
// the program's jobs can run here.
// Usage: ControllerStub.exe [port, default 1234] [version text]
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;

namespace ControllerStub
{
    public class Controller
    {
        public readonly List<byte> Firmware = new List<byte>();
        public int Packets;
        public string DisplayName = "";
        public readonly string Version;
        public readonly int Port;
        private readonly TcpListener tcpListener;
        private readonly UdpClient udpServer;

        public Controller(int port, string version)
        {
            Version = version;
            tcpListener = new TcpListener(IPAddress.Loopback, port);
            tcpListener.Start();
            Port = ((IPEndPoint)tcpListener.LocalEndpoint).Port;
            udpServer = new UdpClient(new IPEndPoint(IPAddress.Loopback, Port));
            new Thread(AcceptTcp) { IsBackground = true }.Start();
            new Thread(ServeUdp) { IsBackground = true }.Start();
        }

        public void Stop()
        {
            tcpListener.Stop();
            udpServer.Close();
        }

        private void AcceptTcp()
        {
            try
            {
                while (true)
                {
                    TcpClient client = tcpListener.AcceptTcpClient();
                    new Thread(() => ServeTcp(client)) { IsBackground = true }.Start();
                }
            }
            catch (Exception) { }
        }

        private void ServeTcp(TcpClient client)
        {
            List<byte> pending = new List<byte>();
            byte[] buffer = new byte[4096];
            try
            {
                NetworkStream stream = client.GetStream();
                int count;
                while ((count = stream.Read(buffer, 0, buffer.Length)) > 0)
                {
                    for (int i = 0; i < count; i++) pending.Add(buffer[i]);
                    int length;
                    while ((length = FrameLength(pending)) > 0)
                    {
                        byte[] reply = Answer(pending.GetRange(0, length).ToArray());
                        pending.RemoveRange(0, length);
                        stream.Write(reply, 0, reply.Length);
                    }
                }
            }
            catch (Exception) { }
            client.Close();
        }

        private void ServeUdp()
        {
            try
            {
                while (true)
                {
                    IPEndPoint sender = new IPEndPoint(IPAddress.Any, 0);
                    byte[] frame = udpServer.Receive(ref sender);
                    byte[] reply = Answer(frame);
                    udpServer.Send(reply, reply.Length, sender);
                }
            }
            catch (Exception) { }
        }

        /// <summary>
        /// Length of the first whole frame in pending, 0 while it is incomplete. A firmware frame
        /// ("lc,30,packet,count,") carries count data bytes, which may hold CR, before its trailer.
        /// </summary>
        private static int FrameLength(List<byte> pending)
        {
            while (pending.Count > 0 && pending[0] != (byte)'$') pending.RemoveAt(0);
            int dataStart = DataStart(pending);
            if (dataStart > 0)
            {
                int total = dataStart + DataCount(pending, dataStart) + 5;
                return pending.Count >= total ? total : 0;
            }
            int end = pending.IndexOf(0x0D);
            return end < 0 ? 0 : end + 1;
        }

        /// <summary>
        /// Index of the first data byte of a firmware frame, after its fourth comma; 0 for any
        /// other frame or while the header is incomplete.
        /// </summary>
        private static int DataStart(IList<byte> frame)
        {
            if (frame.Count < 8 || Encoding.ASCII.GetString(ToArray(frame, 2, 6)) != "lc,30,") return 0;
            int commas = 0;
            for (int i = 2; i < frame.Count; i++)
                if (frame[i] == (byte)',' && ++commas == 4) return i + 1;
            return 0;
        }

        private static int DataCount(IList<byte> frame, int dataStart)
        {
            string[] fields = Encoding.ASCII.GetString(ToArray(frame, 2, dataStart - 2)).Split(',');
            return int.Parse(fields[3]);
        }

        private static byte[] ToArray(IList<byte> frame, int start, int count)
        {
            byte[] part = new byte[count];
            for (int i = 0; i < count; i++) part[i] = frame[start + i];
            return part;
        }

        /// <summary>
        /// Works out the reply to one frame: '$', the same slave byte, the reply text, ',', two hex
        /// characters of the XOR of all before them, ',', CR.
        /// </summary>
        public byte[] Answer(byte[] frame)
        {
            string reply;
            int dataStart = DataStart(frame);
            lock (Firmware)
            {
                if (dataStart > 0)
                {
                    string[] fields = Encoding.ASCII.GetString(frame, 2, dataStart - 2).Split(',');
                    Console.WriteLine("lc,30," + fields[2] + "," + fields[3] + ",<data>");
                    Firmware.AddRange(ToArray(frame, dataStart, int.Parse(fields[3])));
                    Packets++;
                    reply = "lc,30," + fields[2] + ",OK";
                }
                else
                {
                    string command = Encoding.ASCII.GetString(frame, 2, Math.Max(frame.Length - 6, 0));
                    Console.WriteLine(command);
                    if (command == "W,")
                        reply = Version;
                    else if (command == "lc,19,")
                    {
                        long total = 0;
                        foreach (byte b in Firmware) total += b;
                        reply = "19," + total.ToString("D10");
                    }
                    else if (command == "lc,112,")
                        reply = "112," + Packets + "," + Firmware.Count;
                    else
                    {
                        if (command == "lc,26,0,")
                        {
                            Firmware.Clear();
                            Packets = 0;
                        }
                        else if (command.StartsWith("lc,12,"))
                            DisplayName = command.Substring(6).TrimEnd(',');
                        reply = command + "OK";
                    }
                }
            }
            byte[] text = Encoding.ASCII.GetBytes("$?" + reply + ",XX,\r");
            text[1] = frame.Length > 1 ? frame[1] : (byte)'0';
            byte xor = 0;
            for (int i = 0; i < text.Length - 4; i++) xor ^= text[i];
            text[text.Length - 4] = (byte)"0123456789ABCDEF"[xor / 16];
            text[text.Length - 3] = (byte)"0123456789ABCDEF"[xor % 16];
            return text;
        }
    }

    static class Program
    {
        static void Main(string[] args)
        {
            int port = args.Length > 0 ? int.Parse(args[0]) : 1234;
            string version = args.Length > 1 ? args[1] : "ARM-STUB 1.0";
            Controller controller = new Controller(port, version);
            Console.WriteLine("Controller stand-in on 127.0.0.1:" + controller.Port + " (TCP and UDP), version " + version);
            Thread.Sleep(Timeout.Infinite);
        }
    }
}
