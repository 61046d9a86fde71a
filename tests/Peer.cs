/*
 * Helpers for tests that talk to a loopback TCP peer and read the log files the code under test
 * writes. Listen binds port 0 and Port reads back the port that was chosen. Answer runs a scripted
 * peer on a long-running task, and the test later reads its Result to inspect every byte the
 * client sent. ListenAsController also points Global's address and port at the listener, so code
 * that reads those globals connects to it.
 */
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;

namespace ARMS.Tests
{
    /// <summary>
    /// Test peers on 127.0.0.1 and the log files the code under test writes.
    /// </summary>
    internal static class Peer
    {
        internal static TcpListener Listen()
        {
            // Port 0 lets the system pick an unused port, so tests never depend on a fixed port
            // being free.
            TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            return listener;
        }

        internal static int Port(TcpListener listener)
        {
            return ((IPEndPoint)listener.LocalEndpoint).Port;
        }

        /// <summary>
        /// The port has just been released and nothing listens on it, so a connection attempt to it
        /// is expected to be refused.
        /// </summary>
        internal static int FreePort()
        {
            TcpListener listener = Listen();
            int port = Port(listener);
            listener.Stop();
            return port;
        }

        /// <summary>
        /// A listener whose address and port are set in Global.IPAddress and Global.PortNo.
        /// </summary>
        internal static TcpListener ListenAsController()
        {
            TcpListener listener = Listen();
            ARMS.Global.IPAddress = "127.0.0.1";
            ARMS.Global.PortNo = Port(listener);
            return listener;
        }

        /// <summary>
        /// Accepts one connection and answers each read with the next reply; gives all bytes read.
        /// </summary>
        internal static Task<byte[]> Answer(TcpListener listener, params string[] replies)
        {
            return Task.Factory.StartNew(() =>
            {
                using (TcpClient client = listener.AcceptTcpClient())
                {
                    // Each Read is capped at 5 seconds, so a client that never sends makes the
                    // task throw instead of blocking forever.
                    client.ReceiveTimeout = 5000;
                    NetworkStream stream = client.GetStream();
                    MemoryStream received = new MemoryStream();
                    byte[] buffer = new byte[4096];
                    foreach (string reply in replies)
                    {
                        // Each reply is sent after a single Read, so the peer expects every
                        // request to arrive in one read. The bytes from each read are appended for
                        // the caller.
                        received.Write(buffer, 0, stream.Read(buffer, 0, buffer.Length));
                        byte[] answer = Encoding.ASCII.GetBytes(reply);
                        stream.Write(answer, 0, answer.Length);
                    }
                    // Returned only after every reply has been written, so Result blocks until the
                    // whole scripted exchange is done.
                    return received.ToArray();
                }
            }, TaskCreationOptions.LongRunning);
        }

        internal static string LogText(string folder)
        {
            // Follows the daily naming dd.MM.yyyy under LogFile/<folder> in the working directory.
            // A missing file gives an empty string, so a test can take its length before anything
            // has been logged.
            string path = Path.Combine(Environment.CurrentDirectory, "LogFile", folder, DateTime.Now.ToString("dd.MM.yyyy") + ".txt");
            return File.Exists(path) ? File.ReadAllText(path) : "";
        }
    }
}
