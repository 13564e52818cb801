/*
 * Defines the pipeline shared by processors that carry a DMSi XML message inside a STOMP JSON
 * envelope. The constructor resolves the app's StompMessageHandler and loads the XML from a
 * content URL, the JSON content field (plain or base64) or a default callback. It then places a
 * navigator on the root element. A message without a status attribute is a request:
 * ProcessDmsMessage produces the reply and TransformDMSiMessage may adjust it before it is
 * serialized. A message with a status is a response from the client and gets no reply. SendMessage
 * sends later replies through the same transform hook.
 */
using System;
using System.IO;
using System.Text;
using System.Xml.XPath;
using Belrera.Common;
using Belrera.DMSIntegration.DMSiMessaging;
using Belrera.DMSIntegration.DMSiStompMessaging.Connectivity;
using Stomp.Net;
using Console = System.Console;
using Newtonsoft.Json.Linq;
using static Belrera.Common.Log;

namespace Belrera.DMSIntegration.DMSiStompMessaging.Processor
{
    public abstract class DMSiMessageHandlingProcessorBase : ProcessorBase, ISender
    {
        protected virtual StompMessageHandler DmsiHandler { get; private set; }
        protected readonly Func<string> _getDefaultContent;
        protected readonly string _requestMessageContent;

        protected readonly XPathNavigator _requestMessageContentXPath;

        private XPathNavigator _requestMessageStatusNode;

        /// <summary>
        /// Order matters: the handler is resolved first, then the content is loaded, parsed and
        /// positioned, and the status node is captured last. CreateDMSiHandler is virtual and runs
        /// during base construction, so an override sees subclass fields not yet initialized.
        /// </summary>
        public DMSiMessageHandlingProcessorBase(string responseMessageType, IBytesMessage stompMessage, JObject message, Func<string> getDefaultContent = null)
            : base(responseMessageType, stompMessage, message)
        {
            DmsiHandler = CreateDMSiHandler();
            _getDefaultContent = getDefaultContent;
            _requestMessageContent = GetDMSiMessageContent();
            _requestMessageContentXPath = XPathNavigatorHelper.StringToNavigator(_requestMessageContent);
            _requestMessageContentXPath.MoveToRoot();
            _requestMessageContentXPath.MoveToFirstChild();
            _requestMessageStatusNode = _requestMessageContentXPath.SelectSingleNode("@status");
        }

        /// <summary>
        /// A message is a request exactly when its root element has no status attribute.
        /// </summary>
        public override bool IsRequestMessage => _requestMessageStatusNode == null;

        /// <summary>
        /// Sealed so every processor follows the same request/response split. A null result means
        /// no reply is sent, both when the handler returns nothing and for every client response.
        /// </summary>
        protected sealed override string GetResponseMessageContent()
        {
            if (IsRequestMessage)
            {
                var dmsiMsgNav = ProcessDmsMessage(_requestMessageContent, _requestMessageContentXPath);
                if (dmsiMsgNav == null) return null;

                // The handler's result is moved to its root element so that transforms reading
                // attributes with "@..." see the message element.
                dmsiMsgNav.MoveToRoot();
                dmsiMsgNav.MoveToFirstChild();
                return XPathNavigatorHelper.NavigatorToString(TransformDMSiMessage(dmsiMsgNav));
            }

            ProcessResponseFromZENNETRAClient(_requestMessageContent, _requestMessageContentXPath, _requestMessageStatusNode?.Value);
            return null;
        }

        /// <summary>
        /// Delegates to the app's StompMessageHandler; the debug line logs the hash of the active
        /// DMS connection as eight hex digits.
        /// </summary>
        protected virtual XPathNavigator ProcessDmsMessage(string content, XPathNavigator contentXPath)
        {
            Debug.Write($"Processing DMS Message in {DmsiHandler.DmsManager?.ActiveConnection?.GetHashCode():X8}");
            return DmsiHandler.ProcessMessage(content);
        }

        /// <summary>
        /// Processors that do not override this cannot accept messages that carry a status and
        /// throw instead.
        /// </summary>
        protected virtual void ProcessResponseFromZENNETRAClient(string content, XPathNavigator contentXPath, string messageStatus)
        {
            throw new NotSupportedException();
        }


        protected virtual XPathNavigator TransformDMSiMessage(XPathNavigator dmsiMessage)
        {
            return dmsiMessage;
        }

        /// <summary>
        /// Accepts only the exact values null, "", "UTF-8" and "base64" in the "conentEncoding"
        /// field. The match is case-sensitive, so "utf-8" is rejected with
        /// UnsupportedContentEncoding.
        /// </summary>
        protected override bool CannotProceed(out ErrorMessage error)
        {
            var encoding = _message["conentEncoding"]?.Value<string>();
            switch (encoding)
            {
                case null:
                case "":
                case "UTF-8":
                case "base64":
                    error = null;
                    return false;
                default:
                    error = new ErrorMessage(ErrorReason.UnsupportedContentEncoding, encoding);
                    return true;
            }
        }

        #region Private methods

        /// <summary>
        /// Priority: a non-empty contentURL wins; otherwise the JSON content is used; if that is
        /// null or empty, the default-content callback is tried. With no callback the result is
        /// null.
        /// </summary>
        protected virtual string GetDMSiMessageContent()
        {
            var url = _message["contentURL"]?.Value<string>();
            if (!string.IsNullOrEmpty(url))
            {
                return GetDMSiMessageContentFromUrl(url);
            }

            return TryGetContentFromJsonMessage() ?? TryGetDefaultContent();
        }

        /// <summary>
        /// "base64" forces decoding; null, "" and "UTF-8" let TryDecodeBase64 guess from the
        /// content itself.
        /// </summary>
        private string TryGetContentFromJsonMessage()
        {
            var rawMessage = _message["content"]?.Value<string>();
            var encoding = _message["conentEncoding"]?.Value<string>();
            var forceBase64 = false;
            switch (encoding)
            {
                case null:
                case "":
                    break;
                case "UTF-8":
                    break;
                case "base64":
                    forceBase64 = true;
                    break;
                default:
                    throw new NotSupportedException($"The encoding '{encoding}' is not supported. This should not happen as it should be blocked in the CannotProceed function.");
            }

            var decodedMessage = TryDecodeBase64(rawMessage, forceBase64);

            Debug.Write("Decoded message content:\r\n" + rawMessage);

            // An empty decoded string becomes null, so GetDMSiMessageContent falls through to the
            // default content.
            return !string.IsNullOrEmpty(decodedMessage) ? decodedMessage : null;
        }

        private string TryGetDefaultContent()
            => _getDefaultContent?.Invoke();


        /// <summary>
        /// Decodes when forced and the text is non-null, or when no '&lt;' appears in the first 32
        /// characters. For example, "&lt;msg/&gt;" is returned as is, while "PG1zZz4=" has no
        /// '&lt;' and is decoded. A null message that is not forced is returned as null.
        /// </summary>
        private static string TryDecodeBase64(string rawMessage, bool forceEncoding)
        {
            try
            {
                return forceEncoding && rawMessage != null || rawMessage?.IndexOf('<', 0, Math.Min(32, rawMessage.Length)) < 0 ? Encoding.UTF8.GetString(Convert.FromBase64String(rawMessage)) : rawMessage;
            }
            catch (Exception ex)
            {
                // A forced decode that fails is logged and rethrown. An unforced guess that fails
                // only logs a warning and returns the raw text.
                if (forceEncoding)
                {
                    ((ILogger)Log.Error).Write($"Cannot perform base 64 decoding on message '{rawMessage}'.");
                    throw;
                }

                Warn.Write($"Cannot convert the following message from base64. Take the original message as JSON string.\r\n{rawMessage}\r\n{ex}");
                return rawMessage;
            }
        }

        /// <summary>
        /// Reads the whole response body with the encoding the response declares; the response is
        /// disposed when reading ends.
        /// </summary>
        protected static string GetDMSiMessageContentFromUrl(string url)
        {
            if (string.IsNullOrEmpty(url))
            {
                return null;
            }

            var request = CreateBigDataRequest(url, "GET");
            using (var response = request.GetResponse())
            {
                var encoding = GetEncodingFromResponse(response);

                var stream = response.GetResponseStream();

                var reader = new StreamReader(stream, encoding);
                return reader.ReadToEnd();
            }
        }

        /// <summary>
        /// Any failure while getting or creating the app is logged and turns into a null handler
        /// rather than stopping construction.
        /// </summary>
        protected virtual StompMessageHandler CreateDMSiHandler()
        {
            try
            {
                AppManager.Instance.GetOrCreateApp(_fromClientId, _connectionId, this, false, out var app);
                return app?.StompMessageHandler;
            }
            catch (Exception ex)
            {
                Log.Error.Exception(ex);
                return null;
            }
        }

        #endregion
        
        /// <summary>
        /// Sends a reply that the DMS side produces outside the request pipeline, repositioned and
        /// passed through TransformDMSiMessage like a normal reply. A null transform sends nothing
        /// but still returns true. Exceptions are logged and rethrown.
        /// </summary>
        public virtual bool SendMessage(XPathNavigator message)
        {
            Debug.Write("Start sending responding message.");
            try
            {
                message.MoveToRoot();
                message.MoveToFirstChild();
                var transformed = TransformDMSiMessage(message);
                if (transformed != null)
                {
                    // No target connection is given; the correlation id ties this reply to the
                    // request that created the processor.
                    var stompMessage = CreateStompMessage(
                        OutGoingMessageType,
                        null,
                        GetResponseCorrelationId(),
                        transformed.NavigatorToString());

                    SendMessage(stompMessage);
                }
                return true;
            }
            catch (Exception ex)
            {
                Log.Error.Exception(ex);
                throw;
            }
            finally
            {
                Debug.Write("End sending responding message.");
            }
        }


        /// <summary>
        /// Base processors have no target connection, so DMS-initiated sends are only available
        /// where a subclass overrides them.
        /// </summary>
        public virtual bool SendDmsInitiatedMessage(XPathNavigator request)
            => throw new NotSupportedException("This is not supported when there is no connection specified.");

        public virtual XPathNavigator SendDmsInitiatedMessageAndWait(XPathNavigator request)
            => throw new NotSupportedException("This is not supported when there is no connection specified.");
    }
}
