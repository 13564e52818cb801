/*
 * Exception for an unexpected HTTP response status; its message combines the status code, a
 * message and optional details.
 */
using System;
using System.Net;

namespace Belrera.DMSIntegration.WebServices
{
    public class HttpResponseStatusException : Exception
    {
        #region Methods
        /// <summary>
        /// Details are added on their own lines only when non-empty; null or empty details add
        /// nothing.
        /// </summary>
        public HttpResponseStatusException(HttpStatusCode statusCode, string message, string details = null) :
            base(string.Format("Wrong HTTP response's status {0}: {1}{2}", 
                statusCode, 
                message, 
                string.IsNullOrEmpty(details) ? string.Empty : $"\r\nDetails:\r\n{details}\r\n"))
        {
        }
        #endregion Methods
    }
}
