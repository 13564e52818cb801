/*
 * Runs the MMP message exchange with Microcat or a DMS for one connection's settings. The
 * constructor picks the XML specification that matches the configured MMP version and builds the
 * order types. Activate then creates the transport, either a pooled TCP protocol or a file
 * transfer protocol, plus a message handler chosen by direction. Public operations check
 * initialisation, connection and logon state through the Ensure helpers. They then build a request
 * with lower-cased keys and a transaction number from a process-wide counter, send it through
 * sendMessageAndWait and turn the reply into an IntegrationResult, often filling a caller's
 * DataTable. Incoming HEADER_REC and USER_REQUEST messages are answered through callbacks given to
 * Activate, which must run before any other operation.
 */
namespace Belrera.DMSIntegration.MMP
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Data;
    using System.Windows.Forms;
    using Belrera.Common;
    using Belrera.Common.Languages;
    using Belrera.DMSIntegration.Common;
    using Belrera.DMSIntegration.Data;

    /// <summary>
    /// One instance holds one session: the chosen specification, the protocol and handler built by
    /// Activate, the logon state and the credentials kept for log off.
    /// </summary>
    public class MicrocatMessagingProtocol
    {
        /// <summary>
        /// Built once in the constructor with one entry per DMSOrderTypeValue member;
        /// processHeaderReceiveMessage looks incoming order types up here by numeric value.
        /// </summary>
        private DmsOrderTypeCollection dmsOrderTypes;
        /// <summary>
        /// Decides which message handler initialiseProtocolMessageHandler creates and which event
        /// method it subscribes.
        /// </summary>
        private MMPDirections direction;
        private Specification currentSpecification;
        /// <summary>
        /// Stays null until Activate runs, so any operation that reaches it earlier fails; the
        /// Ensure helpers turn that failure into an error result.
        /// </summary>
        private IMMPProtocol currentProtocol;
        /// <summary>
        /// Static, so every instance in the process draws from one counter. Each request takes the
        /// current value and then increments it: the first request gets 1 and the next gets 2.
        /// </summary>
        private static double sequenceNumber = 1;
        /// <summary>
        /// May be supplied by the caller; when it is null, initialiseProtocolMessageHandler creates
        /// one and subscribes to its HostInitiatedMessage event.
        /// </summary>
        private IMMPMessageHandler messageHandler;
        private ConnectionStatusDelegate connectionStatusCallback;
        private StartNewOrderDelegate startNewOrderCallback;
        private UserRequestDelegate userRequestCallback;
        /// <summary>
        /// Set by a successful USR_LOGON, by a protocol Connected event, and in listen mode from
        /// IsConnected. Cleared by a successful USR_LOGOFF and by a Disconnected event. It gates
        /// EnsureLoggedOn and Disconnect and is sent in every request as "loggedon".
        /// </summary>
        private bool isLoggedOn;
        private DmsConnection settings;

        /// <summary>
        /// Uses an empty Microcat user name and no injected handler.
        /// </summary>
        public MicrocatMessagingProtocol(DmsConnection settings, MMPDirections direction) : this(settings, direction, string.Empty)
        {
        }

        public MicrocatMessagingProtocol(DmsConnection settings, MMPDirections direction, string microcatUserName) : this(settings, direction, microcatUserName, null)
        {
        }

        /// <summary>
        /// Captured from a successful USR_LOGON so that LogOffCore can send them back in
        /// USR_LOGOFF; emptied again when log off succeeds.
        /// </summary>
        string dmsUserName = string.Empty;
        string dmsPassword = string.Empty;
        /// <summary>
        /// Handed to TCPIPPool.Instance.Get when a TCP protocol is requested.
        /// </summary>
        private string microcatUserName = string.Empty;

        /// <summary>
        /// Only resolves the specification and prepares settings and order types; no protocol or
        /// handler exists until Activate.
        /// </summary>
        public MicrocatMessagingProtocol(DmsConnection settings, MMPDirections direction, string microcatUserName, IMMPMessageHandler messageHandler)
        {
            this.settings = settings;
            this.messageHandler = messageHandler;
            this.direction = direction;
            this.microcatUserName = microcatUserName;

            // Throws when no specification file can be loaded, so construction fails rather than
            // producing an instance without a specification.
            Specification selectedSpecification = GetSpecification(settings, direction);
            this.currentSpecification = selectedSpecification;

            // The outer catch covers failures in reading ApplicationConfigSettings itself. The
            // inner catches cover values that do not parse, and each leaves the current MMPLog
            // setting unchanged.
            try
            {
                string logLevel = ApplicationConfigSettings.Instance["MMPLogLevel"];
                string messageLog = ApplicationConfigSettings.Instance["MMPMessageLogActive"];

                if (logLevel != null && logLevel != string.Empty)
                {
                    try
                    {
                        // Enum.Parse needs the text to name an MMPLogLevel member or hold a
                        // number, otherwise it throws. MMPLog.LogLevel is set on the type, so it
                        // affects logging for every instance.
                        MMPLog.LogLevel = (MMPLogLevel)Enum.Parse(typeof(MMPLogLevel), logLevel);
                    }
                    catch
                    {
                        // Ignore, leave as default.
                    }
                }

                if (messageLog != null && messageLog != string.Empty)
                {
                    try
                    {
                        // bool.Parse accepts only "true" or "false" in any case, with surrounding
                        // white space; other text throws and is ignored.
                        MMPLog.WriteSeparateMessageLog = bool.Parse(messageLog);
                    }
                    catch
                    {
                        // Ignore, leave as default.
                    }
                }
            }
            catch
            {
                // Ignore, settings should be in the ini.
            }

            dmsOrderTypes = new DmsOrderTypeCollection();
            // One DmsOrderType is made per enum member, carrying the numeric value and the enum
            // value itself. The third argument is true only for RONumber.
            var values = (DMSOrderTypeValue[])Enum.GetValues(typeof(DMSOrderTypeValue));

            for (int i = 0; i < values.Length; i++)
            {
                DmsOrderType orderType = new DmsOrderType((int)values[i], (Enum)(values[i]), values[i] == DMSOrderTypeValue.RONumber);

                dmsOrderTypes.Add(orderType);
            }

            // RONumber is made the default, found again by its numeric value in the collection
            // just filled.
            dmsOrderTypes.Default = dmsOrderTypes.FindByValue((int)DMSOrderTypeValue.RONumber);
        }

        /// <summary>
        /// Reads the version of the first MmpSettings entry only and matches it against every
        /// specification file found on disk.
        /// </summary>
        public static Specification GetSpecification(DmsConnection settings, MMPDirections direction)
        {
            Specification relevantSpecification = null;

           var versions = GetMmpVersions();
           var currentVersion = settings.MmpSettings[0].Version;

            // The loop does not stop at a match, so when two files share a version the later one
            // in the list wins.
            foreach (var specification in versions)
            {
                if (specification.Version == currentVersion)
                {
                    relevantSpecification = new Specification(settings, specification, direction);
                }
            }

            // When no file matches the configured version, the first file found is used instead.
            if (relevantSpecification == null && versions.Count > 0)
            {
                relevantSpecification = new Specification(settings, versions[0], direction);
            }

            // Reached only when the specification folder yielded no usable files.
            if (relevantSpecification == null)
            {
                throw new Exception("Unable to locate a specification for MMP.");
            }

            return relevantSpecification;
        }

        /// <summary>
        /// Called from Activate. It replaces the protocol, creates a handler if none exists,
        /// activates it and links handler and protocol in both directions.
        /// </summary>
        private void initialiseProtocolMessageHandler()
        {
            // Releases the old protocol from the current handler before a new one is fetched; this
            // matters when Activate is called again.
            if (currentProtocol != null && currentProtocol.IsInitialised)
            {
                currentProtocol.CleanUp(messageHandler);
            }

            // A connection type that is neither a TCP mode nor file transfer yields null here, and
            // the exception that follows stops Activate.
            currentProtocol = getCurrentProtocol(currentSpecification);
            if (currentProtocol == null)
                throw new Exception("Unable to find a protocol for delivering messages.");

            //Get protocol to reference Microcat
            if (messageHandler == null)
            {
                // An injected handler, or one created by an earlier Activate, is kept and reused
                // with the new protocol. Only a missing handler is created here.
                switch (this.direction)
                {
                    case MMPDirections.Microcat:

                        messageHandler = new MicrocatMessageHandler(currentSpecification, currentProtocol);
                        // Host-initiated Microcat messages such as HEADER_REC and USER_REQUEST are
                        // routed to messageHandler_HostInitiatedMessage.
                        messageHandler.HostInitiatedMessage += new HostInitiatedMessageDelegate(messageHandler_HostInitiatedMessage);

                        var protocolType = this.settings.GetConnectionType(DmsConnectionTypes.None);

                        // In listen mode the logon flag is taken from the pooled protocol's
                        // current connection state instead of waiting for a USR_LOGON reply.
                        if (protocolType == DmsConnectionTypes.MmpListenForConnection)
                        {
                            var connected = currentProtocol.IsConnected;

                            this.isLoggedOn = connected;
                        }

                        break;

                    case MMPDirections.DMS2MicroCAT:

                        messageHandler = new DMSMessageHandler(currentSpecification, currentProtocol);
                        // The DMS direction subscribes a method that marks every host message
                        // handled and sends no reply.
                        messageHandler.HostInitiatedMessage += new HostInitiatedMessageDelegate(DmsMessageHandler_HostInitiatedMessage);
                        break;
                }
            }

            // A direction with no case here leaves the handler null when none was injected, so
            // only an existing handler is activated.
            if (messageHandler != null)
            {
                messageHandler.IsActivated = true;
            }

            //Get protocol to reference Message Handler
            currentProtocol.Attach(messageHandler);

            // Connected and Disconnected events from the transport update isLoggedOn and the
            // status callback through currentProtocol_ProtocolEvent.
            currentProtocol.ProtocolEvent += new ProtocolEventDelegate(currentProtocol_ProtocolEvent);
        }

        /// <summary>
        /// Marks the message handled and returns null, so no response envelope is produced for it.
        /// </summary>
        private IMMPMessage DmsMessageHandler_HostInitiatedMessage(IMMPMessage message, MessageHandledEventArgs handledEventArgs)
        {
            handledEventArgs.Handled = true;

            return null;
        }

        /// <summary>
        /// The connection type decides the transport. Both TCP modes share the pool, while file
        /// transfer builds a fresh protocol on each call.
        /// </summary>
        private IMMPProtocol getCurrentProtocol(Specification specification)
        {

            DmsConnectionTypes protocolType = this.settings.GetConnectionType(DmsConnectionTypes.None);

            switch (protocolType) {

                case DmsConnectionTypes.MmpConnectToServer:
                case DmsConnectionTypes.MmpListenForConnection:
                    // Takes the protocol from the process-wide pool, passing the specification and
                    // the Microcat user name.
                    return TCPIPPool.Instance.Get(specification, microcatUserName);
                case DmsConnectionTypes.MmpFileTransfer:
                    return new FileTransferProtocol(specification);
            }

            // Returned for any other connection type, including None;
            // initialiseProtocolMessageHandler then throws.
            return null;
        }

        public MMPDirections Direction
        {
            get
            {
                return direction;
            }
        }

        public IMMPMessageHandler MessageHandler
        {
            get
            {
                return messageHandler;
            }
        }

        public Specification Specification
        {
            get
            {
                return currentSpecification;
            }
        }

        public IMMPProtocol Protocol
        {
            get
            {
                return currentProtocol;
            }
        }

        private enum ProtocolType
        {
            TCP,
            FTP
        }

        /// <summary>
        /// Scans the "MMP Specifications" subdirectory for files named MMP*.xml and parses each
        /// one. Files that parse to null are skipped.
        /// </summary>
        public static List<MmpVersionInfo> GetMmpVersions()
        {
            List<MmpVersionInfo> versions = new List<MmpVersionInfo>();

            try
            {
                string[] files = System.IO.Directory.GetFiles(Paths.LocateSubDirectory("MMP Specifications"), "MMP*.xml");
                foreach (string file in files)
                {
                    MmpVersionInfo info = MmpVersionInfo.FromXml(file);

                    if (info != null)
                    {
                        versions.Add(info);
                    }
                }
            }
            catch (Exception ex)
            {
                // Any exception, including one partway through the loop, is logged and swallowed.
                // The caller then gets the versions parsed so far, possibly an empty list.
                Log.Error.Exception(ex);
            }

            return versions;
        }

        /// <summary>
        /// Initialises and connects the protocol when needed, then reports Connected through the
        /// status callback. Failures come back as an IntegrationResult instead of an exception.
        /// </summary>
        public IntegrationResult Connect()
        {
            MMPLog.Log(MMPLogType.EnterMethod, string.Empty);

            IntegrationResult returnResult = null;

            try
            {
                return EnsureInitialisedConnectedAndHandleError(() =>
                    {

                        if (connectionStatusCallback != null)
                        {
                            connectionStatusCallback(CurrentConnectionStatus.Connected, MmpMessages.RetrieveFromXmlProgram, string.Empty);
                        }

                        return new IntegrationResult(IntegrationReturnCodes.Successful);
                    });
            }
            finally
            {
                // The value logged on exit is the local that starts as null, not the result
                // returned from inside the try block.
                MMPLog.Log(MMPLogType.ExitMethod, string.Empty, returnResult);
            }
        }

        /// <summary>
        /// Shared by Connect and LogOn: it brings the protocol up step by step and then runs the
        /// callback only when both checks pass. callerName is filled in by the compiler with the
        /// calling member's name.
        /// </summary>
        IntegrationResult EnsureInitialisedConnectedAndHandleError(Func<IntegrationResult> whenConnected, [System.Runtime.CompilerServices.CallerMemberName] string callerName = null)
        {
            try
            {
                // A null protocol, meaning Activate has not run, throws here; the catch below
                // turns that into an error result.
                if (!currentProtocol.IsInitialised)
                {
                    currentProtocol.Initialise();
                }

                if (!currentProtocol.IsConnected)
                {
                    currentProtocol.Connect();
                }

                // Checks again after Connect, so a protocol that returned without connecting
                // yields NotConnected instead of running the callback.
                return EnsureConnected(whenConnected);
            }
            catch (Exception e)
            {
                return new IntegrationResult(e);
            }
        }

        /// <summary>
        /// Drops the link only when no logon is active. A logged-on session is left open, and the
        /// result is then Failed because the protocol is still connected, so LogOff is the way to
        /// close it.
        /// </summary>
        public IntegrationResult Disconnect()
        {
            MMPLog.Log(MMPLogType.EnterMethod, string.Empty);

            IntegrationResult result = null;

            try
            {
                if (currentProtocol.IsInitialised && currentProtocol.IsConnected && !isLoggedOn)
                {
                    currentProtocol.Disconnect();

                    if (connectionStatusCallback != null)
                    {
                        connectionStatusCallback(CurrentConnectionStatus.Disconnected, MmpMessages.RetrieveFromXmlProgram, string.Empty);
                    }
                }

                // The result reflects the connection state afterwards: for example, an already
                // disconnected protocol gives Successful without sending anything.
                if (!currentProtocol.IsConnected)
                {
                    result = new IntegrationResult(IntegrationReturnCodes.Successful);
                }
                else
                {
                    result = new IntegrationResult(IntegrationReturnCodes.Failed);
                }

                return result;
            }
            catch(Exception e)
            {
                result = new IntegrationResult(e);
                return result;
            }
            finally
            {
                MMPLog.Log(MMPLogType.ExitMethod, string.Empty, result);
            }
        }

        /// <summary>
        /// Clears the logon flag first, so a failed or cancelled attempt always leaves the session
        /// marked as not logged on.
        /// </summary>
        public IntegrationResult LogOn(Hashtable parameters)
        {
            MMPLog.Log(MMPLogType.EnterMethod, string.Empty, parameters);

            isLoggedOn = false;

            IntegrationResult returnResult = null;

            // The stored LogonDetails text is converted with UseMicrocatDetails passed as the
            // second argument.
            LogonDetails logonDetails = EnumHelper.StringToEnum(settings.MmpSettings[0].LogonDetails, LogonDetails.UseMicrocatDetails);

            try
            {
                return EnsureInitialisedConnectedAndHandleError(() =>
                    {
                        return LogOnCore(parameters, logonDetails);
                    });
            }
            finally
            {
                MMPLog.Log(MMPLogType.ExitMethod, string.Empty, returnResult);
            }
        }

        /// <summary>
        /// Fills in credentials according to LogonDetails, sends USR_LOGON and records the outcome.
        /// UseMicrocatDetails matches no case below, so it sends the caller's parameters unchanged.
        /// </summary>
        IntegrationResult LogOnCore(Hashtable parameters, LogonDetails logonDetails)
        {
            if (connectionStatusCallback != null)
            {
                connectionStatusCallback(CurrentConnectionStatus.Connected, MmpMessages.Logon, string.Empty);
            }

            IntegrationResult result;
            bool logOnOk = true;
            switch (logonDetails)
            {
                case LogonDetails.AskEveryTime:
                    // Shows a modal dialog. Cancelling it sends no message and produces
                    // UserCanceled.
                    using (Logon logon = new Logon())
                    {
                        try
                        {
                            if (logon.ShowDialog() == DialogResult.OK)
                            {
                                // Writes into the caller's Hashtable, so the caller can see the
                                // entered credentials after the call.
                                parameters[LogOnFields.UserName] = logon.UserName;
                                parameters[LogOnFields.Password] = logon.Password;
                            }
                            else
                            {
                                logOnOk = false;
                            }
                        }
                        finally
                        {
                            logon.Close();
                        }
                    }

                    break;
                case LogonDetails.UseFixedDetails:
                    parameters[LogOnFields.UserName] = settings.MmpSettings[0].Username;
                    // The stored password is decrypted before it is placed in the outgoing
                    // parameters.
                    parameters[LogOnFields.Password] = PasswordSettingHelper.DecryptPassword(settings.MmpSettings[0].Password);
                    break;
            }

            if (logOnOk)
            {
                Hashtable messageParameters = createMessageParameters(parameters);

                // A caller can supply its own number under any key that lowercases to
                // "transactionnumber"; only when it is absent is the shared counter used.
                if (!messageParameters.Contains("transactionnumber"))
                {
                    messageParameters.Add("transactionnumber", sequenceNumber++);
                }

                IMMPMessage envelope = currentSpecification.CreateMessage(MessageType.Request, "USR_LOGON", messageParameters);
                IMMPMessage responseMessage = sendMessageAndWait(envelope);

                if (responseMessage != null)
                {
                    // Success is a string comparison between the reply's ErrorStatus and the enum
                    // member name, so any other text counts as failure.
                    if (responseMessage.ErrorStatus == MMPLogOnOffReturnCodes.Successful.ToString())
                    {
                        result = new IntegrationResult(IntegrationReturnCodes.Successful);
                        isLoggedOn = true;
                        // Read back from the lower-cased keys. If the caller's keys do not
                        // lowercase to "username" and "password", these become null and USR_LOGOFF
                        // later sends nulls.
                        dmsUserName = (string)messageParameters["username"];
                        dmsPassword = (string)messageParameters["password"];

                        if (connectionStatusCallback != null)
                        {
                            connectionStatusCallback(CurrentConnectionStatus.LoggedIn, MmpMessages.Logon, string.Empty);
                        }
                    }
                    else
                    {
                        // The failure text is looked up from the error status name on
                        // MMPLogOnOffReturnCodes, and unknown codes fall back to a generic
                        // message.
                        result = new IntegrationResult(IntegrationReturnCodes.Failed, getLexDescription(typeof(MMPLogOnOffReturnCodes), responseMessage.ErrorStatus), null);
                    }
                }
                else
                {
                    result = new IntegrationResult(IntegrationReturnCodes.NoResponseReceived);
                }
            }
            else
            {
                result = new IntegrationResult(IntegrationReturnCodes.UserCanceled);
            }

            return result;
        }

        /// <summary>
        /// Sends USR_LOGOFF when logged on and then disconnects if no logon remains. The disconnect
        /// also runs when the session was never logged on but is connected.
        /// </summary>
        public IntegrationResult LogOff()
        {
            MMPLog.Log(MMPLogType.EnterMethod, string.Empty);

            IntegrationResult returnResult = null;

            try
            {
                // Uses the plain EnsureLoggedOn, so exceptions from it reach this method's own
                // catch. When not logged on it returns NotConnected without sending anything.
                returnResult = EnsureLoggedOn(LogOffCore);
                // After a successful log off isLoggedOn is false, so the link is closed and
                // Disconnected is reported. A failed log off keeps the link.
                if (currentProtocol.IsInitialised && currentProtocol.IsConnected && !isLoggedOn)
                {
                    currentProtocol.Disconnect();

                    if (connectionStatusCallback != null)
                    {
                        connectionStatusCallback(CurrentConnectionStatus.Disconnected, MmpMessages.Logoff, string.Empty);
                    }
                }

                return returnResult;
            }
            catch (Exception e)
            {
                returnResult = new IntegrationResult(e);
                return returnResult;
            }
            finally
            {
                MMPLog.Log(MMPLogType.ExitMethod, string.Empty, returnResult);
            }
        }

        /// <summary>
        /// Resends the credentials saved at logon and clears them together with the logon flag when
        /// the reply is Successful.
        /// </summary>
        IntegrationResult LogOffCore()
        {
            IntegrationResult result;
            Hashtable parameters = new Hashtable();
            parameters.Add("username", dmsUserName);
            parameters.Add("password", dmsPassword);
            Hashtable messageParameters = createMessageParameters(parameters);

            if (!messageParameters.Contains("transactionnumber"))
            {
                messageParameters.Add("transactionnumber", sequenceNumber++);
            }

            IMMPMessage envelope = currentSpecification.CreateMessage(MessageType.Request, "USR_LOGOFF", messageParameters);
            IMMPMessage responseMessage = sendMessageAndWait(envelope);
            if (responseMessage != null)
            {
                if (responseMessage.ErrorStatus == MMPLogOnOffReturnCodes.Successful.ToString())
                {
                    result = new IntegrationResult(IntegrationReturnCodes.Successful);
                    isLoggedOn = false;
                    dmsUserName = string.Empty;
                    dmsPassword = string.Empty;

                    if (connectionStatusCallback != null)
                    {
                        connectionStatusCallback(CurrentConnectionStatus.LoggedOut, MmpMessages.Logoff, string.Empty);
                    }
                }
                else
                {
                    result = new IntegrationResult(IntegrationReturnCodes.Failed, getLexDescription(typeof(MMPLogOnOffReturnCodes), responseMessage.ErrorStatus), null);
                }
            }
            else
            {
                result = new IntegrationResult(IntegrationReturnCodes.NoResponseReceived);
            }
            return result;
        }

        /// <summary>
        /// Requires an active logon. Fills the caller's table with one row built from the reply,
        /// and any exception becomes an IntegrationResult.
        /// </summary>
        public IntegrationResult PartInquiry(DataTable result, Hashtable parameters)
        {
            MMPLog.Log(MMPLogType.EnterMethod, string.Empty, result, parameters);

            try
            {
                return EnsureLoggedOnAndHandleError(() =>
                    {
                        return PartInqueryCore(result, parameters);
                    });
            }
            finally
            {
                MMPLog.Log(MMPLogType.ExitMethod, string.Empty);
            }
        }

        /// <summary>
        /// Wraps EnsureLoggedOn so that exceptions from the checks or the callback become an error
        /// result; it forwards the original caller's name.
        /// </summary>
        IntegrationResult EnsureLoggedOnAndHandleError(Func<IntegrationResult> whenConnected, [System.Runtime.CompilerServices.CallerMemberName] string callerName = null)
        {
            try
            {
                return EnsureLoggedOn(whenConnected, callerName);
            }
            catch (Exception ex)
            {
                return new IntegrationResult(ex);
            }
        }
        /// <summary>
        /// Each tuple pairs a label, the current protocol flag and the value not expected. When the
        /// checks pass the callback's result is returned, otherwise the fallback gives
        /// NotConnected.
        /// </summary>
        IntegrationResult EnsureConnected(Func<IntegrationResult> whenConnected, [System.Runtime.CompilerServices.CallerMemberName] string callerName = null)
        {
            return AssertionExtension.NotExpectAny(new[]
            {
                ("IsInitialised", currentProtocol.IsInitialised, false),
                ("IsConnected", currentProtocol.IsConnected, false),
            })
                .Return(whenConnected, () => new IntegrationResult(IntegrationReturnCodes.NotConnected), callerName);
        }

        /// <summary>
        /// The same pattern as EnsureConnected with the logon flag checked first. Any of the three
        /// being false leads to a NotConnected result without calling the operation.
        /// </summary>
        IntegrationResult EnsureLoggedOn(Func<IntegrationResult> whenConnected, [System.Runtime.CompilerServices.CallerMemberName] string callerName = null)
        {
            return AssertionExtension.NotExpectAny(new[]
            {
                ("isLoggedOn", isLoggedOn, false),
                ("IsInitialised", currentProtocol.IsInitialised, false),
                ("IsConnected", currentProtocol.IsConnected, false),
            })
                .Return(whenConnected, () => new IntegrationResult(IntegrationReturnCodes.NotConnected), callerName);
        }

        /// <summary>
        /// Chooses the verb from the specification's rules and the account number. With rule "1"
        /// present, account "A1" gives PARTENQ_ACC and a null or empty account gives PARTENQ_GEN.
        /// Without the rule it is always PART_ENQ.
        /// </summary>
        IntegrationResult PartInqueryCore(DataTable result, Hashtable parameters)
        {
            // Get the message type.
            string verb = "PART_ENQ";

            if (currentSpecification.Rules != null && currentSpecification.Rules.FindRule("1") != null)
            {
                string accNo = (string)parameters[PartSearchFields.AccountNumber];
                verb = "PARTENQ_ACC";

                if (accNo == null || accNo == string.Empty)
                {
                    verb = "PARTENQ_GEN";
                }
            }

            // Get the MMP specific parameters.
            Hashtable messageParameters = createMessageParameters(parameters);

            if (messageParameters.Contains("franchise"))
            {
                // Replaces the caller's franchise value with the integration mapping before the
                // message is built.
                messageParameters["franchise"] = MmpHelpers.GetIntegrationFranchiseMapping(messageParameters["franchise"].ToString());
            }

            if (!messageParameters.Contains("transactionnumber"))
            {
                messageParameters.Add("transactionnumber", sequenceNumber++);
            }

            IMMPMessage envelope = currentSpecification.CreateMessage(MessageType.Request, verb, messageParameters);
            IMMPMessage responseMessage = sendMessageAndWait(envelope);

            // A missing reply gives NoResponseReceived and a status other than Successful gives
            // Failed; only a Successful reply fills the table.
            return EnsureResponseStatus(responseMessage, MMPPartInquiryErrors.Successful, () => CreatePartInquiryResult(result, responseMessage));
        }

        /// <summary>
        /// Runs the callback only for a non-null reply, otherwise returns NoResponseReceived;
        /// callerName passes through for the assertion's reporting.
        /// </summary>
        IntegrationResult EnsureHasResponse(IMMPMessage responseMessage, Func<IntegrationResult> whenHasResponse, [System.Runtime.CompilerServices.CallerMemberName] string callerName = null)
        {
            return AssertionExtension.NotExpect(responseMessage, "responseMessage", (IMMPMessage)null)
                .Return(whenHasResponse, () => new IntegrationResult(IntegrationReturnCodes.NoResponseReceived), callerName);
        }

        /// <summary>
        /// Compares ErrorStatus with okValue's text, for example MMPPartInquiryErrors.Successful
        /// becomes "Successful". On a mismatch the Failed description is looked up on the enum type
        /// T.
        /// </summary>
        IntegrationResult EnsureResponseStatus<T>(IMMPMessage responseMessage, T okValue, Func<IntegrationResult> whenStatusCorrect, [System.Runtime.CompilerServices.CallerMemberName] string callerName = null)
        {
            return EnsureHasResponse(responseMessage, () =>
                {
                    return AssertionExtension.Expect(responseMessage.ErrorStatus, "ErrorStatus", okValue?.ToString())
                        .Return(whenStatusCorrect, () => new IntegrationResult(IntegrationReturnCodes.Failed, getLexDescription(typeof(T), responseMessage.ErrorStatus), null), nameof(EnsureResponseStatus));
                }, callerName);


        }


        /// <summary>
        /// Builds a single row from the reply's top-level fields, matching them by the names of
        /// PartResultTableColumns. The table must already have a column for each of those names.
        /// </summary>
        static IntegrationResult CreatePartInquiryResult(DataTable result, IMMPMessage responseMessage)
        {
            bool typeFieldFound = true;
            //Get the item records from the response messages
            MessageField[] fields = responseMessage.Fields;
            // Despite the name, ignoreCols lists the columns that are filled: each name is looked
            // up as a message field.
            string[] ignoreCols = Enum.GetNames(typeof(PartResultTableColumns));

            //add the records to the returning DataTable
            DataRow newRow = result.NewRow();
            foreach (string n in ignoreCols)
            {
                // Each column is tried on its own, so a failing assignment is logged and the
                // remaining columns are still filled.
                try
                {
                    MessageField field = MessageUtils.GetField(fields, n);
                    if (field != null)
                        newRow[n] = field.Value;
                    // Remembers whether the reply carried a Type field; when it did not, the Type
                    // column is removed from the caller's table after the row is added.
                    if (n == "Type" && field == null)
                        typeFieldFound = false;
                }
                catch (Exception e)
                {
                    Log.Error.Exception(e);
                }

            }
            result.Rows.Add(newRow);
            if(typeFieldFound == false)
                result.Columns.Remove("Type");

            return new IntegrationResult(result);
        }

        /// <summary>
        /// Requires an active logon and adds one row per customer record from the reply to the
        /// caller's table.
        /// </summary>
        public IntegrationResult CustomerInquiry(DataTable result, Hashtable parameters)
        {
            MMPLog.Log(MMPLogType.EnterMethod, string.Empty, result, parameters);

            try
            {
                return EnsureLoggedOnAndHandleError(() =>
                    {
                        return CustomerInquiryCore(result, parameters);
                    });
            }
            finally
            {
                MMPLog.Log(MMPLogType.ExitMethod, string.Empty);
            }
        }

        IntegrationResult CustomerInquiryCore(DataTable result, Hashtable parameters)
        {

            // Get the MMP specific parameters.
            
            IMMPMessage envelope;
            // Specifications that define CUSTOMER_ENQ use the single verb with an inquiry type.
            // Others fall back to CUSTENQ_ACC or CUSTENQ_PAR.
            if (currentSpecification.HasCUSTOMER_ENQMessageVerb())
            {
                envelope = createCustomerMessage_CUSTOMER_ENQVerb(parameters);
            }
            else
            {
                envelope = createCustomerMessage_CUSTOMER_PAR_ACCVerb(parameters);
            }

            IMMPMessage responseMessage = sendMessageAndWait(envelope);

            return EnsureResponseStatus(responseMessage, MMPCustomerInquiryReturnCodes.Successful, () => CreateCustomerInquiryResult(result, responseMessage));
        }

        /// <summary>
        /// Reads the "customerrecords" field as a record collection and adds a row per record. A
        /// reply with no records adds no rows and still succeeds.
        /// </summary>
        private static IntegrationResult CreateCustomerInquiryResult(DataTable result, IMMPMessage responseMessage)
        {
            //Get the item records from the response messages
            MessageRecordCollection records = (MessageRecordCollection)MessageUtils.GetField(responseMessage, "customerrecords").Value;

            for (int i = 0; i < records.Count; i++)
            {
                MessageField[] fields = records[i];
                string[] ignoreCols = Enum.GetNames(typeof(CustomerResultTableColumns));
                
                //add the records to the returning DataTable
                DataRow newRow = result.NewRow();
                foreach (string n in ignoreCols)
                {
                    // Fields missing from a record leave that column at its default in the new
                    // row.
                    MessageField field = MessageUtils.GetField(fields, n);
                    if (field != null)
                        newRow[n] = field.Value;
                }
                result.Rows.Add(newRow);
            }

            return new IntegrationResult(result);
        }

        /// <summary>
        /// Requires an active logon and adds one row per vehicle record from the reply to the
        /// caller's table.
        /// </summary>
        public IntegrationResult VehicleInquiry(DataTable result, Hashtable parameters)
        {
            MMPLog.Log(MMPLogType.EnterMethod, string.Empty, result, parameters);

            try
            {
                return EnsureLoggedOnAndHandleError(() =>
                    {
                        return VehicleInquiryCore(result, parameters);
                    });
            }
            finally
            {
                MMPLog.Log(MMPLogType.ExitMethod, string.Empty);
            }
        }

        IntegrationResult VehicleInquiryCore(DataTable result, Hashtable parameters)
        {
            // Get the MMP specific parameters.
            Hashtable messageParameters = createMessageParameters(parameters);

            // The configured InquiryResultsLimit is used unless the caller already passed a limit
            // under a key that lowercases to "maximumrecordstoreturn".
            if (!messageParameters.Contains("maximumrecordstoreturn"))
            {
                messageParameters.Add("maximumrecordstoreturn", settings.MmpSettings[0].InquiryResultsLimit);
            }

            if (!messageParameters.Contains("transactionnumber"))
            {
                messageParameters.Add("transactionnumber", sequenceNumber++);
            }

            IMMPMessage envelope = currentSpecification.CreateMessage(MessageType.Request, "VEHICLE_ENQ", messageParameters);

            IMMPMessage responseMessage = sendMessageAndWait(envelope);

            return EnsureResponseStatus(responseMessage, MMPVehicleInquiryReturnCodes.Successful, () => CreateVehicleInquiryResult(result, responseMessage));
        }

        /// <summary>
        /// Reads the "vehiclerecords" field and copies every field named in
        /// VehicleResultTableColumns into a new row per record.
        /// </summary>
        static IntegrationResult CreateVehicleInquiryResult(DataTable result, IMMPMessage responseMessage)
        {
            //Get the item records from the response messages
            MessageRecordCollection records = (MessageRecordCollection)MessageUtils.GetField(responseMessage, "vehiclerecords").Value;

            for (int i = 0; i < records.Count; i++)
            {
                MessageField[] fields = records[i];
                string[] ignoreCols = Enum.GetNames(typeof(VehicleResultTableColumns));

                //add the records to the returning DataTable
                DataRow newRow = result.NewRow();
                foreach (string n in ignoreCols)
                {
                    MessageField field = MessageUtils.GetField(fields, n);
                    if (field != null)
                        newRow[n] = field.Value;
                }
                result.Rows.Add(newRow);
            }


            return new IntegrationResult(result);
        }

        /// <summary>
        /// Requires an active logon, sends one ORDER_TRA request for the whole item list and adds a
        /// row per item result to the caller's table.
        /// </summary>
        public IntegrationResult OrderTransfer(DataTable result, Hashtable startFields, ArrayList itemsList, Hashtable endFields)
        {
            MMPLog.Log(MMPLogType.EnterMethod, string.Empty, result, startFields, itemsList, endFields);

            try
            {
                return EnsureLoggedOnAndHandleError(() =>
                    {
                        return OderTransferCore(result, startFields, itemsList, endFields);
                    });
            }
            finally
            {
                MMPLog.Log(MMPLogType.ExitMethod, string.Empty);
            }
        }

        IntegrationResult OderTransferCore(DataTable result, Hashtable startFields, ArrayList itemsList, Hashtable endFields)
        {
            IMMPMessage envelope = CreateOrderTransferRequest(startFields, itemsList, endFields);
            IMMPMessage responseMessage = sendMessageAndWait(envelope);

            return EnsureResponseStatus(responseMessage, MMPOrderTransferReturnCodes.Successful, () => CreateOrderTransferResult(result, responseMessage));
        }

        /// <summary>
        /// Merges header and trailer parameters, sets the franchise, creates the envelope and then
        /// adds one record per item to its "orderitemlist" collection.
        /// </summary>
        IMMPMessage CreateOrderTransferRequest(Hashtable startFields, ArrayList itemsList, Hashtable endFields)
        {
            Hashtable startParameters = createMessageParameters(startFields);
            Hashtable endParameters = createMessageParameters(endFields);
            Hashtable messageParameters = new Hashtable();

            // Start fields are copied first, so when both tables hold the same lower-cased key the
            // start value wins. The "loggedon" entry added to both is kept once.
            foreach (DictionaryEntry entry in startParameters)
            {
                if (!messageParameters.Contains(entry.Key))
                {
                    messageParameters.Add(entry.Key, entry.Value);
                }
            }

            foreach (DictionaryEntry entry in endParameters)
            {
                if (!messageParameters.Contains(entry.Key))
                {
                    messageParameters.Add(entry.Key, entry.Value);
                }
            }

            if (!messageParameters.Contains("transactionnumber"))
            {
                messageParameters.Add("transactionnumber", sequenceNumber++);
            }

            string franchise = null;

            if (messageParameters.Contains("franchise"))
            {
                franchise = MmpHelpers.GetIntegrationFranchiseMapping(messageParameters["franchise"].ToString());
            }

            // Stored under PartSearchFields.DealerCode as given, with null when no franchise entry
            // was present.
            messageParameters[PartSearchFields.DealerCode] = franchise;
            IMMPMessage envelope = currentSpecification.CreateMessage(MessageType.Request, "ORDER_TRA", messageParameters);

            //Get the item records from the envelope
            MessageRecordCollection orderItems = (MessageRecordCollection)MessageUtils.GetField(envelope, "orderitemlist").Value;
            // Every OrderTransferItemFields member is tried for every item; members the item does
            // not hold are skipped.
            OrderTransferItemFields[] itemFields = (OrderTransferItemFields[])Enum.GetValues(typeof(OrderTransferItemFields));
            
            //for each item passed in, add an item into the MessageRecordCollection
            for (int i = 0; i < itemsList.Count; i++)
            {
                // Each item gets a new record in the envelope, so the record count equals
                // itemsList.Count.
                MessageField[] fields = orderItems.AddRecord();
                Hashtable item = (Hashtable)itemsList[i];

                string tbNumber = item[OrderTransferItemFields.BackorderNumber] as string;
                if (tbNumber != null)
                {
                    item[OrderTransferItemFields.BackorderNumber] = tbNumber;
                }
                
                //for each field in the hashtable, add label field to the envelope
                foreach(OrderTransferItemFields itemField in itemFields)
                {
                    // The item table is read with the enum member as key, so items must be keyed
                    // by OrderTransferItemFields values, not by strings.
                    if(item[itemField] != null)
                    {
                        MessageField field = MessageUtils.GetField(fields, itemField.ToString());

                        if (field != null)
                        {
                            field.Value = item[itemField];
                        }
                        else
                        {
                            // A field the specification's record does not define is only logged,
                            // and the rest of the item is still filled.
                            Log.Warn.Write(string.Format("Unable to match the order transfer item field, {0}, to the xml message field.", itemField.ToString()));
                        }
                    }
                }
                // The mapped franchise is also written into every item record.
                MessageUtils.GetField(fields, "franchise").Value = franchise;
            }

            return envelope;
        }

        /// <summary>
        /// Copies each "itemresults" record into a row and returns the reply's "action" value with
        /// the table. Any exception, such as a missing field, becomes Generalerror with its
        /// message.
        /// </summary>
        static IntegrationResult CreateOrderTransferResult(DataTable result, IMMPMessage responseMessage)
        {
            try
            {
                //Get the item records from the response messages
                MessageRecordCollection records = (MessageRecordCollection)MessageUtils.GetField(responseMessage, "itemresults").Value;
                string[] ignoreCols = Enum.GetNames(typeof(OrderTransferResultTableColumns));

                //for each record returning, add a record to the result table that is being passed back
                foreach(MessageField[] fields in records)
                {
                    DataRow newRow = result.NewRow();
                    //for each column needed (ignoreCols), add a value from the record to the result
                    foreach(string n in ignoreCols)
                    {
                        MessageField field = MessageUtils.GetField(fields, n);
                        if(field != null)
                        {
                            newRow[n] = field.Value;
                        }
                        else
                        {
                            // Missing result fields are logged per record and column, and the row
                            // is still added with that column left unset.
                            Log.Warn.Write(string.Format("Unable to match the order transfer result item field, {0}, to the xml message field.", n.ToString()));
                        }
                    }
                    result.Rows.Add(newRow);
                }

                return new IntegrationResult(result, MessageUtils.GetField(responseMessage, "action").Value);
            }
            catch(Exception e)
            {
                return new IntegrationResult(IntegrationReturnCodes.Generalerror, e.Message, null);
            }
        }

        /// <summary>
        /// Requires an active logon. FinaliseOrderCore receives only parameters, and the result
        /// table is passed only to the log.
        /// </summary>
        public IntegrationResult FinaliseOrder(DataTable result, Hashtable parameters)
        {
            MMPLog.Log(MMPLogType.EnterMethod, string.Empty, result, parameters);

            try
            {
                return EnsureLoggedOnAndHandleError(() =>
                {
                    return FinaliseOrderCore(parameters);
                });
            }
            finally
            {
                MMPLog.Log(MMPLogType.ExitMethod, string.Empty);
            }
        }

        /// <summary>
        /// Sends ORDER_FIN whose only caller value is the action taken from
        /// FinaliseOrderSearchFields.Finalise.
        /// </summary>
        IntegrationResult FinaliseOrderCore(Hashtable parameters)
        {
            MMPFinaliseOrderReturnCodes status;


            Hashtable messageParameters = new Hashtable();
            messageParameters.Add("action", parameters[FinaliseOrderSearchFields.Finalise]);

            // The table was just created with a single key, so the shared counter always supplies
            // the number here.
            if(!messageParameters.Contains("transactionnumber"))
            {
                messageParameters.Add("transactionnumber", sequenceNumber++);
            }

            IMMPMessage envelope = currentSpecification.CreateMessage(MessageType.Request, "ORDER_FIN", messageParameters);
            IMMPMessage responseMessage = sendMessageAndWait(envelope);
            // A null reply or an unrecognised status leaves status at the enum's default value.
            // EnsureHasResponse below still catches the null reply first.
            Enum.TryParse(responseMessage?.ErrorStatus, out status);

            return EnsureHasResponse(responseMessage, () =>
                {
                    IntegrationResult result;

                    switch (status)
                    {
                        case MMPFinaliseOrderReturnCodes.Successful:
                            result = new IntegrationResult(IntegrationReturnCodes.Successful);
                            break;
                        case MMPFinaliseOrderReturnCodes.FinalisedWithException:
                            // FinalisedWithException still counts as Successful but carries the
                            // lexicon text and puts the raw status in ExtraInfo for the caller.
                            result = new IntegrationResult(IntegrationReturnCodes.Successful, getLexDescription(typeof(MMPFinaliseOrderReturnCodes), responseMessage.ErrorStatus), null) { ExtraInfo = responseMessage.ErrorStatus };
                            break;
                        default:
                            // Any other status, including text that did not parse, is Failed, with
                            // the raw status in ExtraInfo.
                            result = new IntegrationResult(IntegrationReturnCodes.Failed, getLexDescription(typeof(MMPFinaliseOrderReturnCodes), responseMessage.ErrorStatus), null) { ExtraInfo = responseMessage.ErrorStatus };
                            break;
                    }

                    return result;
                });
        }

        /// <summary>
        /// Returns the collection built in the constructor itself, so changes made by a caller are
        /// seen by later header processing.
        /// </summary>
        public DmsOrderTypeCollection GetAvailableDMSOrderTypes()
        {
            MMPLog.Log(MMPLogType.EnterMethod, string.Empty);

            try
            {
                return dmsOrderTypes;
            }
            finally
            {
                MMPLog.Log(MMPLogType.ExitMethod, string.Empty);
            }
        }

        /// <summary>
        /// Must be called before any other operation. It stores the callbacks used by status
        /// reporting and host messages, builds protocol and handler, and initialises the protocol.
        /// </summary>
        public void Activate(ConnectionStatusDelegate connectionStatusCallback, StartNewOrderDelegate startNewOrderCallback, UserRequestDelegate userRequestCallback)
        {
            MMPLog.Log(MMPLogType.EnterMethod, string.Empty, connectionStatusCallback, startNewOrderCallback, userRequestCallback);

            try
            {
                this.connectionStatusCallback = connectionStatusCallback;
                this.startNewOrderCallback = startNewOrderCallback;
                this.userRequestCallback = userRequestCallback;
                initialiseProtocolMessageHandler();

                // Initialise is called every time, even when the pooled protocol may already be
                // initialised.
                currentProtocol.Initialise();
            }
            finally
            {
                MMPLog.Log(MMPLogType.ExitMethod, string.Empty);
            }
        }

        /// <summary>
        /// Reads the field inside try so the exit log records the value returned.
        /// </summary>
        public bool IsLoggedOn
        {
            get
            {
                MMPLog.Log(MMPLogType.EnterMethod, string.Empty);
                bool isLoggedOn = false;

                try
                {
                    isLoggedOn = this.isLoggedOn;
                    return isLoggedOn;
                }
                finally
                {
                    MMPLog.Log(MMPLogType.ExitMethod, string.Empty, isLoggedOn);
                }
            }
        }

        /// <summary>
        /// Deactivates the handler and releases the protocol from it, but keeps both references; a
        /// later Activate cleans up and rebuilds.
        /// </summary>
        public void Deactivate()
        {
            MMPLog.Log(MMPLogType.EnterMethod, string.Empty);

            try
            {
                if (messageHandler != null)
                {
                    messageHandler.IsActivated = false;
                }

                if (currentProtocol != null && currentProtocol.IsInitialised)
                {
                    currentProtocol.CleanUp(messageHandler);
                }
            }
            finally
            {
                MMPLog.Log(MMPLogType.ExitMethod, string.Empty);
            }
        }

        /// <summary>
        /// Releases the protocol from the handler when it is initialised. Unlike Deactivate it does
        /// not check currentProtocol for null, so it needs Activate to have run.
        /// </summary>
        public void Dispose()
        {
            MMPLog.Log(MMPLogType.EnterMethod, string.Empty);

            try
            {
                //Properly clean up the connection
                if (currentProtocol.IsInitialised)
                {
                    currentProtocol.CleanUp(messageHandler);
                }
            }
            finally
            {
                MMPLog.Log(MMPLogType.ExitMethod, string.Empty);
            }
        }

        /// <summary>
        /// The capability checks below all ask the specification chosen in the constructor whether
        /// it defines the relevant message, so they work before Activate.
        /// </summary>
        public bool HasVehicleInquiry()
        {
            return currentSpecification.HasVehicleInquiry();
        }

        public bool HasPartInquiry()
        {
            return currentSpecification.HasPartInquiry();
        }

        public bool HasOrderTransfer()
        {
            return currentSpecification.HasOrderTransfer();
        }

        public bool HasCustomerInquiry()
        {
            return currentSpecification.HasCustomerInquiry();
        }

        public bool HasHeaderReceive()
        {
            return currentSpecification.HasHeaderReceive();
        }

        public bool HasLogon()
        {
            return currentSpecification.HasLogon();
        }

        public bool HasLogoff()
        {
            return currentSpecification.HasLogoff();
        }

        public bool HasFinaliseOrder()
        {
            return currentSpecification.HasFinaliseOrder();
        }

        /// <summary>
        /// Copies the caller's entries with keys lower-cased from their ToString text, for example
        /// "AccountNumber" becomes "accountnumber", and appends the logon flag. Two keys that
        /// lowercase alike, or an existing "loggedon" key, make Hashtable.Add throw.
        /// </summary>
        Hashtable createMessageParameters(Hashtable parameters)
        {
            Hashtable newParameters = new Hashtable();
            foreach (DictionaryEntry parameter in parameters)
            {
                string newKey = parameter.Key.ToString().ToLower();

                newParameters.Add(newKey, parameter.Value);
            }

            // Sent as "true" or "false" so the specification can use the session's logon state in
            // the message.
            newParameters.Add("loggedon", isLoggedOn.ToString().ToLower());

            return newParameters;
        }

        /// <summary>
        /// Send the message and automatically handle the system inquiry messages.
        /// </summary>
        /// <param name="message"></param>
        /// <returns></returns>
        private IMMPMessage sendMessageAndWait(IMMPMessage message)
        {
            // Should we issue a sytem inquiry?
            if (message.SystemInquiryRequired)
            {
                // When the message needs a system inquiry, MSG_AVAIL and MSG_PROMPT go first, each
                // with its own number. A PART_ENQ numbered 7 is then followed by MSG_AVAIL 8 and
                // MSG_PROMPT 9 before PART_ENQ itself is sent.
                Hashtable msgAvailParameters = new Hashtable();
                msgAvailParameters.Add("transactionnumber", sequenceNumber++);
                IMMPMessage request = currentSpecification.CreateMessage(MessageType.Request, "MSG_AVAIL", msgAvailParameters);
                IMMPMessage response = currentProtocol.SendMessageAndWait(request);

                // A missing or unsuccessful reply to either inquiry returns null, so the caller
                // reports NoResponseReceived and the original message is never sent.
                if(response == null || response.ErrorStatus != MMPSystemInquiryReturnCodes.Successful.ToString())
                {
                    return null;
                }

                Hashtable msgPromptParameters = new Hashtable();
                msgPromptParameters.Add("transactionnumber", sequenceNumber++);

                request = currentSpecification.CreateMessage(MessageType.Request, "MSG_PROMPT", msgPromptParameters);
                response = currentProtocol.SendMessageAndWait(request);

                if(response == null || response.ErrorStatus != MMPSystemInquiryReturnCodes.Successful.ToString())
                {
                    return null;
                }
            }

            // Blocks until the protocol returns a reply or null.
            return currentProtocol.SendMessageAndWait(message);
        }

        private enum LexiconText
        {
            [LexiconDescription(5299, "No valid customer search parameters passed.")]
            NoCustomerParameters,
            [LexiconDescription(5311, "Part not on file.")]
            PartNotOnFile,
            [LexiconDescription(6345, "MMP connection cannot be established.")]
            MMPSpecificationMissing,
        }

        /// <summary>
        /// Finds the lexicon description attached to the member of enumType named enumName. A name
        /// with no such member gives the generic unknown-code text followed by the raw name.
        /// </summary>
        private string getLexDescription(Type enumType, string enumName)
        {
            LexiconDescriptionAttribute desc = LexiconDescriptionAttribute.GetLexiconDescriptionAttribute(enumName, enumType);

            if (desc != null)
            {
                return desc.Description;
            }
            else
            {
                return LexiconDescriptionAttribute.GetLexiconizedDescription(UnknownReturnCode.DieToUnknownErrorOccuringAtUnknownReturnCode) + enumName;
            }
        }

        /// <summary>
        /// Turns a HEADER_REC from Microcat into customer data and order action data, hands them to
        /// the start-new-order callback and answers with a HEADER_REC response carrying the
        /// outcome.
        /// </summary>
        private IMMPMessage processHeaderReceiveMessage(IMMPMessage message, MessageHandledEventArgs handledEventArgs)
        {
            MessageField[] fields = message.Fields;
            string[] ignoreCols = Enum.GetNames(typeof(CustomerResultTableColumns));
            // The table is built from CustomerResultTableColumns, so its columns match the names
            // copied below.
            DataTable returnTable = MmpHelpers.BuildReturnTable(typeof(CustomerResultTableColumns));

            DataRow row = returnTable.NewRow();
            foreach (string n in ignoreCols)
            {
                MessageField field = MessageUtils.GetField(fields, n);
                if (field != null)
                    row[n] = field.Value;
            }
            returnTable.Rows.Add(row);

            // ordernumber, pickingslipnumber and ordertype are dereferenced below without a check,
            // so these fields must be present; action and actiontext are optional.
            MessageField orderNumber = MessageUtils.GetField(message, "ordernumber");
            MessageField pickingSlipNumber = MessageUtils.GetField(message, "pickingslipnumber");
            MessageField orderType = MessageUtils.GetField(message, "ordertype");
            MessageField action = MessageUtils.GetField(message, "action");
            MessageField actionText = MessageUtils.GetField(message, "actiontext");

            OrderActionData actTypeData;
            if (action != null && actionText != null)
            {
                // Numeric fields arrive as double and are cast to int, for example 2.0 becomes 2.
                // The order type is resolved against the collection built in the constructor.
                actTypeData = new OrderActionData(orderNumber.Value.ToString(), pickingSlipNumber.Value.ToString(), dmsOrderTypes.FindByValue((int)(double)orderType.Value), (StartNewOrderActionCode)(int)(double)action.Value, actionText.Value.ToString());
            }
            else
            {
                // Without both action fields the action code is 0 and the text is empty.
                actTypeData = new OrderActionData(orderNumber.Value.ToString(), pickingSlipNumber.Value.ToString(), dmsOrderTypes.FindByValue((int)(double)orderType.Value), 0, "");
            }


            IntegrationResult callBackResult = null;

            if (startNewOrderCallback != null)
            {
                callBackResult = startNewOrderCallback(returnTable, actTypeData, handledEventArgs);
            }

            ReceiveHeaderReturnCodes headerResult;
            // Only a Successful callback result answers NoErrors. Failed is logged and answers
            // DealCaption, as does any other code or a null result.
            if (callBackResult != null)
            {
                switch (callBackResult.Code)
                {
                    case IntegrationReturnCodes.Successful:
                        {
                            headerResult = ReceiveHeaderReturnCodes.NoErrors;
                            break;
                        }
                    case IntegrationReturnCodes.Failed:
                        {
                            //write to trace
                            Log.Warn.Write("Unable to process HEADER_RECEIVE message. " + callBackResult.Description);
                            headerResult = ReceiveHeaderReturnCodes.DealCaption;
                            break;
                        }
                    default:
                        {
                            headerResult = ReceiveHeaderReturnCodes.DealCaption;
                            break;
                        }
                }
            }
            else
            {
                Log.Warn.Write("Unable to process HEADER_RECEIVE message. Start new order callback returned null.");
                headerResult = ReceiveHeaderReturnCodes.DealCaption;
            }

            Hashtable outgoingParameters = new Hashtable();
            
            // The status is sent as the enum member's name, and the reply reuses the incoming
            // transaction number so the host can pair it with its request.
            outgoingParameters.Add("errorstatus", headerResult.ToString());
            outgoingParameters.Add("transactionnumber", message.TransactionNumber);

            IMMPMessage newEnvelope = currentSpecification.CreateMessage(MessageType.Response, "HEADER_REC", outgoingParameters);
            newEnvelope.TransactionNumber = message.TransactionNumber;

            return newEnvelope;
        }

        /// <summary>
        /// Shows a question from the host through the user-request callback and returns its answer
        /// as the USER_REQUEST response. The callback is called directly, so Activate must have
        /// supplied one.
        /// </summary>
        private IMMPMessage processUserRequestMessage(IMMPMessage message, MessageHandledEventArgs handledEventArgs)
        {
            // Doubles from the message are cast to int, for example an informationlength of 30.0
            // gives 30.
            int question = (int)(double)MessageUtils.GetField(message, "question").Value;
            MessageField questionTitle = MessageUtils.GetField(message, "questiontitle");
            MessageField[] questionResponses = (MessageField[])MessageUtils.GetField(message, "questionresponse").Value;
            int informationLength = (int)(double)MessageUtils.GetField(message, "informationlength").Value;

            string title = (string)questionTitle.Value;
			// Exactly the first four entries of questionresponse are read, so the field must hold
			// at least four.
			string[] responses = new string[] { (string)questionResponses[0].Value, (string)questionResponses[1].Value, (string)questionResponses[2].Value, (string)questionResponses[3].Value };
            UserRequestEventArgs userRequest = new UserRequestEventArgs(question, title, responses);

            IntegrationResult result = userRequestCallback(userRequest);
            // Whether the message counts as handled is decided by the callback through the event
            // args.
            handledEventArgs.Handled = userRequest.Handled;
            string resultDescription = result.Description;

            // The answer is cut to the host's limit: a 40-character answer with limit 30 keeps the
            // first 30. A null description compares as false and is sent as null.
            if(resultDescription?.Length > informationLength)
            {
                resultDescription = resultDescription.Substring(0, informationLength);
            }

            Hashtable parameters = new Hashtable();
            // The response always reports Successful; the user's choice travels only in
            // "userresponse".
            parameters.Add("errorstatus", IntegrationReturnCodes.Successful.ToString());
            parameters.Add("userresponse", resultDescription);
            parameters.Add("transactionnumber", message.TransactionNumber);

            IMMPMessage outgoingMessage = currentSpecification.CreateMessage(MessageType.Response, "USER_REQUEST", parameters);
            outgoingMessage.TransactionNumber = message.TransactionNumber;

            return outgoingMessage;
        }

        /// <summary>
        /// Used when the specification has no CUSTOMER_ENQ verb. An account number takes precedence
        /// over a name, and phone numbers are not searched here.
        /// </summary>
        private IMMPMessage createCustomerMessage_CUSTOMER_PAR_ACCVerb(Hashtable parameters)
        {
            // Get the message type.
            string verb = "";
            string customerName = "";
            string actNo = "";
            // Both search fields are always sent; the one not chosen stays an empty string.
            if(parameters[CustomerSearchFields.AccountNumber] != null)
            {
                verb = "CUSTENQ_ACC";
                actNo = (string)parameters[CustomerSearchFields.AccountNumber];
            }
            else if(parameters[CustomerSearchFields.Name] != null)
            {
                verb = "CUSTENQ_PAR";
                customerName = (string)parameters[CustomerSearchFields.Name];
            }
            else
            {
                // With neither an account number nor a name the method throws a lexicon message.
                // The Ensure wrapper in CustomerInquiry turns it into an error result.
                throw new Exception(LexiconDescriptionAttribute.GetLexiconizedDescription(LexiconText.NoCustomerParameters));
            }

            // Get the MMP specific parameters.
            Hashtable messageParameters = new Hashtable();
            messageParameters.Add("maximumrecordstoreturn", settings.MmpSettings[0].InquiryResultsLimit);
            messageParameters.Add("customername", customerName);
            messageParameters.Add("customeraccountnumber", actNo);

            if (!messageParameters.Contains("transactionnumber"))
            {
                messageParameters.Add("transactionnumber", sequenceNumber++);
            }

            return currentSpecification.CreateMessage(MessageType.Request, verb, messageParameters);
        }

        /// <summary>
        /// Maps the first search value present to an inquiry type: account number 0, name 1, phone
        /// number 2. An account number wins when several are given.
        /// </summary>
        private IMMPMessage createCustomerMessage_CUSTOMER_ENQVerb(Hashtable parameters)
        {
            // Get the message type.
            double inquiryType;
            string inquiryText;
            if (parameters[CustomerSearchFields.AccountNumber] != null)
            {
                inquiryType = 0;
                inquiryText = (string)parameters[CustomerSearchFields.AccountNumber];
            }
            else if(parameters[CustomerSearchFields.Name] != null)
            {
                inquiryType = 1;
                inquiryText = (string)parameters[CustomerSearchFields.Name];
            }
            else if(parameters[CustomerSearchFields.PhoneNumber] != null)
            {
                inquiryType = 2;
                inquiryText = (string)parameters[CustomerSearchFields.PhoneNumber];
            }
            else
            {
                throw new Exception(LexiconDescriptionAttribute.GetLexiconizedDescription(LexiconText.NoCustomerParameters));
            }
            
            // Get the MMP specific parameters.
            Hashtable messageParameters = new Hashtable();
            messageParameters.Add("maximumrecordstoreturn", settings.MmpSettings[0].InquiryResultsLimit);
            // Stored as double, the same numeric type the shared transaction counter uses.
            messageParameters.Add("inquirytype", inquiryType);
            messageParameters.Add("inquirytext", inquiryText);

            if (!messageParameters.Contains("transactionnumber"))
            {
                messageParameters.Add("transactionnumber", sequenceNumber++);
            }

            return currentSpecification.CreateMessage(MessageType.Request, "CUSTOMER_ENQ", messageParameters);
        }

        /// <summary>
        /// Dispatches host-initiated Microcat messages by verb. Any verb other than HEADER_REC and
        /// USER_REQUEST returns null, so no response is produced.
        /// </summary>
        private IMMPMessage messageHandler_HostInitiatedMessage(IMMPMessage message, MessageHandledEventArgs handledEventArgs)
        {
            MMPLog.Log(MMPLogType.EnterMethod, string.Empty, message);
            
            IMMPMessage returnMessage = null;

            try
            {
                switch (message.Verb)
                {
                    case "HEADER_REC":
                        {
                            returnMessage = processHeaderReceiveMessage(message, handledEventArgs);
                            break;
                        }
                    case "USER_REQUEST":
                        {
                            returnMessage = processUserRequestMessage(message, handledEventArgs);
                            break;
                        }
                }

                return returnMessage;
            }
            finally
            {
                MMPLog.Log(MMPLogType.ExitMethod, string.Empty, returnMessage);
            }
        }
        /// <summary>
        /// Keeps the logon flag and the status callback in step with transport events; other events
        /// are ignored.
        /// </summary>
        private void currentProtocol_ProtocolEvent(ProtocolEvents protocolEvent, string message)
        {
            switch (protocolEvent)
            {
                case ProtocolEvents.Disconnected:
                    // A dropped link also ends the logon, so later operations get NotConnected
                    // until LogOn succeeds again.
                    isLoggedOn = false;
                    if (connectionStatusCallback != null)
                    {
                        connectionStatusCallback(CurrentConnectionStatus.Disconnected, MmpMessages.RetrieveFromXmlProgram, string.Empty);
                    }
                    break;
                case ProtocolEvents.Connected:
                    // A new connection sets the logon flag without a USR_LOGON exchange, and both
                    // protocol kinds report Connected.
                    isLoggedOn = true;
                    if (connectionStatusCallback != null)
                    {
                        CurrentConnectionStatus connectionType = CurrentConnectionStatus.Connected;

                        if (currentProtocol is FileTransferProtocol)
                        {
                            connectionType = CurrentConnectionStatus.Connected;
                        }

                        connectionStatusCallback(connectionType, MmpMessages.RetrieveFromXmlProgram, string.Empty);
                    }
                    break;
            }
        }
    }
}
