using Belrera.Common;
using Belrera.DMSIntegration.Common;
using Belrera.DMSIntegration.Data;
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using System.Windows.Forms;

namespace Belrera.DMSIntegration.MMP
{
    /// <summary>
    /// Class that wraps the low level access of the file transport layer to send messages to and recieve messages from a file.
    /// </summary>
    public class FileTransferProtocol : IMMPProtocol
    {
        private const int waitExclusiveAccessTimeout = 5; // seconds
        private const int deleteAccessTimeout = 5; // seconds
        private const int pollingTimerInterval = 500; // milli-seconds

        private IMMPMessageHandler messageHandler;
        private Specification specification;
        private DmsFileWatcher dmsFileWatcher;
        private bool useFilePollingTimer;
        private bool initialised;
        private Queue messageQueue; // NOTE: There may be problems with this approach if a response & 1 or more unsolicited messages are waiting to be read...
        private bool awaitingResponse;
        private string importFilePath;
        private string importFileName;
        private string exportFilePath;
        private string exportFileName;
        private int inquiryTimeout; // The timeout in seconds to wait for a response from the DMS and MicroCAT.
        private Encoding encoding;
        private string uniqueId; // A unique id to separate multiple instances of this object.
        private int initializedCount;

        private ConcurrentDictionary<IMMPMessageHandler, IMMPMessageHandler> owners = new ConcurrentDictionary<IMMPMessageHandler, IMMPMessageHandler>();

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="specification">A MMP specification.</param>
        public FileTransferProtocol(Specification specification)
        {
            MMPLog.Log(MMPLogType.EnterMethod, string.Empty);

            try
            {
                messageHandler = null;
                initialised = false;

                this.specification = specification;

                messageQueue = new Queue();
                awaitingResponse = false;
                importFilePath = specification.Settings.MmpSettings[0].ImportFolderLocation;
                importFileName = specification.Settings.MmpSettings[0].ImportFileName;
                exportFilePath = specification.Settings.MmpSettings[0].ExportFolderLocation;
                exportFileName = specification.Settings.MmpSettings[0].ExportFileName;
                inquiryTimeout = specification.Settings.MmpSettings[0].InquiryTimeout;
                useFilePollingTimer = specification.Settings.MmpSettings[0].FileTransferUseTimer;
                encoding = Encoding.GetEncoding(specification.Settings.MmpSettings[0].TextEncoding);


                uniqueId = Guid.NewGuid().ToString();
            }
            finally
            {
                MMPLog.Log(MMPLogType.ExitMethod, string.Empty);
            }
        }

        /// <summary>
        /// The event that identifies when the protocol has events to convey.
        /// </summary>
        public event ProtocolEventDelegate ProtocolEvent;
        public void Initialise()
        {
            MMPLog.Log(MMPLogType.EnterMethod, string.Empty);

            try
            {
                if (Interlocked.Increment(ref initializedCount) == 1 && !initialised)
                {
                    // Start a file listener for files coming in from DMS / MicroCAT.
                    
                    dmsFileWatcher = FileWatcherPool.Instance.Get(importFilePath, importFileName);
                    dmsFileWatcher.FileReceived += DmsFileWatcher_FileReceived;

                    // Raise the ready to open event.
                    ProtocolEvent?.Invoke(ProtocolEvents.ReadyToOpen, String.Empty);

                    MMPLog.Log(MMPLogType.Information, string.Format("MMP file listener established to wait for files in directory '{0}', with file filter '{1}'.", importFilePath, importFileName));

                    initialised = true;

                    System.Diagnostics.Trace.WriteLine(this.uniqueId + ": Initialized the class");
                }
            }
            catch
            {
                // A failed start is no user of the protocol, so the next Initialise starts it again.
                Interlocked.Decrement(ref initializedCount);
                throw;
            }
            finally
            {
                MMPLog.Log(MMPLogType.ExitMethod, string.Empty);
            }
        }

        private void DmsFileWatcher_FileReceived(object sender, DmsFileMessageEventArg e)
        {
            if (!this.initialised)
            {
                System.Diagnostics.Trace.WriteLine(this.uniqueId + ": Read a file after the class was cleaned up.");
                return;
            }

            if (e.Buffer == null)
            {
                Log.Info.Write("No message receive.");
                return;
            }

            string data = e.GetString(encoding);

            System.Diagnostics.Trace.WriteLine(this.uniqueId + ": Message received (awaitingResponse = " + this.awaitingResponse.ToString() + ", initialized = " + this.initialised.ToString() +")");
            // Save it to the queue while awaiting a response.
            if (awaitingResponse)
            {
                messageQueue.Enqueue(data);
                return;
            }

            // Hydrate the file content into the request message object.
            try
            {
                var retMessage = MessageUtils.Hydrate(specification, new Hashtable(), MessageType.Request, data);

                MMPLog.Log(specification, specification.Direction, MMPLogType.Receive, retMessage, string.Empty, 0);

                this.processMessage(retMessage, e);
            }
            catch
            {
                Log.Error.Write($"Failed to hydrate MMP request message:{data}");
                throw;
            }
        }

        /// <summary>
        /// Removes event handlers raised by the underlying protocols.
        /// </summary>
        public void CleanUp(IMMPMessageHandler handler)
        {
            MMPLog.Log(MMPLogType.EnterMethod, string.Empty);

            try
            {
                int count;
                lock (owners)
                {
                    if (handler != null)
                    {
                        IMMPMessageHandler item;

                        owners.TryRemove(handler, out item);
                    }

                    if (handler == messageHandler)
                    {
                        messageHandler = owners.Keys.Reverse().Where(owner => owner.IsActivated).FirstOrDefault();
                    }
                }

                count = Interlocked.Decrement(ref initializedCount);

                if (count > 0)
                {
                    return;
                }

                CleanUpCore();

                if (count == Interlocked.CompareExchange(ref initializedCount, 0, 0))
                {
                    initialised = false;
                }
            }
            finally
            {
                MMPLog.Log(MMPLogType.ExitMethod, string.Empty);
            }
        }

        public void ForceCleanUp()
        {
            owners.Clear();

            messageHandler = null;

            CleanUpCore();

            initialised = false;

            initializedCount = 0;
        }

        private void CleanUpCore()
        {
            lock (this)
            {
                if (dmsFileWatcher != null)
                {
                    dmsFileWatcher.FileReceived -= DmsFileWatcher_FileReceived;

                    dmsFileWatcher.Disable();
                    dmsFileWatcher = null;
                }

                Interlocked.Exchange(ref initializedCount, 0);

                if (initializedCount == 0)
                {
                    initialised = false;
                }
            }

            System.Diagnostics.Trace.WriteLine(this.uniqueId + ": Cleaned up the class");
        }

        /// <summary>
        /// Attaches a message handler.
        /// </summary>
        /// <param name="messageHandler">A message handler.</param>
        public void Attach(IMMPMessageHandler messageHandler)
        {
            MMPLog.Log(MMPLogType.EnterMethod, string.Empty, messageHandler);

            try
            {
                if (messageHandler != null)
                {
                    owners.TryAdd(messageHandler, messageHandler);
                }

                this.messageHandler = messageHandler;
            }
            finally
            {
                MMPLog.Log(MMPLogType.ExitMethod, string.Empty);
            }
        }

        /// <summary>
        /// Sends an MMP message to the protocol.
        /// </summary>
        /// <param name="message">Message to process.</param>
        public void SendMessage(IMMPMessage message)
        {
            MMPLog.Log(MMPLogType.EnterMethod, string.Empty, message);

            try
            {
                if (message == null)
                {
                    throw new ArgumentNullException("message");
                }

                if (messageHandler != null)
                {
                    messageHandler.AddMessageToHistory(message, null);
                }

                writeMessageFile(message);
            }
            finally
            {
                MMPLog.Log(MMPLogType.ExitMethod, string.Empty);
            }
        }

        /// <summary>
        /// Writes a file containing the message either for DMS to receive through their Import/PullOrders process or
        /// for Microcat to receive (as importrequest.txt file).
        /// </summary>
        /// <param name="message">MMP message.</param>
        private void writeMessageFile(IMMPMessage message)
        {
            // Serialise the message to a string.
            string buffer = MessageUtils.Dehydrate(message, specification);

            // Setup the destination file to write the message to.
            string filePath = System.IO.Path.Combine(exportFilePath, exportFileName);

            if (!System.IO.Directory.Exists(exportFilePath))
            {
                System.IO.Directory.CreateDirectory(exportFilePath);
            }

            // Log the message pre-send.
            MMPLog.Log(specification, specification.Direction, MMPLogType.Transmit, message, string.Empty, 0);

            // Write the message to the file.
            try
            {
                using (var fs = new FileStream(filePath, FileMode.Create, FileAccess.Write, FileShare.None))
                using (var sw = new StreamWriter(fs, encoding))
                {
                    sw.Write(buffer);
                    sw.Close();
                }
            }
            catch (Exception e)
            {
                Trace.WriteLine("Write error: " + e.ToString());

                throw;
            }
        }

        /// <summary>
        /// Sends a message and waits for the response.
        /// </summary>
        /// <param name="requestMessage">Message to send.</param>
        /// <returns>Response message.</returns>
        public IMMPMessage SendMessageAndWait(IMMPMessage requestMessage)
        {
            MMPLog.Log(MMPLogType.EnterMethod, string.Empty, requestMessage);

            try
            {
                if (requestMessage == null)
                {
                    throw new ArgumentNullException("requestMessage");
                }

                IMMPMessage response = null;

                // Set the timeout, default value to 20 seconds.
                double timeout = inquiryTimeout;
                if (timeout == 0)
                {
                    timeout = 20;
                }

                // Flush any previous data in the port.
                awaitingResponse = true;

                System.Diagnostics.Trace.WriteLine(this.uniqueId + ": Set the awaitingResponse flag to " + this.awaitingResponse.ToString()); 

                // Send the message.
                writeMessageFile(requestMessage);

                // Start a loop and listen to the port waiting for a response.
                bool success = false;
                DateTime endTime = System.DateTime.Now.AddSeconds(timeout);
                while (!success && DateTime.Compare(System.DateTime.Now, endTime) < 0)
                {
                    Application.DoEvents();
                    System.Threading.Thread.Sleep(50);

                    while (messageQueue.Count > 0)
                    {
                        string data = (string)messageQueue.Dequeue();

                        if (messageIsResponse(requestMessage, data))
                        {
                            // Hydrate the file content into the request message object.
                            IMMPMessage retMessage = MessageUtils.Hydrate(specification, new Hashtable(), MessageType.Response, data);

                            MMPLog.Log(specification, specification.Direction, MMPLogType.Receive, retMessage, string.Empty, 0);

                            response = retMessage;
                            success = true;
                        }
                        else
                        {
                            // Hydrate the file content into the request message object.
                            IMMPMessage retMessage = MessageUtils.Hydrate(specification, new Hashtable(), MessageType.Request, data);

                            MMPLog.Log(specification, specification.Direction, MMPLogType.Receive, retMessage, string.Empty, 0);

                            processMessage(retMessage, new MessageHandledEventArgs());

                            endTime = System.DateTime.Now.AddSeconds(timeout);
                        }
                    }
                }

                if (!success)
                {
                    Trace.WriteLine(this.uniqueId + ": Timed out waiting for response.");
                }

                // Log the message and its response.
                if (messageHandler != null)
                {
                    messageHandler.AddMessageToHistory(requestMessage, response);
                }

                return response;
            }
            catch (Exception exc)
            {
                Log.Error.Exception("Error occurred during SendMessageAndWait", exc);
                
                throw;
            }
            finally
            {
                awaitingResponse = false;
                MMPLog.Log(MMPLogType.ExitMethod, string.Empty);
            }
        }

        /// <summary>
        /// Returns a flag indicating whether the protocol is connected.
        /// </summary>
        public bool IsConnected
        {
            get
            {
                return initialised;
            }
        }

        /// <summary>
        /// Returns a flag indicating whether the protocol has been initialised.
        /// </summary>
        public bool IsInitialised
        {
            get
            {
                return initialised;
            }
        }

        /// <summary>
        /// This functionality is not available within the file protocol as instead of making a connection over TCP / IP, files are connected to directly.
        /// </summary>
        public void Disconnect()
        {
        }

        /// <summary>
        /// This functionality is not available within the file protocol as instead of making a connection over TCP / IP, files are connected to directly.
        /// </summary>
        public void Connect()
        {
        }

        /// <summary>
        /// Returns a flag indicating whether the given message is the response for the given request message.
        /// </summary>
        /// <param name="request">The request message.</param>
        /// <param name="receivedData">Candidate response message data.</param>
        /// <returns>Flag indicating whether the receivedData is the reply message for the given request.</returns>
        private bool messageIsResponse(IMMPMessage request, string receivedData)
        {
            MMPLog.Log(MMPLogType.EnterMethod, string.Empty, receivedData);

            bool isResponse = false;

            try
            {
                if (MessageUtils.IsMessageResponse(request, receivedData, specification))
                {
                    isResponse = true;
                }
            }
            catch (Exception exc)
            {
                MMPLog.Log(MMPLogType.Information, exc.ToString(), isResponse);
            }
            finally
            {
                MMPLog.Log(MMPLogType.ExitMethod, string.Empty, isResponse);
            }

            return isResponse;
        }

        /// <summary>
        /// Passes a message off to the current message processor to handle and saves both messages to the history.
        /// </summary>
        /// <param name="message">Message to handle.</param>
        /// <param name="handledEventArgs">Arguments to pass back to calling method indicating whether the message was handled.</param>
        private void processMessage(IMMPMessage message, MessageHandledEventArgs handledEventArgs)
        {
            if (messageHandler == null)
            {
                return;
            }

            IMMPMessage response = messageHandler.ProcessMessage(message, handledEventArgs);

            if (handledEventArgs.Handled)
            {
                if (messageHandler != null)
                {
                    messageHandler.AddMessageToHistory(message, response);
                }

                if (response != null)
                {
                    writeMessageFile(response);
                }
            }
        }
    }
}
