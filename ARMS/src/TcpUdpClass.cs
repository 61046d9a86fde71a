using System;
using System.Net.Sockets;
using Loging;
using System.Text;
namespace ARMS
{	
	/// <summary>
	/// One socket per instance. IPAddRS and PORTNUM are static, so all instances share them and log
	/// the address from the latest Connect call on any instance.
	/// </summary>
	public class TcpUdpClass
	{
		private Socket client;
		private Log objlog=new Log();
		private ASCIIEncoding asen=new ASCIIEncoding();
		private string LogStr=string.Empty,CmdData=string.Empty;
        public static string IPAddRS="";
        public static int PORTNUM=0;
        #region System for Socket
        /// <summary>
        /// Returns 0 when connected or already connected, 1 on timeout, -2 on any SocketException
        /// and -1 on any other exception.
        /// </summary>
        public int Connect(string Ipaddress, int PortNo,ProtocolTypes Socket_Type,int Received_TimeOut,int SendTimeOut )
		{
			try
			{
                IPAddRS = Ipaddress;
                PORTNUM = PortNo;
				// A socket is reused only while it reports Connected. Otherwise the old one is closed
				// and the call builds a new one.
				if (client == null || !(client.Connected))
				{
                    if (client != null) client.Close();
                    client = new Socket(AddressFamily.InterNetwork, Socket_Type == ProtocolTypes.TCPProtocol ? SocketType.Stream : SocketType.Dgram, Socket_Type == ProtocolTypes.TCPProtocol ? ProtocolType.Tcp : ProtocolType.Udp);
				}
				//Connect UDP Protocol
                if (ProtocolTypes.UDPProtocol == Socket_Type)
				{
					//UDP Connection by using C# Socket
					if (!client.Connected)
					{
						// For UDP these timeouts govern later Send and Receive calls. Connecting a
						// datagram socket sends nothing, so a silent device only shows up there.
						client.ReceiveTimeout = Received_TimeOut;
						client.SendTimeout = SendTimeOut;
						// This only sets the default remote endpoint; no packet is exchanged, so 0
						// here does not mean the device answered.
						client.Connect(Ipaddress, PortNo);
                        return 0;
                    }
                    return 0;
				}
				//Connect TCP Protocol
                if (ProtocolTypes.TCPProtocol == Socket_Type)
				{
					if (!client.Connected)
					{
						//TCP Connection by using C# Socket
                        IAsyncResult result = client.BeginConnect(Ipaddress, PortNo, null, null);
                        // Received_TimeOut is in milliseconds here and bounds only the connect
                        // wait. The TCP path sets no send or receive timeouts on the socket. The
                        // handle is signalled when the attempt completes, whether it connected or
                        // not, so EndConnect throws a refused attempt's SocketException.
                        bool success = result.AsyncWaitHandle.WaitOne(Received_TimeOut, true);
                        if (success) client.EndConnect(result);
                        // 1 means the attempt did not complete within the wait.
                        return success ? 0 : 1;
                    }
                    else
                    {
                        return 0;
                    }
				
				}
			}			
			catch(SocketException ex)
			{
				// Every socket error maps to -2, so callers can tell failures apart only from the
				// log.
				return ExceptionLog(ex);		
			}
			catch(Exception ex)
			{
				// A non-socket error, such as an invalid port, is logged and gives -1.
				Global.ErrorLog("TcpUdpClass", Global.LOG_EXCEPTION, "Connect", ex, "ERROR");
				return (int)ReturnCode.ERR_Exception;
			}
			// Reached for an unmatched protocol type.
			return 1;
		}
        #endregion
        #region DisConnect
        /// <summary>
        /// Returns 0 only when a connected socket was closed. It returns 1 when there was no socket
        /// or it was not connected; an unconnected socket is closed all the same.
        /// </summary>
        public int Disconnect()
		{
			if (client != null && client.Connected)
			{
				client.Close();
				return 0;
			}
            if (client != null) client.Close();
            return 1;
        }
        #endregion
        #region Send Data
        /// <summary>
        /// Connect must have run first. Only SocketException is caught here, so anything else
        /// reaches the caller. Returns 0 only after a reply has been read; a send without a reply
        /// request returns 1.
        /// </summary>
        public int SendData(byte[] Data, bool ReceivedFlag,ref byte[] ReceiveData)
		{		
			try
			{
				if (client.Connected)
				{	//Send Data
					CmdData=string.Empty;
                    // The log copy is decoded as ASCII with NUL and CR removed, so bytes "AT\r\0"
                    // log as "AT", and bytes above 0x7F come out as '?'. Data itself is sent
                    // unchanged.
                    CmdData = asen.GetString(Data).Replace("\0", "");
					CmdData=CmdData.Replace("\r","");
					
					LogStr="IP :"+IPAddRS+" || Port: "+ PORTNUM +", "+ CmdData;
					// Logged before sending so the command appears even if Send throws.
					objlog.WriteLog("SendCMD",Log.LOG_INFO,"SendDATA",LogStr,"CMD_LOG");
					client.Send(Data, 0, Data.Length, SocketFlags.None);
					//Receive Data
					if (ReceivedFlag)
					{
						// ReceiveData must be allocated by the caller. One Receive fills it from
						// index 0 and the count read is not passed back, so bytes past the reply
						// keep their earlier values and appear in the log unless they are zero.
						client.Receive(ReceiveData);
                        CmdData = asen.GetString(ReceiveData).Replace("\0", "");
						CmdData=CmdData.Replace("\r","");
						LogStr="IP :"+IPAddRS+" || Port: "+ PORTNUM +", "+ CmdData;
						objlog.WriteLog("SendCMD",Log.LOG_INFO,"RecvDATA",LogStr,"CMD_LOG");
						return 0;
					}
				}
			}						    
			catch(SocketException ex)
			{
				return ExceptionLog(ex);
			}
			return 1;
        }
        #endregion
        #region Exception Log
        /// <summary>
        /// Logs a text for the error code at level 5 under ERROR and always returns -2, whatever
        /// the code.
        /// </summary>
        private int ExceptionLog(SocketException ex)
		{
			string strSocketErrDesc=string.Empty;
			switch (ex.SocketErrorCode)
			{
					//Successful Connection
				case SocketError.Success:
					strSocketErrDesc="Socket operation  succeeded." ;
					objlog.WriteLog("Protocols-SendCommand",Log.LOG_EXCEPTION,"SendCmd",strSocketErrDesc,"ERROR");
					return -2;                
					//The unspecified socket error has occured.
				case SocketError.SocketError:
					strSocketErrDesc="The unspecified socket error has occured.";
					objlog.WriteLog("Protocols-SendCommand",Log.LOG_EXCEPTION,"SendCmd",strSocketErrDesc,"ERROR");
					return -2;  
					//A graceful shutdown is in progress.
				case SocketError.Disconnecting:
					strSocketErrDesc="A graceful shutdown is in progress.";
					objlog.WriteLog("Protocols-SendCommand",Log.LOG_EXCEPTION,"SendCmd",strSocketErrDesc,"ERROR");
					return -2;  
					//The operation was aborted due to the closure of the socket.
				case SocketError.OperationAborted:
					strSocketErrDesc="The operation was aborted due to the closure of the socket.";
					objlog.WriteLog("Protocols-SendCommand",Log.LOG_EXCEPTION,"SendCmd",strSocketErrDesc,"ERROR");
					return -2;  
					//The support for the specified socket type does not exist in this address family.
				case SocketError.SocketNotSupported:
					strSocketErrDesc="The support for the specified socket type does not exist in this address family.";
					objlog.WriteLog("Protocols-SendCommand",Log.LOG_EXCEPTION,"SendCmd",strSocketErrDesc,"ERROR");
					return -2;  
					//The address family is not supported by the protocol family.
				case SocketError.OperationNotSupported:
					strSocketErrDesc="The address family is not supported by the protocol family.";
					objlog.WriteLog("Protocols-SendCommand",Log.LOG_EXCEPTION,"SendCmd",strSocketErrDesc,"ERROR");
					return -2;  
					// The protocol family is not implemented or has not been configured.
				case SocketError.ProtocolFamilyNotSupported:
					strSocketErrDesc="The protocol family is not implemented or has not been configured.";
					objlog.WriteLog("Protocols-SendCommand",Log.LOG_EXCEPTION,"SendCmd",strSocketErrDesc,"ERROR");
					return -2;  
					//The protocol is not implemented or has not been configured.
				case SocketError.ProtocolNotSupported:
					strSocketErrDesc="The protocol is not implemented or has not been configured.";
					objlog.WriteLog("Protocols-SendCommand",Log.LOG_EXCEPTION,"SendCmd",strSocketErrDesc,"ERROR");
					return -2;  
					//An unknown, invalid, or unsupported option or level was used with socket.
				case SocketError.ProtocolOption:
					strSocketErrDesc="An unknown, invalid, or unsupported option or level was used with socket.";
					objlog.WriteLog("Protocols-SendCommand",Log.LOG_EXCEPTION,"SendCmd",strSocketErrDesc,"ERROR");
					return -2;  
					//The protocol type is incorrect.
				case SocketError.ProtocolType:
					strSocketErrDesc="The protocol type is incorrect.";
					objlog.WriteLog("Protocols-SendCommand",Log.LOG_EXCEPTION,"SendCmd",strSocketErrDesc,"ERROR");
					return -2;  
					//A request to send or receive data was disallowed because socket has already been closed.
				case SocketError.Shutdown:
					strSocketErrDesc="A request to send or receive data was disallowed because socket has already been closed.";
					objlog.WriteLog("Protocols-SendCommand",Log.LOG_EXCEPTION,"SendCmd",strSocketErrDesc,"ERROR");
					return -2;
					//An attempt was made to access a socket in a way that is forbidden by its access permission.
				case SocketError.AccessDenied:
					// Only this and a few other connection-level cases prefix the message with the
					// shared address and port.
					strSocketErrDesc = IPAddRS + " " + PORTNUM + " : An attempt was made to access a socket in a way that is forbidden by its access permission."; 
					objlog.WriteLog("Protocols-SendCommand",Log.LOG_EXCEPTION,"SendCmd",strSocketErrDesc,"ERROR");
					return -2;
					//The IP address is already in use.
				case SocketError.AddressAlreadyInUse:
					strSocketErrDesc = IPAddRS + " " + PORTNUM + " : The selected IP address is not valid in this context.";
					objlog.WriteLog("Protocols-SendCommand",Log.LOG_EXCEPTION,"SendCmd",strSocketErrDesc,"ERROR");
					return -2;
					//The selected IP address is not valid in this context.
				case SocketError.AddressNotAvailable:
					strSocketErrDesc="The selected IP address is not valid in this context.";
					objlog.WriteLog("Protocols-SendCommand",Log.LOG_EXCEPTION,"SendCmd",strSocketErrDesc,"ERROR");
					return -2;  
					//The application tried to set socket alive on a connection that has already timed out.
				case SocketError.NetworkReset:
					strSocketErrDesc="The application tried to set socket alive on a connection that has already timed out.";
					objlog.WriteLog("Protocols-SendCommand",Log.LOG_EXCEPTION,"SendCmd",strSocketErrDesc,"ERROR");
					return -2;  
					//The connection was aborted by the underlying socket provider.
				case SocketError.ConnectionAborted:
					strSocketErrDesc = IPAddRS + " " + PORTNUM + " : The connection was aborted by the underlying socket provider.";
					objlog.WriteLog("Protocols-SendCommand",Log.LOG_EXCEPTION,"SendCmd",strSocketErrDesc,"ERROR");
					return -2;
					//The connection was reset by the remote peer.
				case SocketError.ConnectionReset:
					strSocketErrDesc = IPAddRS + " " + PORTNUM + " : The connection was reset by the remote peer.";
					objlog.WriteLog("Protocols-SendCommand",Log.LOG_EXCEPTION,"SendCmd",strSocketErrDesc,"ERROR");
					return -2;
					//An invalid pointer address was deleted by the underlying socket provider.
				case SocketError.Fault:
					strSocketErrDesc="An invalid pointer address was deleted by the underlying socket provider.";
					objlog.WriteLog("Protocols-SendCommand",Log.LOG_EXCEPTION,"SendCmd",strSocketErrDesc,"ERROR");
					return -2;  
					//The operation failed because the remote host is down.
				case SocketError.HostDown:
					strSocketErrDesc="The operation failed because the remote host is down.";
					objlog.WriteLog("Protocols-SendCommand",Log.LOG_EXCEPTION,"SendCmd",strSocketErrDesc,"ERROR");
					return -2;  
					//There is no network route to the specified host.
				case SocketError.HostUnreachable:
					strSocketErrDesc="There is no network route to the specified host.";
					objlog.WriteLog("Protocols-SendCommand",Log.LOG_EXCEPTION,"SendCmd",strSocketErrDesc,"ERROR");
					return -2;  
					//An operation on a nonblocking socket is already in progress.
				case SocketError.InProgress:
					strSocketErrDesc="A blocking operation is in progress.";
					objlog.WriteLog("Protocols-SendCommand",Log.LOG_EXCEPTION,"SendCmd",strSocketErrDesc,"ERROR");
					return -2;  
					//A blocking socket call was cancelled.
				case SocketError.Interrupted:
					strSocketErrDesc="A blocking socket call was cancelled.";
					objlog.WriteLog("Protocols-SendCommand",Log.LOG_EXCEPTION,"SendCmd",strSocketErrDesc,"ERROR");
					return -2;  
					//The socket is already connected.
				case SocketError.IsConnected:
					strSocketErrDesc="The socket is already connected.";
					objlog.WriteLog("Protocols-SendCommand",Log.LOG_EXCEPTION,"SendCmd",strSocketErrDesc,"ERROR");
					return -2;  
					//No such host is known.
				case SocketError.HostNotFound:
					strSocketErrDesc="No such host is known. The name is not an official host name or alias.";
					objlog.WriteLog("Protocols-SendCommand",Log.LOG_EXCEPTION,"SendCmd",strSocketErrDesc,"ERROR");
					return -2;  
					//The datagram is too long.
				case SocketError.MessageSize:
					strSocketErrDesc="The datagram is too long.";
					objlog.WriteLog("Protocols-SendCommand",Log.LOG_EXCEPTION,"SendCmd",strSocketErrDesc,"ERROR");
					return -2;  
					//The network is not available.
				case SocketError.NetworkDown:
					strSocketErrDesc="The network is not available.";
					objlog.WriteLog("Protocols-SendCommand",Log.LOG_EXCEPTION,"SendCmd",strSocketErrDesc,"ERROR");
					return -2;  
					//No route to the remote host exists.
				case SocketError.NetworkUnreachable:
					strSocketErrDesc="No route to the remote host exists.";
					objlog.WriteLog("Protocols-SendCommand",Log.LOG_EXCEPTION,"SendCmd",strSocketErrDesc,"ERROR");
					return -2;  
					//No free buffer space is available for socket operation.
				case SocketError.NoBufferSpaceAvailable:
					strSocketErrDesc="No free buffer space is available for socket operation.";
					objlog.WriteLog("Protocols-SendCommand",Log.LOG_EXCEPTION,"SendCmd",strSocketErrDesc,"ERROR");
					return -2;  
					//The application tried to send and receive data and socket is not connected.
				case SocketError.NotConnected:
					strSocketErrDesc="The application tried to send and receive data and socket is not connected.";
					objlog.WriteLog("Protocols-SendCommand",Log.LOG_EXCEPTION,"SendCmd",strSocketErrDesc,"ERROR");
					return -2;  
					//A socket operation was attempted on non-socket.
				case SocketError.NotSocket:
					strSocketErrDesc="A socket operation was attempted on non-socket.";
					objlog.WriteLog("Protocols-SendCommand",Log.LOG_EXCEPTION,"SendCmd",strSocketErrDesc,"ERROR");
					return -2;  
					//Too many processes are using the underlying socket.
				case SocketError.ProcessLimit:
					strSocketErrDesc="Too many processes are using the underlying socket.";
					objlog.WriteLog("Protocols-SendCommand",Log.LOG_EXCEPTION,"SendCmd",strSocketErrDesc,"ERROR");
					return -2;  
					//The name of the host could not be resolved. Try again later.
				case SocketError.TryAgain:
					strSocketErrDesc="The name of the host could not be resolved. Try again later.";
					objlog.WriteLog("Protocols-SendCommand",Log.LOG_EXCEPTION,"SendCmd",strSocketErrDesc,"ERROR");
					return -2;  
					//The error is unrecoverable or the requested database cannot be located.
				case SocketError.NoRecovery:
					strSocketErrDesc="The error is unrecoverable or the requested database cannot be located.";
					objlog.WriteLog("Protocols-SendCommand",Log.LOG_EXCEPTION,"SendCmd",strSocketErrDesc,"ERROR");
					return -2;  
					//The requested name or IP address was not found on the same server.
				case SocketError.NoData:
					strSocketErrDesc="The requested name or IP address was not found on the same server.";
					objlog.WriteLog("Protocols-SendCommand",Log.LOG_EXCEPTION,"SendCmd",strSocketErrDesc,"ERROR");
					return -2;  
					//The underlying socket provider has not been initialized.
				case SocketError.NotInitialized:
					strSocketErrDesc="The underlying socket provider has not been initialized.";
					objlog.WriteLog("Protocols-SendCommand",Log.LOG_EXCEPTION,"SendCmd",strSocketErrDesc,"ERROR");
					return -2;  
					//The network subsystem is unavailable.
				case SocketError.SystemNotReady:
					strSocketErrDesc="The network subsystem is unavailable.";
					objlog.WriteLog("Protocols-SendCommand",Log.LOG_EXCEPTION,"SendCmd",strSocketErrDesc,"ERROR");
					return -2;  
					//Protocol type is not found.
				case SocketError.TypeNotFound:
					strSocketErrDesc="Protocol type is not found.";
					objlog.WriteLog("Protocols-SendCommand",Log.LOG_EXCEPTION,"SendCmd",strSocketErrDesc,"ERROR");
					return -2;  
					//Socket version is not supported.
				case SocketError.VersionNotSupported:
					strSocketErrDesc="Socket version is not supported.";
					objlog.WriteLog("Protocols-SendCommand",Log.LOG_EXCEPTION,"SendCmd",strSocketErrDesc,"ERROR");
					return -2;  
					//The remote host is actively refusing a connection.
				case SocketError.ConnectionRefused:
					strSocketErrDesc = IPAddRS + " " + PORTNUM + " : The remote host is actively refusing a connection.";
					objlog.WriteLog("Protocols-SendCommand",Log.LOG_EXCEPTION,"SendCmd",strSocketErrDesc,"ERROR");
					return -2;
					//There are too many open sockets.
				case SocketError.TooManyOpenSockets:
					strSocketErrDesc = IPAddRS + " " + PORTNUM + " : There are too many open sockets.";
					objlog.WriteLog("Protocols-SendCommand",Log.LOG_EXCEPTION,"SendCmd",strSocketErrDesc,"ERROR");
					return -2;
					//The Connection timed out.
				case SocketError.TimedOut:
					strSocketErrDesc=IPAddRS+" "+ PORTNUM +" : The Connection Timed Out.";
					objlog.WriteLog("Protocols-SendCommand",Log.LOG_EXCEPTION,"SendCmd",strSocketErrDesc,"ERROR");
					return -2; 
					//An operation on a nonblocking socket cannot be completed immediately.
				case SocketError.WouldBlock:
					strSocketErrDesc="An operation on a nonblocking socket cannot be completed immediately.";
					objlog.WriteLog("Protocols-SendCommand",Log.LOG_EXCEPTION,"SendCmd",strSocketErrDesc,"ERROR");
					return -2; 
					//Unknown Reason
				default:
                    // Codes without a case of their own land here and are logged as a closed
                    // connection.
                    strSocketErrDesc = IPAddRS + " " + PORTNUM + " : Connection Closed.";
					objlog.WriteLog("Protocols-SendCommand",Log.LOG_EXCEPTION,"SendCmd",strSocketErrDesc,"ERROR");
					return -2; 
			}
		}
		#endregion
	}
	
}
