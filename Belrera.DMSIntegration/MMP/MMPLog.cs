using Belrera.Common;
using Belrera.DMSIntegration.Data;
using System;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Text;

namespace Belrera.DMSIntegration.MMP
{
    /// <summary>
    /// Contains MMP specific log functions.
    /// </summary>
    public class MMPLog
    {
        /// <summary>
        /// Defines the amount of MMP logging to do.
        /// </summary>
        public static MMPLogLevel LogLevel = MMPLogLevel.None;
        /// <summary>
        /// Controls whether or not messages are to be logged to separate text files for each direction and a message log file (i.e. different files for Transmit, Receive and Receipt messages in each direction). Defaults to true.
        /// </summary>
        public static bool WriteSeparateMessageLog = true;
        /// <summary>
        /// Controls whether or not messages are to be logged to a combined file containing all MMP messages. Defaults to false.
        /// </summary>
        public static bool WriteCombinedMessageLog = false;

        /// <summary>
        /// One lock per file keeps writes to the same file from different threads in this process
        /// from interleaving.
        /// </summary>
        private static object mcFileLock = new object();
        private static object dmsFileLock = new object();
        private static object combinedFileLock = new object();

        /// <summary>
        /// Logs an mmp message
        /// </summary>
        /// <param name="specification">Direction and settings of the message.</param>
        /// <param name="direction">Direction of the message.</param>
        /// <param name="messageDirection">Type of the message.</param>
        /// <param name="message">Message to log.</param>
        /// <param name="hostname">Name of the host where this message has been transmitted to or received from.</param>
        /// <param name="port">The port of the host where this message has been transmitted to or received from.</param>
        public static void Log(Specification specification, MMPDirections direction, MMPLogType messageDirection, IMMPMessage message, string hostname, int port)
        {
            // The outer catch swallows everything so that logging never throws into the messaging
            // code.
            try
            {
                // Decode direction and messageDirection and merge them into logType.
                MMPLogType logType;

                // Only DMS2MicroCAT maps to the MicroCAT types; every other direction is treated
                // as DMS. Any messageDirection other than Transmit counts as a receive.
                if (direction == MMPDirections.DMS2MicroCAT)
                {
                    if (messageDirection == MMPLogType.Transmit)
                    {
                        logType = MMPLogType.TransmitToMicroCAT;
                    }
                    else
                    {
                        logType = MMPLogType.ReceiveFromMicroCAT;
                    }
                }
                else
                {
                    if (messageDirection == MMPLogType.Transmit)
                    {
                        logType = MMPLogType.TransmitToDMS;
                    }
                    else
                    {
                        logType = MMPLogType.ReceiveFromDMS;
                    }
                }

                // Create the detail string to log into Log.Info (i.e. UDP log screen in Debug mode).
                string logText = MessageUtils.ConvertToLogFormat(message, specification);
                // The file protocol passes an empty host and port 0, which gives "text (:0)".
                string detail = string.Format("{0} ({1}:{2})", logText, hostname, port);
                // This goes through the LogLevel filter, so at None nothing is written here.
                Log(logType, detail);

                // Decide location to write the message to log file(s).
                if (WriteSeparateMessageLog)
                {
                    try
                    {
                        // Without an application data folder, no log files are written at all.
                        if (Paths.BelreraApplicationData != null)
                        {
                            string path = null;
                            object pathLock = null;
                            string combinedMessageLogPath = Paths.BuildPath(Paths.BelreraApplicationData, @"MMP", @"MMP_Combined_Messages.txt");
                            // Any other logType leaves path null. The separate file is skipped,
                            // but the combined file can still be written.
                            switch (logType)
                            {
                                case MMPLogType.TransmitToMicroCAT:
                                case MMPLogType.ReceiveFromMicroCAT:
                                    path = Paths.BuildPath(Paths.BelreraApplicationData, @"MMP", @"MMP_Microcat_Messages.txt");
                                    pathLock = mcFileLock;
                                    break;

                                case MMPLogType.TransmitToDMS:
                                case MMPLogType.ReceiveFromDMS:
                                    path = Paths.BuildPath(Paths.BelreraApplicationData, @"MMP", @"MMP_DMS_Messages.txt");
                                    pathLock = dmsFileLock;
                                    break;
                            }

                            if (!Directory.Exists(Path.Combine(Paths.BelreraApplicationData, @"MMP")))
                            {
                                Directory.CreateDirectory(Path.Combine(Paths.BelreraApplicationData, @"MMP"));
                            }

                            // Write to a file.
                            if (path != null)
                            {
                                // ASCII turns any non-ASCII character into '?'. The timestamp
                                // comes before the host, e.g. "Receive (<now> - :0):" followed by
                                // the message text and a blank line.
                                byte[] bytes = Encoding.ASCII.GetBytes(string.Format("{0} ({4} - {2}:{3}):\r\n{1}\r\n\r\n", messageDirection, logText, hostname, port, DateTime.Now));
                                lock (pathLock)
                                {
                                    using (FileStream fileStream = File.OpenWrite(path))
                                    {
                                        // OpenWrite does not truncate the file. Seeking to the end
                                        // makes this an append; without it, the start of the file
                                        // would be overwritten.
                                        fileStream.Position = fileStream.Length;
                                        fileStream.Write(bytes, 0, bytes.Length);
                                        fileStream.Close();
                                    }
                                }
                            }

                            // Write to combined message log file.
                            if (WriteCombinedMessageLog)
                            {
                                // This branch is reached only inside the WriteSeparateMessageLog
                                // block, so the combined file is written only when both flags are
                                // true. Its entries carry the merged logType, where the separate
                                // files use messageDirection.
                                byte[] bytes = Encoding.ASCII.GetBytes(string.Format("{0} ({4} - {2}:{3}):\r\n{1}\r\n\r\n", logType, logText, hostname, port, DateTime.Now));
                                lock (combinedFileLock)
                                {
                                    using (FileStream fileStream = File.OpenWrite(combinedMessageLogPath))
                                    {
                                        fileStream.Position = fileStream.Length;
                                        fileStream.Write(bytes, 0, bytes.Length);
                                        fileStream.Close();
                                    }
                                }
                            }
                        }
                    }
                    catch (Exception exception)
                    {
                        Belrera.Common.Log.Error.Exception("Failed to write MMP message log.", exception);
                    }
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Logs an mmp message
        /// </summary>
        /// <param name="logType">The type of log message.</param>
        /// <param name="message">General message information.</param>
        /// <param name="extraDetail">Detailed information relating to the message, e.g. date & time, transaction id.</param>
        public static void Log(MMPLogType logType, string message = null, params object[] extraDetail)
        {
            StringBuilder logText = null;

            try
            {
                // Only Normal and Detailed produce output. Method enter, exit and information
                // entries appear only at Detailed.
                switch (LogLevel)
                {
                    case MMPLogLevel.Detailed:
                    case MMPLogLevel.Normal:
                        switch (logType)
                        {
                            case MMPLogType.EnterMethod:
                            case MMPLogType.ExitMethod:
                            case MMPLogType.Information:
                                if (LogLevel == MMPLogLevel.Detailed)
                                {
                                    // Get the calling method name & declaring type
                                    StackTrace stackTrace = new StackTrace(1);
                                    // StackTrace(1) skips this method's own frame, so frame 0 is
                                    // the caller whose name is logged.
                                    MethodBase method = stackTrace.GetFrame(0).GetMethod();
                                    string name = method.Name;
                                    string type = method.DeclaringType.Name;

                                    // Create the log text.
                                    logText = new StringBuilder(string.Format("{0}.{1}[{2}]", type, name, logType));
                                    // Extra details are appended as a comma list with null shown
                                    // literally, e.g.
                                    // "FileTransferProtocol.SendMessage[EnterMethod](msg, null)".
                                    if (extraDetail != null && extraDetail.Length > 0)
                                    {
                                        logText.Append("(");
                                        for (int i = 0; i < extraDetail.Length; i++)
                                        {
                                            object obj = extraDetail[i];
                                            string objAsString;
                                            if (obj == null)
                                            {
                                                objAsString = "null";
                                            }
                                            else
                                            {
                                                objAsString = obj.ToString();
                                            }

                                            if (i == 0)
                                            {
                                                logText.Append(objAsString);
                                            }
                                            else
                                            {
                                                logText.Append(", " + objAsString);
                                            }
                                        }
                                        logText.Append(")");
                                    }
                                    if (message != null && message.Length > 0)
                                    {
                                        logText.Append(" : " + message);
                                    }

                                    Belrera.Common.Log.Info.Write(logText);
                                }
                                break;

                            case MMPLogType.ReceiveFromDMS:
                            case MMPLogType.TransmitToDMS:
                            case MMPLogType.ReceiveFromMicroCAT:
                            case MMPLogType.TransmitToMicroCAT:
                                message = string.Format("{0}: {1}", logType, message);
                                Belrera.Common.Log.Info.Write(message);
                                break;
                        }
                        break;
                }
            }
            catch (Exception exception)
            {
                // A failure while reporting a logging failure is swallowed too.
                try
                {
                    Belrera.Common.Log.Error.Exception("Failed to write to log.", exception);
                }
                catch
                {
                }
                return;
            }
        }
    }
}
