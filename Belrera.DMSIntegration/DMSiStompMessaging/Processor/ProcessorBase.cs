using System;
using System.Net;
using System.Text;
using Belrera.Common;
using Belrera.DMSIntegration.Core;
using Belrera.DMSIntegration.DMSiStompMessaging.Connectivity;
using Belrera.DMSIntegration.DMSiStompMessaging.Messages;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Stomp.Net;

namespace Belrera.DMSIntegration.DMSiStompMessaging.Processor
{
    /// <summary>
    /// One message received from the broker. Its JSON body names the sending client ("from") and the
    /// DMSi connection ("dmsiConnection"). Process answers on the client's reply channel
    /// (/app/send/&lt;from&gt;) with a JSON body of OutGoingMessageType, or with the error-code and error
    /// headers when the message cannot be handled.
    /// </summary>
    public abstract class ProcessorBase
    {
        private const string CorrelationIdHeader = "correlation-id";
        private const string ContentEncoding = "UTF-8";

        protected readonly string _fromClientId;
        protected readonly string _connectionId;
        protected readonly JObject _message;
        protected readonly IBytesMessage _stompMessage;

        protected ProcessorBase(string responseMessageType, IBytesMessage stompMessage, JObject message)
        {
            OutGoingMessageType = responseMessageType;
            _stompMessage = stompMessage;
            _message = message;

            // The lane key of MessageExecutionPool, so never null.
            _fromClientId = message[StompMessageDefinitions.FromClientField]?.Value<string>() ?? string.Empty;
            _connectionId = message[StompMessageDefinitions.ConnectionIdField]?.Value<string>();

            // Before the derived constructors run: AppManager creates apps only for clients in the pool.
            DMSiClientPool.Instance.GetOrCreateClient(_fromClientId);
        }

        public string FromClientId => _fromClientId;

        public string Message => _message.ToString(Formatting.None);

        public virtual bool IsRequestMessage => true;

        public string OutGoingMessageType { get; }

        /// <summary>
        /// Sends the response content, if there is any, or the error that stopped the message.
        /// </summary>
        public void Process()
        {
            try
            {
                if (CannotProceed(out var errorMessage))
                {
                    SendMessage(CreateErrorMessage(errorMessage));
                    return;
                }

                var content = GetResponseMessageContent();
                if (content != null)
                {
                    SendMessage(CreateStompMessage(OutGoingMessageType, _connectionId, GetResponseCorrelationId(), content));
                }
            }
            catch (Exception ex)
            {
                Log.Error.Exception(ex);
                SendMessage(CreateErrorMessage(new ErrorMessage(ErrorReason.DMSiMessageHandlingError, ex.Message)));
            }
        }

        protected abstract string GetResponseMessageContent();

        protected virtual bool CannotProceed(out ErrorMessage errorMessage)
        {
            errorMessage = null;
            return false;
        }

        /// <summary>
        /// The sender whose channel is /app/send/&lt;from&gt;.
        /// </summary>
        protected virtual StompSender GetSender()
        {
            return DMSiClientPool.Instance[_fromClientId] ?? new StompSender(_fromClientId);
        }

        protected IBytesMessage CreateStompMessage(string type, string connectionId, string correlationId, string content)
        {
            var body = new JObject
            {
                [StompMessageDefinitions.CommandTypeField] = type,
                [StompMessageDefinitions.FromClientField] = ClientConfig.key.ToString(),
                [StompMessageDefinitions.ConnectionIdField] = connectionId,
                [StompMessageDefinitions.ContentField] = content,
                [StompMessageDefinitions.ContentEncodingField] = ContentEncoding,
            };

            // Made without the session: while the link is down, StompSender queues it until it is back.
            var message = new global::Stomp.Net.Stomp.Commands.BytesMessage { Content = Encoding.UTF8.GetBytes(body.ToString(Formatting.None)) };
            if (correlationId != null)
            {
                message.Headers[CorrelationIdHeader] = correlationId;
            }

            return message;
        }

        /// <summary>
        /// The correlation id of the request, or else its message id.
        /// </summary>
        protected string GetResponseCorrelationId()
        {
            return _stompMessage.Headers.TryGetValue(CorrelationIdHeader, out var correlationId) ? correlationId : _stompMessage.StompMessageId;
        }

        protected void SendMessage(IBytesMessage message)
        {
            GetSender()?.SendMessage(message);
        }

        private IBytesMessage CreateErrorMessage(ErrorMessage errorMessage)
        {
            Log.Warn.Write($"Message from {_fromClientId} not handled: {(int)errorMessage.errorCode} {errorMessage.error}");

            var message = CreateStompMessage(OutGoingMessageType, _connectionId, GetResponseCorrelationId(), null);
            message.Headers[StompMessageDefinitions.ErrorCodeHeader] = ((int)errorMessage.errorCode).ToString();
            message.Headers[StompMessageDefinitions.ErrorMessageHeader] = errorMessage.error;
            return message;
        }

        /// <summary>
        /// A request for large content kept on the big-data server, sent with the same Authorization
        /// header as the web socket.
        /// </summary>
        protected static WebRequest CreateBigDataRequest(string url, string method)
        {
            var request = WebRequest.Create(url);
            request.Method = method;

            var token = ApplicationConfigSettings.ZENNETRAToken;
            if (token != null)
            {
                request.Headers[token.Name] = token.Value;
            }

            if (request is HttpWebRequest httpRequest)
            {
                httpRequest.UserAgent = UserAgentString.Value;
            }

            return request;
        }

        protected static Encoding GetEncodingFromResponse(WebResponse response)
        {
            var characterSet = (response as HttpWebResponse)?.CharacterSet;
            return string.IsNullOrEmpty(characterSet) ? Encoding.UTF8 : Encoding.GetEncoding(characterSet);
        }
    }
}
