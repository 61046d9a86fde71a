/*
 * Holds process-wide settings and shared mutable state as public statics, plus two logging helpers
 * that create a new Loging.Log for each call and pass their text to WriteLog. Log level codes run
 * from 0 to 6 and are handed on unchanged as Loglevel.
 */
using System;

namespace ARMS
{
	public static class Global
    {
        public const int LOG_SYS_MESSAGE = 0;
        public const int LOG_USER_VIEW = 1;
        public const int LOG_INFO = 2;
        public const int LOG_WARNING = 3;
        public const int LOG_ERROR = 4;
        public const int LOG_EXCEPTION = 5;
        public const int LOG_DUBUG = 6;
        
        //Command line size
        public static int Cmdlength;
        /// <summary>
        /// These counters, like Cmdlength above, start at 0 until some caller assigns them; nothing
        /// in this file sets them.
        /// </summary>
        public static int ResponseLength;
        public static int RetryCount;
        public static int StatusBarCount;
        
		#region Error logging
        public static void ErrorLog(string Form_Owner, int Loglevel, string Function_Name, Exception ex,string Dir_Name)
        {
            Loging.Log objGeneral = new Loging.Log();
            System.Diagnostics.StackTrace st = new System.Diagnostics.StackTrace(ex, true);
            string strMsg = " " + ex.Message;
            string strStackTrace = st.ToString();
            string[] splittedValue = strStackTrace.Split(':');
            if (splittedValue.Length > 2) strMsg = strMsg + " || " + splittedValue[2];
            else strMsg = st.ToString() + " || " + strMsg;
            objGeneral.WriteLog(Form_Owner, Loglevel, Function_Name, strMsg,Dir_Name);
        }

        public static void MessageLog(string Form_Owner, int Loglevel, string Function_Name, string LogMsg, string Dir_Name)
        {
            Loging.Log objGeneral = new Loging.Log();
            objGeneral.WriteLog(Form_Owner, Loglevel, Function_Name, LogMsg,Dir_Name);
        }
        #endregion Error logging

        public static string Global_HexData = "";
        public static string HexFilePath = @"E:\Arm4DR4RD.bin";
        public static string IPAddress = "127.0.0.1";
        public static int PortNo = 1234;
        public static int SlaveNo = 1234;
        public static int ConnType = 0; // 0 Serial Port, 1 Ethernet
        public static bool TIME_OUT = false;
        public static string RECEIVE_DATA = "";
        public static string ApplicationName = "ARM Firmware Upgrade Utility";
            
        public static int DELAY_TIME = 500; // 500 ms
        public static int PAGE_SIZE_BYTES = 256;
        /// <summary>
        /// Set to twice PAGE_SIZE_BYTES.
        /// </summary>
        public static int PAGE_SIZE_CHAR = 512;
        public static int NO_PAGE_SIZE_32=16;
        public static long TOTAL_DECVAL_OF_HEXFILE = 0;

        public static int FileType_FW = 0; // 0 for TI_Controller firmware

        public static int StopRetrying = 0; //  0 for continue sending data, 1 for stop sending
        public static string ConnectionStr = "";
	}
}
