/*
 * Appends timestamped log lines to a per-day text file under a LogFile folder in the current
 * working directory, inside a caller-named subfolder. WriteLog creates the folders and builds the
 * message, then WriteFileText picks the day's file, writes a header when the file is new, and
 * appends the line only when the level passes the static SwLogLevel threshold. Any exception is
 * caught and reported as false.
 */
using System;

namespace Loging
{
    public class Log
    {
        public const int LOG_SYS_MESSAGE = 0;
        public const int LOG_USER_VIEW = 1;
        public const int LOG_INFO = 2;
        public const int LOG_WARNING = 3;
        public const int LOG_ERROR = 4;
        public const int LOG_EXCEPTION = 5;
        public const int LOG_DUBUG = 6;
        /// <summary>
        /// Shared by all instances: a message is written only when its level is not above this, so
        /// with the default 5, level 6 is dropped.
        /// </summary>
        public static Int32 SwLogLevel = LOG_EXCEPTION;

        public Boolean WriteLog(String logForm, Int32 loglevel, String LogComp_Or_FunctionName, String Exception, String Save_DirName)
        {
            try
            {
                String _currenntDir_ = string.Empty, _LogFileDir_ = string.Empty , _LogFileName_ = string.Empty , _LogMessage_ = string.Empty;

                _currenntDir_ = System.Environment.CurrentDirectory;
                _currenntDir_ += @"\LogFile";

                System.IO.DirectoryInfo logDir = new System.IO.DirectoryInfo(_currenntDir_);

                if (logDir.Exists == false) System.IO.Directory.CreateDirectory(_currenntDir_);

                logDir = new System.IO.DirectoryInfo(_currenntDir_ + "\\" + Save_DirName);

                if (logDir.Exists == false) System.IO.Directory.CreateDirectory(_currenntDir_ + "\\" + Save_DirName);
                _LogFileDir_ = _currenntDir_ + @"\" + Save_DirName + @"\";

                // Fields are joined by " || " as time, level number, form, component or function,
                // then exception text; a null argument throws here, so WriteLog returns false.
                _LogMessage_ = System.DateTime.Now.ToString("dd.MM.yyyy HH:mm:ss") + " || " + loglevel.ToString() + " || " + logForm.ToString() + " || "
+ LogComp_Or_FunctionName.ToString() + " || " + Exception.ToString();

                Int32 Result = 0;
                Result = WriteFileText(_LogFileDir_, _LogMessage_, loglevel);

                // A message skipped by the level filter still yields 0, so it also returns true.
                if (Result == 0) return true;
                else return false;
            }
            catch (System.Exception)
            {
                return false;
            }

        }



        /// <summary>
        /// Returns 0 on success or when the level filter skips the message, and -1 on any
        /// exception.
        /// </summary>
        private Int32 WriteFileText(String FilePath, String LogStr , Int32 loglevel)
        {
            try
            {
                String logToday = String.Empty;
                logToday = System.DateTime.Now.ToString("dd.MM.yyyy");
                // Reads the clock again, so near midnight the file's day can differ from the
                // message timestamp.
                FilePath = FilePath + logToday + ".txt";

                System.IO.FileInfo finfo = new System.IO.FileInfo(FilePath);

                System.IO.StreamWriter sw = null;
                // A new file gets its header even when the message is then filtered out.
                if (!finfo.Exists)
                {
                    sw = finfo.CreateText();
                    sw.Write("====== Creating New File On " + logToday + " ======= " + Environment.NewLine
                        + Environment.NewLine);
                    sw.Flush();
                    sw.Close();

                    if (SwLogLevel >= loglevel) System.IO.File.AppendAllText(FilePath, LogStr + System.Environment.NewLine);

                    return 0;
                }

                if (SwLogLevel >= loglevel) System.IO.File.AppendAllText(FilePath, LogStr + System.Environment.NewLine);
                return 0;
            }
            catch (System.Exception)
            {
                return -1;
            }
        }
    }
}
