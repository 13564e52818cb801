/*
 * Splits a TCP client's byte stream into null-terminated XML messages and dispatches them.
 * BufferContainsMessage marks each span up to and including the first zero byte. Text handed to
 * ProcessServerMessage is parsed on a new thread, with DTDs ignored and no resolver. A
 * policy-file-request root is answered with the policy resource; any other root is passed as a
 * navigator, with its name, to the virtual overload for subclasses. Outgoing navigators are
 * serialized with a trailing null terminator.
 */
using System;
using System.Xml;
using System.Xml.XPath;
using System.IO;
using System.Diagnostics;
using System.Threading;

using Belrera.DMSIntegration.XmlSockets.Properties;
using Belrera.Common;

namespace Belrera.DMSIntegration.XmlSockets
{
	/// <summary>
	/// Handles an indivudal XmlSocket client connection.  Each complete null-terminated message received from the client is parsed
	/// on its own thread and handed to the virtual ProcessServerMessage function.
	/// </summary>
	public class XmlSocketClientHandler : Belrera.Common.Communications.TCPMessagingServerClientHandler
	{
		protected const string policyMessageElement = "policy-file-request";
		protected const string endDelimiter = "\0";

		public XmlSocketClientHandler( ProcessMessageHandler processMessage, ClientDisconnectedHandler clientDisconnected, System.Text.Encoding encoding, string startdelimiter, string fielddelimiter, string enddelimiter, int clientIndex)
			:base(processMessage, clientDisconnected, encoding, startdelimiter, fielddelimiter, enddelimiter, clientIndex)
		{
		}

		protected override bool BufferContainsMessage(ByteBuffer buffer, ref int start, ref int length)
		{
			bool retValue;

			// new byte[1] is a single zero byte, so this finds the first null terminator; e.g. a
			// zero at index 5 gives start 0 and length 6, the terminator included.
			int endOfMessageLocation = buffer.IndexOf(new byte[1]);
			if (endOfMessageLocation != -1)
			{
				retValue = true;
				start = 0;
				length = endOfMessageLocation + 1;
			}
			else
			{
				retValue = false;
			}

			return retValue;
		}

		protected override void ProcessServerMessage(string message)
		{
			// Each message gets its own thread, so two messages from one client may be handled
			// concurrently and finish in any order.
			Thread processMessageThread = new Thread(new System.Threading.ParameterizedThreadStart(processMessage));
			processMessageThread.Name = "DMSi Processor";
			processMessageThread.Start(message);
		}

		private void processMessage(object messageObject)
		{
			string message = (string)messageObject;

			try
			{
				//load string into XPathdocument
				StringReader messageStringReader = new StringReader(message.TrimEnd('\0'));

				// DTDs are skipped and no resolver is set, so parsing does not fetch external
				// entities.
				XmlReaderSettings readerSettings = new XmlReaderSettings();
				readerSettings.DtdProcessing = DtdProcessing.Ignore;
				readerSettings.XmlResolver = null;

				XPathDocument messageObjectDocument = new XPathDocument(XmlReader.Create(messageStringReader, readerSettings));
				XPathNavigator Nav = messageObjectDocument.CreateNavigator();

				//Move to first child messageObject node, advance to content
				Nav.MoveToFirstChild();

				//Check if its an <policy> message
				if (Nav.Name == policyMessageElement)
				{
					// The policy reply gets the null terminator appended so the client can frame
					// it like any other message.
					base.SendMessage(Resources.policy + endDelimiter);
					System.Diagnostics.Trace.WriteLine(DateTime.Now.ToString("hh:mm:ss.ffffff") + ": retrieved policy");
				}
				else
				{
					ProcessServerMessage(Nav, Nav.Name);
				}
			}
			catch (Exception e)
			{
				// Any parse or handler failure is logged with the raw message text and ends the
				// thread; nothing is sent back.
				Belrera.Common.Log.Error.Exception("Message: " + message, e);
			}
		}

		/// <summary>
		/// Empty hook for subclasses; it runs on the per-message thread, not the receiving thread.
		/// </summary>
		protected virtual void ProcessServerMessage(XPathNavigator message, string messageRootNodeName)
		{

		}

		protected override bool MessageIsResponse(string requestMessage, string responseMessage)
		{
			// Always false, so this override never matches a received message to a request.
			return false;
		}

		public XPathNavigator SendDmsInitiatedMessageAndWait(XPathNavigator message)
		{
			string messageString = XPathNavigatorHelper.NavigatorToString(message, endDelimiter);
			string response = base.SendMessageAndWait(messageString);

			XPathNavigator returnMessage;
			// A null response from the base wait is returned as null rather than parsed.
			if (response != null)
				returnMessage = XPathNavigatorHelper.StringToNavigator(response);
			else
				returnMessage = null;

			return returnMessage;
		}


		public bool SendDmsInitiatedMessage(XPathNavigator message)
		{
			return SendMessage(message);
		}

		public bool SendMessage(XPathNavigator message)
		{
			string messageString = XPathNavigatorHelper.NavigatorToString(message, endDelimiter);
			base.SendMessage(messageString);

			// Returns true whatever the outcome of the base send.
			return true;
		}

		protected override void InstrumentationWrite(string message)
		{
			Belrera.Common.Log.Debug.Write(message);
		}
	}
}
