using System;
using System.Xml;
using System.Text;
using System.Collections;
using Belrera.Common;
using Belrera.DMSIntegration.Data;

namespace Belrera.DMSIntegration.MMP
{
	/// <summary>
	/// A collection of utility methods associated with XML handling
	/// </summary>
	public class XmlUtils
	{
		/// <summary>
		/// Return the element of parent that matches the childElementQuery string.
		/// </summary>
		/// <param name="parent">The parent Xml Element whose children to query.</param>
		/// <param name="childElementQuery">An XPath string to query the Child elements.</param>
		/// <returns>An XmlElement that matches the child Element Query.</returns>
		public static XmlElement GetChildElement(XmlElement parent, string childElementQuery)
		{
			XmlElement childElement = null;

			MMPLog.Log(MMPLogType.EnterMethod, string.Empty, new object[] { parent, childElementQuery } );
			try
			{
				// SelectSingleNode returns the first match in document order. A match that is not
				// an element, such as an attribute or text node, gives null.
				XmlNode result = parent.SelectSingleNode(childElementQuery);
				if (result != null && result is XmlElement)
				{
					childElement = (XmlElement)result;
				}
				return childElement;
			}
			finally
			{
                MMPLog.Log(MMPLogType.ExitMethod, string.Empty, new object[] { childElement });
			}
		}

		/// <summary>
		/// Return the Xml attribute of parent's child element that matches the childElementQuery string.
		/// </summary>
		/// <param name="parent">The parent Xml Element whose child element attributes to query.</param>
		/// <param name="childElementQuery">An XPath string to query the Child element.</param>
		/// <param name="attributeName">An Xml attribute name to query the child element's attributes.</param>
		/// <returns>The Xml attribute of parent's child element that matches the childElementQuery string.</returns>
		public static string GetChildElementAttribute(XmlElement parent, string childElementQuery, string attributeName)
		{
			string rv = string.Empty;
			MMPLog.Log(MMPLogType.EnterMethod, string.Empty, new object[] { parent, childElementQuery });
			try
			{
				// Matching works as in GetChildElement, and when no element is found the result is
				// string.Empty.
				XmlNode result = parent.SelectSingleNode(childElementQuery);
				if (result != null && result is XmlElement)
				{
					rv = GetAttribute((XmlElement)result, attributeName);
				}
				return rv;
			}
			finally
			{
				MMPLog.Log(MMPLogType.ExitMethod, string.Empty, new object[] { rv });
			}
		}

		/// <summary>
		/// If value of an Xml attribute of element = rule_id(id), use the rule to decide value and assign the resulting value to the attribute.
		/// </summary>
		/// <param name="specification">Xml specification to retrieve element rule from.</param>
		/// <param name="parameters">Parameters to be passed into the rule to decide a value.</param>
		/// <param name="element">The element of specification to find the Xml attribute.</param>
		/// <param name="attributeName">The name of the Xml attribute to resolve.</param>
		/// <returns>The decided value of the Xml attribute, attributeName. Or, the existing value of Xml attribute, attributeName.</returns>
		public static string ResolveAttribute(Specification specification, Hashtable parameters, XmlElement element, string attributeName)
		{
			string rv = string.Empty;
			MMPLog.Log(MMPLogType.EnterMethod, string.Empty, new object[] { specification, parameters, element, attributeName });
			try
			{
				rv = GetAttribute(element, attributeName);

				// Found some rules to process
				if (rv != null)
				{
					// For example, name="@@rule#7" is replaced by ProcessRule("7", parameters). A
					// rule with no applicable result yields string.Empty rather than the "@@rule#"
					// text. Any other value is returned unchanged.
					if (rv.StartsWith("@@rule#"))
					{
                        string resolvedAttr = specification.Rules.ProcessRule(rv.Substring("@@rule#".Length), parameters);
						if (resolvedAttr != null)
						{
							rv = resolvedAttr;
						}
					}
				}
				else
				{
					rv = string.Empty;
				}
				return rv;
			}
			finally
			{
				MMPLog.Log(MMPLogType.ExitMethod, string.Empty, new object[] { rv });
			}
		}

		/// <summary>
		/// Return the value of the element's attribute matching the attributeName.
		/// </summary>
		/// <param name="element">The element whose attributes to query.</param>
		/// <param name="attributeName">The attribute name to be queried.</param>
		/// <returns>The value of the element's attribute matching attributeName.</returns>
		public static string GetAttribute(XmlElement element, string attributeName)
		{
			// An absent attribute returns string.Empty, so callers cannot tell an absent attribute
			// from an empty one.
			string rv = string.Empty;
			MMPLog.Log(MMPLogType.EnterMethod, string.Empty, new object[] { element, attributeName });
			try
			{
				XmlAttribute attr = element.Attributes[attributeName];
				if (attr != null)
				{
					rv = attr.Value;
				}
				return rv;
			}
			finally
			{
				MMPLog.Log(MMPLogType.ExitMethod, string.Empty, new object[] { rv });
			}
		}

		/// <summary>
		/// Return the Xml processing instruction for inclusion in the MMP messages.
		/// </summary>
		/// <param name="quoteChar">Either ' or " to be wrapped around the version and encoding value.</param>
		/// <param name="encoding">Specify what encoding want to use to process the Xml.</param>
		/// <returns></returns>
		public static string GetEncodingXmlProcessingInstruction(string quoteChar, Encoding encoding)
		{
			// Returns only the pseudo-attributes, without "<?xml" and "?>". With quoteChar "\""
			// and UTF-8 this gives version="1.0" encoding="utf-8".
			return string.Format("version={0}1.0{0} encoding={0}{1}{0}", quoteChar, encoding.WebName);
		}

        /// <summary>
        /// Finds the first complete &lt;message&gt; element by byte matching, without parsing XML.
        /// On success, start and length hold its byte span; otherwise they keep the values passed
        /// in. Markers are encoded with the given encoding, so multi-byte encodings also match.
        /// </summary>
        public static bool BufferContainsMessage(Encoding encoding, ByteBuffer buffer, ref int start, ref int length)
        {
            bool containsMessage = false;
            Log.Info.In(buffer);
            try
            {
                byte[] closeTag = encoding.GetBytes(">");
                byte[] openTag = encoding.GetBytes(String.Format("<{0}", "message"));
                byte[] closeFullElement = encoding.GetBytes("/>");
                byte[] closingTag = encoding.GetBytes(String.Format("</{0}", "message"));

                int indexStart = buffer.IndexOf(openTag);
                if (indexStart != -1)
                {
                    bool foundFinish = false;
                    int indexFinish = buffer.IndexOf(closeTag, indexStart + openTag.Length);
                    if (indexFinish != -1)
                    {
                        // Compares the closeFullElement-sized bytes ending at that ">" with "/>"
                        // to detect a self-closing element.
                        if (byteArraysAreEqual(buffer.GetBytes(indexFinish - closeTag.Length, closeFullElement.Length), closeFullElement))
                        {
                            // single element xml message, e.g. <message verb="%VEHICLE_ENQ"/>
                            start = indexStart;
                            // For example, xx<message verb="A"/> gives indexStart 2 and ">" at 20,
                            // so length = 20 - 2 + 1 = 19.
                            length = indexFinish - indexStart + closeTag.Length;
                            containsMessage = true;
                            foundFinish = true;
                        }

                        if (!foundFinish)
                        {
                            // look for closing message tag
                            int indexFinishTag = buffer.IndexOf(closingTag, indexFinish + closeTag.Length);
                            if (indexFinishTag != -1)
                            {
                                // look for close tag after closing message
                                int indexClose = buffer.IndexOf(closeTag, indexFinishTag + closingTag.Length);
                                if (indexClose != -1)
                                {
                                    start = indexStart;
                                    // The span ends after the ">" of the first "</message" found,
                                    // so it includes the end tag.
                                    length = indexClose - indexStart + closeTag.Length;
                                    containsMessage = true;
                                }
                            }
                        }
                    }
                }

                // A processing instruction can precede the message only when the message does not
                // start at byte 0.
                if (containsMessage && indexStart > 0)
                {
                    // maybe we've got some garbage in the buffer ahead of the message
                    int indexForProcessingInstruction;
                    // Repeats so that several processing instructions in a row are all included.
                    // Each pass moves start strictly backwards, and at start 0 the search window
                    // is too short to match, so the loop ends.
                    while (checkForProcessingInstruction(encoding, buffer, start, out indexForProcessingInstruction))
                    {
                        // Grows length by the distance moved so the end of the span stays fixed.
                        // For <?xml version="1.0"?><message/>, the message starts at 21 and the
                        // instruction at 0, so start becomes 0 and length grows by 21.
                        length += (start - indexForProcessingInstruction);
                        start = indexForProcessingInstruction;
                    }
                }

                return containsMessage;
            }
            finally
            {
                Log.Info.Out(String.Format("result={0}, start={1},  length={2}", containsMessage, start, length));
            }
        }

        /// <summary>
        /// Scans backwards from just before start for "?&gt;" and then "&lt;?". It stops at "&lt;/"
        /// or "/&gt;", so an instruction before an earlier element is not claimed. Bytes between
        /// "?&gt;" and the message, such as whitespace, end up inside the span.
        /// </summary>
        private static bool checkForProcessingInstruction(Encoding encoding, ByteBuffer buffer, int start, out int startProcessingInstruction)
        {
            byte[] closeFullElement = encoding.GetBytes("/>");
            byte[] lessThanForwardSlash = encoding.GetBytes("</");
            byte[] pintroProcessingInstruction = encoding.GetBytes("<?");
            byte[] pintroClose = encoding.GetBytes("?>");

            // don't forget to checkin the entire buffer, not just post start, 
            // because the next packet may be behind this message and we don't want to 
            // repeat this operation on the very next call to this method
            byte[] search = buffer.GetBytes(0, (start + 1));
            bool foundProcessingInstruction = false;
            bool foundMatch = false;
            startProcessingInstruction = -1;
            // The window is pintroClose.Length bytes, so each marker matches only if it encodes to
            // that same length. With a single-byte encoding, the first window covers start - 2 and
            // start - 1.
            for (int loop = search.Length - pintroClose.Length - 1; loop >= 0; loop--)
            {
                byte[] check = new byte[pintroClose.Length];
                Array.Copy(search, loop, check, 0, pintroClose.Length);
                if (byteArraysAreEqual(check, lessThanForwardSlash) ||
                    byteArraysAreEqual(check, closeFullElement))
                {
                    break;
                }
                // A "<?" met before any "?>" is ignored; only a "?>" with a "<?" further back
                // counts.
                if (!foundProcessingInstruction && byteArraysAreEqual(check, pintroClose))
                {
                    foundProcessingInstruction = true;
                    continue;
                }
                if (foundProcessingInstruction && byteArraysAreEqual(check, pintroProcessingInstruction))
                {
                    foundMatch = true;
                    startProcessingInstruction = loop;
                    break;
                }
            }
            return foundMatch && foundProcessingInstruction;
        }

        /// <summary>
        /// Two nulls are equal; one null or differing lengths are unequal; otherwise the arrays are
        /// compared byte by byte.
        /// </summary>
        private static bool byteArraysAreEqual(byte[] value, byte[] comparisonValue)
        {
            // check array object references
            if (value == null && comparisonValue == null) return true;
            if (value == null && comparisonValue != null) return false;
            if (value != null && comparisonValue == null) return false;
            if (value.Length != comparisonValue.Length) return false;
            for (int i = 0; i < value.Length; i++)
            {
                if (value[i] != comparisonValue[i])
                {
                    return false;
                }
            }
            return true;
        }
	}
}
