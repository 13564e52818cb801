/*
 * Maps each ErrorReason to an ErrorCode and a message template, and builds ErrorMessage objects
 * from either a reason with format arguments or an explicit code and text.
 */
using System.Collections.ObjectModel;
using System.Collections.Generic;

namespace Belrera.DMSIntegration.DMSiStompMessaging.Processor
{
    public static class Errors
    {
        /// <summary>
        /// Reasons missing from the table give DMSiRuntimeException with "Unknown error". With no
        /// format arguments the template is returned unformatted, so any "{0}" stays literal.
        /// Otherwise it is filled, e.g. DMSiConnectionNotFound with "abc" gives "Connection not
        /// found. Connection id: 'abc'.".
        /// </summary>
        public static (ErrorCode errorCode, string message) Map(ErrorReason reason, params object[] formatObjects)
        {
            if (!_map.TryGetValue(reason, out var errorInfoFormat))
            {
                return (ErrorCode.DMSiRuntimeException, string.Format("Unknown error"));
            }

            if (formatObjects == null || formatObjects.Length == 0)
            {
                return errorInfoFormat;
            }

            return (errorInfoFormat.errorCode, string.Format(errorInfoFormat.message, formatObjects));
        }

        /// <summary>
        /// The doubled braces inside the interpolated strings leave a literal "{0}" placeholder for
        /// string.Format in Map.
        /// </summary>
        static readonly ReadOnlyDictionary<ErrorReason, (ErrorCode errorCode, string message)> _map
            = new ReadOnlyDictionary<ErrorReason, (ErrorCode errorCode, string message)>(new Dictionary<ErrorReason, (ErrorCode errorCode, string message)>()
            {
                [ErrorReason.DMSiConnectionNotFound] = (ErrorCode.DMSiConnectionNotExist, $"Connection not found. Connection id: '{{0}}'."),
                [ErrorReason.DMSiMessageHandlingError] = (ErrorCode.DMSiRuntimeException, $"Error in handling message: {{0}}"),
                [ErrorReason.DMSiNoConnection] = (ErrorCode.DMSiNoConnectionConfigured, $"No connections configured in the DMSi"),
                [ErrorReason.DMSiConnectionIsNotWebSocket] = (ErrorCode.DMSiConnectionNotExist, $"Connection's protocol is not WebSocket. Connection id: '{{0}}'."),
                [ErrorReason.UnsupportedContentEncoding] = (ErrorCode.UnsupportedContentEncoding, $"Encoding '{{0}}' not supported.")

            });
    }

    public class ErrorMessage
    {
        public ErrorCode errorCode { get; private set; }
        public string error { get; private set; }
        public string details { get; private set; }

        public ErrorMessage(ErrorCode code, string message, string details = null)
        {
            errorCode = code;
            error = message;
            this.details = details;
        }

        /// <summary>
        /// details stays null on this path; only the explicit-code constructor sets it.
        /// </summary>
        public ErrorMessage(ErrorReason reason, params object[] formatObject)
        {
            var (errorCode, error) = Errors.Map(reason, formatObject);
            this.errorCode = errorCode;
            this.error = error;
        }

        /// <summary>
        /// Lets callers unpack an error as (code, error, details).
        /// </summary>
        public void Deconstruct(out ErrorCode errorCode, out string error, out string details)
        {
            errorCode = this.errorCode;
            error = this.error;
            details = this.details;
        }
    }
}
