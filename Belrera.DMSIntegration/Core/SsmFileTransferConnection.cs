using Belrera.Common;
using System;
using System.Text;
using System.Xml.XPath;
using Belrera.DMSIntegration.Common;
using Belrera.DMSIntegration;
using Belrera.DMSIntegration.BOM;
using Belrera.Common.Languages;

namespace Belrera.DMSIntegration.Core
{
    /// <summary>
    /// Connect to SSM through file system, implementing IDmsConnection interface.
    /// </summary>
    public class SsmFileTransferConnection : BaseDmsConnection
    {
        #region Constants
        // Wait until exclusive access granted to file?
        const int waitExclusiveAccessTimeout = 5;	// In seconds.
        // Wait until file has been deleted?
        const int deleteAccessTimeout = 5;			// In seconds
        // 'PollingTimerInterval'
        const int pollingTimerInterval = 500;		// timer intervals, in milliseconds
        #endregion

        #region Private members
        /// <summary>
        /// Set inactive on Deactivate so that a file event still queued behind the lock is dropped
        /// instead of processed.
        /// </summary>
        DmsState state;

        DmsFileWatcher dmsFileWatcher;

        string importFolderLocation;
        string importFileName;
        SsmVehicleTransferFileType importFileType;
        string exportFolderLocation;

        bool enableVehicleTransfer;

        System.Text.Encoding encoding;

        #endregion

        #region Events
        public delegate void SsmVehicleTransferEvent(SsmVehicleTransferEventArgs vehicleTransferMessage);
        public event SsmVehicleTransferEvent SsmVehicleTransfer;
        #endregion

        #region Constructor
        public SsmFileTransferConnection(Data.DmsConnection settings, IIntegrationView integrationView)
            : base(settings, integrationView)
        {
            // Only the first file transfer settings entry is read; an empty settings list makes
            // construction throw.
            state = new DmsState(settings, null);

            exportFolderLocation = settings.SsmFileTransferSettings[0].ExportFolderLocation;
            importFolderLocation = settings.SsmFileTransferSettings[0].ImportFolderLocation;
            importFileName = settings.SsmFileTransferSettings[0].ImportFileName;
            // Xml is passed as the fallback file type.
            importFileType = EnumHelper.StringToEnum(settings.SsmFileTransferSettings[0].ImportFileType, SsmVehicleTransferFileType.Xml);
            enableVehicleTransfer = settings.SsmFileTransferSettings[0].EnableVehicleTransfer;
            // Used only to decode imported files; exports and error files are always written as
            // UTF-8. An unknown encoding name throws here.
            encoding = System.Text.Encoding.GetEncoding(settings.SsmFileTransferSettings[0].TextEncoding);
        }
		#endregion Constructor

		#region Properties
		#region override IDmsConnection.State
		public override IDmsState State
        {
            get { return state; }
        }
		#endregion override IDmsConnection.State
		#endregion Properties

		#region Methods
		#region Public

		#region override IDmsConnection.Activate()
		/// <summary>
		/// Activate the connection if it is deactivated.
		/// </summary>
		public override void Activate()
        {
            // With vehicle transfer off, no watcher is created, but the connection still reports
            // active and can export orders.
            if (enableVehicleTransfer)
                initialiseFileWatcher();

            state.IsActive = true;
        }
		#endregion override IDmsConnection.Activate()

		#region override IDmsConnection.Deactivate()
		/// <summary>
		/// Deactivate the connection if it is activated.
		/// </summary>
		public override void Deactivate()
        {
            // Cleared before taking the lock, so a file handler waiting on the lock sees the
            // connection as inactive once it gets in.
            state.IsActive = false;

            // Same lock as the file handler, so the watcher is never torn down while a file is
            // being processed.
            lock (this)
            {
                if (dmsFileWatcher != null)
                {
                    Log.Debug.Write($"Deactivate file watcher {GetHashCode():X8}:\r\n{new System.Diagnostics.StackTrace().ToString()}");
                    dmsFileWatcher.FileReceived -= new EventHandler<DmsFileMessageEventArg>(dmsFileWatcher_FileReceived);
                    dmsFileWatcher.Disable();
                    dmsFileWatcher = null;
                }
            }
        }
		#endregion override IDmsConnection.Deactivate()

		#region override IDmsConnection.Transfer(Order order)
		/// <summary>
		/// Transferring an order is not supported by this connection.
		/// </summary>
		public override Data.IntegrationResult Transfer(Order order)
        {
            // Always returns an error result; this connection only exports through ExportOrder.
            var result = new Data.IntegrationResult(Data.IntegrationReturnCodes.Error, "Not Supported", null);
            return result;
        }
        #endregion override IDmsConnection.Transfer(Order order)

        #region override IDmsConnection.ExportOrder(XPathNavigator messageData)
        /// <summary>
        /// Writes the order content to a file. Does NOT append the '.cmp' key to the specified
        /// filename.
        /// </summary>
        public override Data.IntegrationResult ExportOrder(XPathNavigator messageData)
        {
            Data.IntegrationResult result = null;

            string folder = exportFolderLocation;
            string fileName = messageData.GetAttribute("filename", "");
            // The comparison is exact and case-sensitive. Any other value, including a missing
            // attribute (read as an empty string), exports the node's text value instead of its
            // XML.
            string format = messageData.GetAttribute("format", "");
            StringBuilder exportData = new StringBuilder();

            if (format == "xml")
            {
                // The header declares UTF-8 to match the encoding passed to writeFile below.
                exportData.AppendLine(getXmlHeader());
                exportData.Append(messageData.InnerXml.ToString());
            }
            else
            {
                exportData.Append(messageData.Value);
            }

            if (writeFile(folder, fileName, System.Text.Encoding.UTF8, exportData.ToString(), out string errorMessage))
            {
                //return success:
                result = new Data.IntegrationResult(Data.IntegrationReturnCodes.Success);
            }
            else
            {
                //return failure:
                result = new Data.IntegrationResult(Data.IntegrationReturnCodes.Error, errorMessage, null);
            }
            return result;
        }
        #endregion override IDmsConnection.ExportOrder(XPathNavigator messageData)

        #endregion Public

        #region Private

        private void dmsFileWatcher_FileReceived(object sender, DmsFileMessageEventArg e)
        {
            // Serialises file events with each other and with Deactivate.
            lock (this)
            {
                try
                {
                    if (!state.IsActive)
                    {
                        Log.Warn.Write($"SSM File Transfer: Received an event after the class was cleaned up.");
                        return;
                    }

                    // Stays empty if decoding fails, so the error file then holds only the
                    // exception.
                    string contents = string.Empty;

                    try
                    {
                        contents = e.GetString(encoding);
                        // Not set when processing throws, so a failed file is never reported as
                        // handled.
                        e.Handled = processMessage(contents);
                    }
                    catch (Exception ex)
                    {
                        // Any exception from decoding, parsing or the subscriber ends up in an
                        // error file in the import folder.
                        createErrorFile(contents, ex);
                    }
                }
                catch (Exception ex)
                {
                    // Catches failures from writing the error file, so no exception reaches the
                    // watcher.
                    Log.Error.Exception(ex);
                }
            }
        }

        private void initialiseFileWatcher()
        {
            try
            {
                Log.Debug.Write($"Init file watcher {GetHashCode():X8}:\r\n{new System.Diagnostics.StackTrace().ToString()}");

                if (!System.IO.Directory.Exists(importFolderLocation))
                {
                    // A failure here is only logged; the watcher is still requested for the
                    // folder.
                    System.IO.Directory.CreateDirectory(importFolderLocation);
                }
            }
            catch (Exception ex)
            {
                Log.Error.Exception("Exception attempting to CreateDirectory: " + importFolderLocation
                    + " Attempting to carry on..", ex);
            }

            try
            {
                // Watchers come from a shared pool keyed by folder and file name. Deactivate
                // unsubscribes before disabling it.
                dmsFileWatcher = FileWatcherPool.Instance.Get(importFolderLocation, importFileName);
                dmsFileWatcher.FileReceived += new EventHandler<DmsFileMessageEventArg>(dmsFileWatcher_FileReceived);
            }
            catch (Exception ex)
            {
                Log.Error.Exception(ex);
            }
        }
        #endregion

        #region Export order processing

        /// <summary>
        /// Generate header string for export so that exported 
        /// files can be imported with little fuss.
        /// </summary>
        /// <returns></returns>
        private string getXmlHeader()
        {
            return "<?xml version=\"1.0\" encoding=\"UTF-8\" standalone=\"no\"?>";
        }

        /// <summary>
        /// Write text to file.
        /// </summary>
        /// <param name="folder"></param>
        /// <param name="fileName"></param>
        /// <param name="encoding"></param>
        /// <param name="exportData"></param>
        /// <param name="errorMessage"></param>
        /// <returns>true if the file is saved</returns>
        private bool writeFile(string folder, string fileName, System.Text.Encoding encoding, string exportData, out string errorMessage)
        {
            bool status = true;

            try
            {
                if (!System.IO.Directory.Exists(folder))
                {
                    System.IO.Directory.CreateDirectory(folder);
                }

                // fileName comes from the order message, so the resolved path is checked before
                // anything is created.
                string filePath = folder + "\\" + fileName;
                if (!isInsideFolder(folder, filePath))
                {
                    throw new ArgumentException("The file name must refer to a file inside the target folder.", nameof(fileName));
                }

                // File.Create overwrites an existing file of the same name. With Encoding.UTF8 the
                // writer also emits a byte order mark.
                System.IO.StreamWriter sw = new System.IO.StreamWriter(System.IO.File.Create(filePath), encoding);
                sw.Write(exportData);
                sw.Close();
                // Every path assigns errorMessage, as the out parameter requires.
                errorMessage = string.Empty;
            }
            catch (UnauthorizedAccessException ex)
            {
                errorMessage = LexiconDescriptionAttribute.GetLexiconizedDescription(LexiconText.UnauthorizedAccessException);
                Log.Error.Exception(errorMessage + " (UnauthorizedAccessException).", ex);
                status = false;
            }
            catch (System.IO.PathTooLongException ex)
            {
                errorMessage = LexiconDescriptionAttribute.GetLexiconizedDescription(LexiconText.PathTooLongException);
                Log.Error.Exception(errorMessage + " (PathTooLongException).", ex);
                status = false;
            }
            catch (System.IO.DirectoryNotFoundException ex)
            {
                errorMessage = LexiconDescriptionAttribute.GetLexiconizedDescription(LexiconText.DirectoryNotFoundException);
                Log.Error.Exception(errorMessage + " (DirectoryNotFoundException).", ex);
                status = false;
            }
            catch (Exception ex)
            {
                errorMessage = LexiconDescriptionAttribute.GetLexiconizedDescription(LexiconText.GeneralException);
                Log.Error.Exception(errorMessage + " (Exception).", ex);
                status = false;
            }

            return status;
        }

        /// <summary>
        /// Check that the resolved file path lies within the given folder.
        /// </summary>
        private static bool isInsideFolder(string folder, string filePath)
        {
            // The trailing separator stops a sibling folder sharing the prefix from matching. For
            // example, "C:\out" must not accept "C:\outer\a.txt".
            string baseFull = System.IO.Path.GetFullPath(folder + "\\");
            if (!baseFull.EndsWith(System.IO.Path.DirectorySeparatorChar.ToString(), StringComparison.Ordinal))
                baseFull += System.IO.Path.DirectorySeparatorChar;
            string fileFull = System.IO.Path.GetFullPath(filePath);
            // The length test rejects a name that resolves to the folder itself, such as an empty
            // name. Case is ignored because Windows paths are case-insensitive. For example,
            // folder "C:\out" with "..\x.txt" resolves to "C:\x.txt" and is refused.
            return fileFull.Length > baseFull.Length
                && fileFull.StartsWith(baseFull, StringComparison.OrdinalIgnoreCase);
        }
        #endregion

        #region Import Processing

        /// <summary>
        /// Process the contents of the import file
        /// </summary>
        /// <param name="messageData"></param>
        private bool processMessage(string messageData)
        {
            if (enableVehicleTransfer)
            {
                // The local copy keeps a subscriber that unsubscribes on another thread from
                // leaving a null delegate between the check and the call.
                SsmVehicleTransferEvent handler = SsmVehicleTransfer;

                if (handler != null)
                {
                    StringBuilder dataSection = new StringBuilder();

                    switch (importFileType)
                    {
                        case SsmVehicleTransferFileType.Xml:
                            //remove any xml declaration..
                            int xmlStart = messageData.IndexOf("<?xml");
                            // Only the first declaration is skipped. For "<?xml
                            // version="1.0"?><dmsimessage>…", parsing starts just past "?>".
                            int xmlEnd = messageData.IndexOf("?>");
                            if (xmlStart != -1 && xmlEnd != -1)
                                xmlStart = xmlEnd + 2;
                            else
                                xmlStart = 0;

                            // Malformed XML throws here, and the caller writes an error file for
                            // it.
                            XPathNavigator xml = new XPathDocument(new System.IO.StringReader(messageData.Substring(xmlStart))).CreateNavigator();
                            if (xml != null)
                            {
                                // Only the inner XML of a root named dmsimessage is passed on. Any
                                // other root gives an empty section, and the file is reported as
                                // not handled.
                                XPathNavigator dataSectionElem = xml.SelectSingleNode("/dmsimessage");
                                if (dataSectionElem != null)
                                    dataSection.Append(dataSectionElem.InnerXml.ToString());

                                dataSectionElem = null;
                            }
                            xml = null;
                            break;

                        case SsmVehicleTransferFileType.Text:
                            // The CDATA markers make the section non-empty even for an empty file,
                            // so empty text files are still passed to subscribers.
                            dataSection.Append("<![CDATA[");
                            dataSection.Append(messageData);
                            dataSection.Append("]]>");
                            break;

                        default:
                            break;
                    }

                    if (dataSection.Length > 0)
                    {
                        Log.Debug.Write(string.Format("SsmVehicleTransfer: {0:X8}", GetHashCode()));

                        // Vehicle import
                        SsmVehicleTransferEventArgs e = new SsmVehicleTransferEventArgs(dataSection.ToString());
                        handler?.Invoke(e);
                        // The subscriber decides whether the file counts as handled.
                        return e.Handled;
                    }

                    dataSection = null;
                }
            }

            // Returned when transfer is disabled, there is no subscriber, or nothing usable was
            // extracted.
            return false;
        }
        #endregion

        #region create error file
        private void createErrorFile(string fileContents, Exception ex)
        {
            StringBuilder error = new StringBuilder();

            //build an xml error file
            error.AppendLine(getXmlHeader());
            error.AppendLine("<importError>");
            error.AppendLine("<exceptionMessage>");
            error.Append("<![CDATA[");
            error.Append(ex.ToString());
            error.Append("]]>");
            error.AppendLine("</exceptionMessage>");
            error.AppendLine("<originalMessage>");
            error.Append("<![CDATA[");
            error.Append(fileContents);
            error.Append("]]>");
            error.AppendLine("</originalMessage>");
            error.AppendLine("</importError>");

            //write the file..
            string fileName = string.Format("error-{0:yyyyMMddHHmmssff}.xml", DateTime.Now);
            string errorMessage = string.Empty;
            // The write result is ignored; writeFile has already logged any failure.
            writeFile(importFolderLocation, fileName, System.Text.Encoding.UTF8, error.ToString(), out errorMessage);
        }
        #endregion

        #region Lexicon text
        private enum LexiconText
        {
            [LexiconDescription(1838, "Order transferred successfully")]
            OrderTransferredSuccessfully,

            [LexiconDescription(6284, "Failed to create the batch file: Microcat does not have the required permissions for the specified file path")]
            UnauthorizedAccessException,

            [LexiconDescription(6285, "Failed to create the batch file: The specified file path exceeds the maximum length for the system.")]
            PathTooLongException,

            [LexiconDescription(6286, "Failed to create the batch file: The specified file path is invalid")]
            DirectoryNotFoundException,

            [LexiconDescription(6283, "Failed to create the batch file")]
            GeneralException
        }
        #endregion
        #endregion Methods
    }
}
