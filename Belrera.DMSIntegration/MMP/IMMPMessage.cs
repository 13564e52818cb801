using System;
using System.Collections;

namespace Belrera.DMSIntegration.MMP
{
    /// <summary>
    /// Used to describe an MMP message.
    /// </summary>
    public interface IMMPMessage
    {
        /// <summary>
        /// Name of the message.
        /// </summary>
        string Name
        {
            get;
        }

        /// <summary>
        /// Specifies the id of the message as per the MMP specification.
        /// </summary>
        string Verb
        {
            // For messages built by Specification.CreateMessage, this is the verb that was asked
            // for, even when the template's verb attribute is a "@@rule#" reference.
            get;
        }

        /// <summary>
        /// The date and time the message was created.
        /// </summary>
        DateTime CreationDate
        {
            get;
        }

        /// <summary>
        /// Specifies if the message requires a system inquiry response.
        /// </summary>
        bool SystemInquiryRequired
        {
            // CreateMessage takes this from the template's systeminquiryrequired attribute, and an
            // absent attribute means false.
            get;
        }

        /// <summary>
        /// The sequential transaction number of the message.
        /// </summary>
        double TransactionNumber
        {
            get;
            set;
        }

        /// <summary>
        /// Specifies the error status of a message (which is provided in the response to the request).
        /// </summary>
        string ErrorStatus
        {
            get;
            set;
        }

        /// <summary>
        /// Collection of parameters passed to MMP rules
        /// </summary>
        Hashtable Parameters
        {
            get;
        }

        /// <summary>
        /// Gets a particular field from the message
        /// </summary>
        MessageField this[string fieldName]
        {
            get;
        }

        /// <summary>
        /// A collection of MessageField objects that represent each field of the message.
        /// </summary>
        MessageField[] Fields
        {
            get;
        }

        /// <summary>
        /// Returns a string representation of the message.
        /// </summary>
        /// <returns>A string representation of the message.</returns>
        string ToString();
    }
}
