namespace Belrera.DMSIntegration.MMP
{
  using System;
  using System.Collections;
  using System.Collections.Generic;
  using System.Text;
  using System.Xml;
  using System.Xml.XPath;
  using System.IO;

  using Belrera.Common;
  using Belrera.DMSIntegration.Data;

  using Belrera.Common.Languages;

  /// <summary>
  /// Contains static methods used by ActiveMMP library entities
  /// to convert Messages to string format (dehydration), and
  /// to convert from string format to Messages (hydration).
  /// </summary>
  /// <remarks>
  /// <para><see cref="MessageUtils"/> is used by ActiveMMP library
  /// entities to convert Messages to string format (for transmission),
  /// and to convert from string format to Messages (to interpret
  /// a received string message).</para>
  /// <para><i>Hydration</i>, the process of converting a message
  /// from string format into a Message object, is managed by the 
  /// method <see cref="MessageUtils.Hydrate"/>. 
  /// <see cref="MessageUtils.Hydrate"/> takes four parameters:
  /// specification, parameters, messageType, and messageData.
  /// These parameters are used to create and fully populate 
  /// an <see cref="IMMPMessage"/> object. Then usage of the parameters
  /// follows:</para>
  /// <para><b>specification</b></para>
  /// <para>Contains a single specification record (not a collection),
  /// and is converted to an XmlDocument to allow xpath processing.
  /// This record is originally stored in a collection within MMPManager.
  /// (MMPManager.Specifications)</para>
  /// <para><b>parameters</b></para>
  /// <para>Contains name/value pairs that are used to initialize
  /// <see cref="IMMPMessage"/> parameters that are found in the
  /// specification. Some parameters have default values that are
  /// specified in the MMP specification, but those values may
  /// be overridden by parameters specified within a <see cref="Library"/>,
  /// through calls to the <see cref="Library"/> object's ConfigureParameter methods.</para>
  /// <para>When message hydration is complete (creation of a fully
  /// populated <see cref="IMMPMessage"/>) the parameters must be consistent with
  /// both the message and the specification.</para>
  /// <para><b>messageType</b></para>
  /// <para>Distinguishes whether the <see cref="IMMPMessage"/> represents a request
  /// or a response to a request.</para>
  /// <para><b>messageData</b></para>
  /// <para>Contains a string representation of a single <see cref="IMMPMessage"/>
  /// message, either a request or a response.</para>
  /// <para><i>Dehydration</i>, the process of converting a message from a <see cref="IMMPMessage"/>
  /// object into string format, follows a similar pattern.</para>
  /// <para>The relevant data are the specification, and the <see cref="IMMPMessage"/>
  /// object to be converted to string format.</para>
  /// </remarks>
  /// <seealso cref="Specification"/>
  /// <seealso cref="IMMPMessage"/>
  public class MessageUtils
  {
    #region Fields

    /// <summary>
    /// Set only by ReconstructRequestMessageData and ReconstructResponseMessageData from the
    /// specification document, and read by the per-record ORDER_TRA helpers during copyFields. The
    /// values are zero until first set, then keep the last assigned values across calls and
    /// specifications. hydrateFromText therefore rewrites the whole message before calling
    /// copyFields.
    /// </summary>
    private static int orderListIndex;
    private static int orderListChildNodesCount;
    private static int fieldsCount;
    private static int orderTransferResposeItemresultsIndex;
    private static int orderTranResposeItemresultsChildCount;
    private static int orderTransferResposeItemCount;

    #endregion

    #region Methods

    /// <summary>
    /// Convert an MMP message into string format
    /// </summary>
    /// <remarks>
    /// Using information contained within the specification
    /// and the message, produce a delimited string containing
    /// a message that can be transmitted to the DMS.
    /// </remarks>
    /// <param name="message">The <see cref="IMMPMessage"/> to be encoded.</param>
    /// <param name="specification">The <see cref="Specification"/> containing
    /// field definitions, and other information used to format a message</param>
    /// <returns>Returns a string representation of the inputted message.
    /// The characters used to format the string come from
    /// fields that are specified within the specification</returns>
    public static string Dehydrate(IMMPMessage message, Specification specification)
    {
      MMPLog.Log(MMPLogType.EnterMethod, "MessageUtils", 
        message, specification);

      // Remains empty in the exit log when dehydration throws.
      string messageString = string.Empty;
      try
      {
        if (specification.MmpVersionInfo.MmpFormat == MmpFormat.Xml)
        {
          messageString = dehydrateToXml(message, specification);
        }
        else
        {
          messageString =  dehydrateToText(message, specification);
        }
        return messageString;
      }
      finally
      {
        MMPLog.Log(MMPLogType.ExitMethod, "MessageUtils", messageString);
      }
    }

    /// <summary>
    /// Convert an MMP message into user viewable log format
    /// </summary>
    /// <remarks>
    /// Using information contained within the specification
    /// and the message, produce a delimited string containing
    /// a message that is formatted more like xml than a native
    /// text message, so that the message contents can be more easily
    /// interpreted by an implementer.
    /// </remarks>
    /// <param name="message">The <see cref="IMMPMessage"/> to be encoded for log format.</param>
    /// <param name="specification">The <see cref="Specification"/> containing
    /// field definitions, and other information used to format a message</param>
    /// <returns>Returns a string representation of the inputted message.
    /// The characters used to format the string come from
    /// field definitions within the specification, however they
    /// are formatted to resemble xml</returns>
    public static string ConvertToLogFormat(IMMPMessage message, Specification specification)
    {
      string msgLog = string.Empty;

      // A null message or specification gives an empty string.
      if (message == null || specification == null)
      {
        return msgLog;
      }

      StringBuilder msgLogSb = new StringBuilder();

      XmlTextWriter xmlWriter = null;
      try
      {
        // The XML form is always used here, whatever the specification's own format.
        string msg = dehydrateToXml(message, specification);

        // The document is parsed again so that it can be rewritten with indentation.
        XPathDocument xpathDoc = new XPathDocument(new StringReader(msg));
        XPathNavigator xpathNav = xpathDoc.CreateNavigator();

        xmlWriter = new XmlTextWriter(new StringWriter(msgLogSb));
        xmlWriter.Formatting = Formatting.Indented;
        xpathNav.WriteSubtree(xmlWriter);
      }
      finally
      {
        // Closing flushes into msgLogSb before it is read.
        if (xmlWriter != null)
        {
          xmlWriter.Close();
        }
      }

      return msgLogSb.ToString();
    }

    /// <summary>
    /// Convert an MMP request or response into an instance of <see cref="IMMPMessage"/>.
    /// </summary>
    /// <remarks>
    /// Using information contained within the specification
    /// and the message, produce an instance of <see cref="IMMPMessage"/>.
    /// </remarks>
    /// <param name="specification">The <see cref="Specification"/>
    /// containing field definitions, and other information used to format a message</param>
    /// <param name="parameters">The name/value parameters
    /// used to distinguish specification specific features, e.g. 
    /// Directory_number parameter is used to distinguish emtel from mtel (two different 
    /// specifications which operate over the same boundary layer</param>
    /// <param name="messageType">Distinouishes whether this message is a request or
    /// a response to a request</param>
    /// <param name="messageData">A string format message that is to be to 
    /// converted to a <see cref="IMMPMessage"/></param>
    /// <returns>An instance of <see cref="IMMPMessage"/>.</returns>
    public static IMMPMessage Hydrate(Specification specification, Hashtable parameters, 
      MessageType messageType, string messageData)
    {
      // specification is dereferenced here, before the try block.
      MMPLog.Log(MMPLogType.EnterMethod, "MessageUtils", 
        specification, specification.Delimiters, parameters, messageType, messageData);

      IMMPMessage message = null;
      try
      {
        if (specification.MmpVersionInfo.MmpFormat == MmpFormat.Xml)
        {
          message = hydrateFromXml(specification, parameters, messageType, 
            messageData, false);
        }
        else
        {
          message = hydrateFromText(specification, parameters, messageType, messageData);
        }

        return message;
      }
      finally
      {
        MMPLog.Log(MMPLogType.ExitMethod, "MessageUtils", message);
      }
    }

    /// <summary>
    /// Fill a message field from a source field.
    /// </summary>
    /// <remarks>
    /// Only certain field types may be resolved.
    /// </remarks>
    /// <param name="sourceName">The name of the source field.</param>
    /// <param name="sourceType"><see cref="MessageFieldTypes"/></param>
    /// <param name="message">The message containing the source field.</param>
    /// <returns>Returns the value of the source field</returns>
    public static object ResolveFieldSource(
      string sourceName, MessageFieldTypes sourceType, IMMPMessage message)
    {
      MMPLog.Log(MMPLogType.EnterMethod, "MessageUtils", 
        sourceName, sourceType, message);

      object value = null;
      try
      {
        // Only Parameters is consulted. The result is null when the name is absent.
        if (message.Parameters.Contains(sourceName))
        {
          value = message.Parameters[sourceName];
        }
        return value;
      }
      finally
      {
        MMPLog.Log(MMPLogType.ExitMethod, "MessageUtils", value);
      }
    }

    /// <summary>
    /// Search the specified message for a <see cref="MessageField"/>
    /// with a specified name.
    /// </summary>
    /// <param name="message">The message to search</param>
    /// <param name="fieldName">The name to search for within the
    /// specifed message</param>
    /// <returns><see cref="MessageField"/></returns>
    public static MessageField GetField(IMMPMessage message,
      string fieldName)
    {
      return GetField(message.Fields, fieldName);
    }

    /// <summary>
    /// Search the specified message fields for a <see cref="MessageField"/>
    /// with a specified name.
    /// </summary>
    /// <param name="messageFields">An array to search</param>
    /// <param name="fieldName">The name to search for within the
    /// specifed message</param>
    /// <returns><see cref="MessageField"/></returns>
    public static MessageField GetField(MessageField[] messageFields,
      string fieldName)
    {
      foreach (MessageField messageField in messageFields)
      {
        // Case-insensitive match that returns the first hit, or null when none matches.
        if (string.Compare(messageField.Name, fieldName, true) == 0)
        {
          return messageField;
        }
      }
      return null;
    }

    /// <summary>
    /// Determine whether one message string is a response to another message
    /// string based upon the comparison of message verb and transaction number.
    /// </summary>
    /// <param name="requestMessage">MMP message string provided as the request.</param>
    /// <param name="receivedData">MMP message string provided as the received data.</param>
    /// <param name="specification">The MMP specification being used.</param>
    /// <returns>If the messages have the same message verb and transaction number
    /// then they are assumed to be in relation and this method returns true.
    /// Otherwise the method returns false.</returns>
    public static bool IsMessageResponse(string requestMessage, 
      string receivedData, Specification specification)
    {
      bool isResponse = false;

      IMMPMessage request = null;
      IMMPMessage response = null;

      // XML responses are hydrated header-only, since only the verb and transaction number are
      // compared.
      if (specification.MmpVersionInfo.MmpFormat == MmpFormat.Xml)
      {
        request = hydrateFromXml(specification, new Hashtable(), 
          MessageType.Request, requestMessage, true);

        response = hydrateFromXml(specification, new Hashtable(), 
          MessageType.Response, receivedData, true);
      }
      else
      {
        // The text path hydrates every field, so malformed data throws rather than returning
        // false.
        request = hydrateFromText(specification, new Hashtable(), 
          MessageType.Request, requestMessage);

        response = hydrateFromText(specification, new Hashtable(), 
          MessageType.Response, receivedData);
      }

      // A null message on either side, for example when CreateMessage returns null, gives false.
      if (request != null && response != null)
      {
        if (request.Verb == response.Verb && request.TransactionNumber == response.TransactionNumber)
        {
          isResponse = true;
        }
      }

      return isResponse;
    }

    /// <summary>
    /// Determine whether an MMP message string is a response to a specified message
    /// based upon the comparison of message verb and transaction number.
    /// </summary>
    /// <param name="request">Specified MMP message.</param>
    /// <param name="receivedData">Message string to test against the request.</param>
    /// <param name="specification">The MMP specification being used.</param>
    /// <returns>If the messages have the same message verb and transaction number
    /// then they are assumed to be in relation and this method returns true.
    /// Otherwise the method returns false.</returns>
    public static bool IsMessageResponse(IMMPMessage request, string receivedData, 
      Specification specification)
    {
      bool isResponse = false;

      IMMPMessage response = null;

      if (specification.MmpVersionInfo.MmpFormat == MmpFormat.Xml)
      {
        response = hydrateFromXml(specification, new Hashtable(), 
          MessageType.Response, receivedData, true);
      }
      else
      {
        response = hydrateFromText(specification, new Hashtable(), 
          MessageType.Response, receivedData);
      }

      if (request != null && response != null)
      {
        if (request.Verb == response.Verb && request.TransactionNumber == response.TransactionNumber)
        {
          isResponse = true;
        }
      }

      return isResponse;
    }

    #endregion

    #region Helper Methods

    /// <summary>
    /// Fills destination fields from split text, starting at start in the source and
    /// destinationStart in the destination. Collection types can consume more than one source entry
    /// each. Empty numeric or structured entries leave the existing value unchanged.
    /// </summary>
    private static void copyFields(string[] sourceFields, int start, int count,
      MessageField[] destinationFields, int destinationStart, 
      Delimiters delimiters, string messageType, MessageType type)
    {
      MMPLog.Log(MMPLogType.EnterMethod, "MessageUtils", 
        sourceFields, start, count, destinationFields, destinationStart, delimiters);

      try
      {
        // Requires start + count <= sourceFields.Length. A record with fewer pieces than fields
        // throws here.
        if ((sourceFields.Length) < (start + count))
        {
          throw new ArgumentOutOfRangeException("count", count,
            "count must be less than the size of the array");
        }

        for (int destinationFieldIndex = destinationStart, sourceFieldIndex = start;
          sourceFieldIndex < (start + count);
          destinationFieldIndex++, sourceFieldIndex++)
        {
          switch (destinationFields[destinationFieldIndex].MessageFieldType)
          {
            case MessageFieldTypes.Structured:
              // An empty entry keeps the structured field's current parts.
              if (sourceFields[sourceFieldIndex].Length > 0)
              {
                string[] structuredFieldValues
                    = sourceFields[sourceFieldIndex].Split(
                    new string[] { delimiters.StructuredFieldDelimiter },
                    StringSplitOptions.None);

                // Get structured field from message.
                MessageField[] messageStructuredFields
                    = (MessageField[])destinationFields[destinationFieldIndex].Value;

                // Check number of fields ... must be the same as specified.
                if (structuredFieldValues.Length != messageStructuredFields.Length)
                {
                  // A count mismatch is only logged. Missing trailing parts become empty and extra
                  // parts are ignored.
                  MMPLog.Log(MMPLogType.Error, string.Format("The structured field definition, '{0}', " +
                    "does not contain the same number of fields " +
                    "as defined in the MMP specification.",
                    destinationFields[destinationFieldIndex].Name));
                }

                for (int j = 0; j < messageStructuredFields.Length; j++)
                {
                  if (structuredFieldValues.Length > j)
                  {
                    messageStructuredFields[j].Value = structuredFieldValues[j];
                  }
                  else
                  {
                    messageStructuredFields[j].Value = string.Empty;
                  }
                }
              }
              break;
            case MessageFieldTypes.RecordCollection:
              MessageRecordCollection records = 
                (MessageRecordCollection) destinationFields[destinationFieldIndex].Value;
              bool first = true;
              // Runs while a whole record plus the following entry remain. The first record is
              // read unconditionally. After that, a record is read only if the entry just past it
              // starts with the record delimiter, because addFields writes each record's fields
              // with trailing field delimiters and then a record delimiter, which becomes the
              // start of the next piece.
              while (sourceFields.Length - sourceFieldIndex > records.RecordFieldCount  && (first || sourceFields[sourceFieldIndex + records.RecordFieldCount].StartsWith(delimiters.RecordDelimiter)))
              {
                MessageField[] recordFields = records.AddRecord();

                if (first && type == MessageType.Response
                    && delimiters.FieldDelimiter == delimiters.RepeatingFieldDelimiter 
                    && delimiters.FieldDelimiter == delimiters.RepeatingRecordDelimiter)
                {
                  if (messageType == "CUSTOMER_ENQ" || messageType == "CUSTENQ_PAR")
                  {
                    // Only this call sees the rebuilt array, so the outer loop continues over it
                    // while the caller keeps its own array. It runs only on the first pass.
                    sourceFields = ReconstructResponseRepeatedRecordMessageData1(sourceFields, sourceFieldIndex, recordFields.Length, delimiters);
                  }
                }
                // Strips the record delimiter that marks the next record before any field value is
                // taken from that entry.
                if (sourceFields[sourceFieldIndex + records.RecordFieldCount].Length > 0)
                {
                    sourceFields[sourceFieldIndex + records.RecordFieldCount] = sourceFields[sourceFieldIndex + records.RecordFieldCount].Substring(delimiters.RecordDelimiter.Length);
                }
                copyFields(sourceFields, sourceFieldIndex, recordFields.Length,
                  recordFields, 0, delimiters, messageType, type);
                // Advances past the record so the outer loop resumes at the field after the
                // collection.
                sourceFieldIndex += records.RecordFieldCount;
                first = false;
              }
              break;
            case MessageFieldTypes.StaticRecordCollection:
              MessageRecordCollection recordArray = 
                (MessageRecordCollection) destinationFields[destinationFieldIndex].Value;

              // A static collection occupies one top-level entry that holds every record.
              string repeatingRecordString = sourceFields[sourceFieldIndex];

              // Build repeating array of repeating records!  <sigh>
              string[] repeatingRecords;

              // With equal repeating delimiters, the record and field boundaries inside the entry
              // cannot be split apart directly, so they are regrouped by field count.
              if (!string.IsNullOrEmpty(messageType) && messageType.Equals("ORDER_TRA")
                  && delimiters.RepeatingFieldDelimiter == delimiters.RepeatingRecordDelimiter)
              {
                if (type.Equals(MessageType.Request))
                {
                  repeatingRecords = ReconstructRequestRepeatedRecordMessageData(
                    repeatingRecordString, delimiters);
                }
                else
                {
                  repeatingRecords = ReconstructResponseRepeatedRecordMessageData(
                  repeatingRecordString, delimiters);
                }
              }
              else
              {
                repeatingRecords = repeatingRecordString.Split(
                  new string[] { delimiters.RepeatingRecordDelimiter },
                  StringSplitOptions.None);
              }

              // create record
              for (int repeatingRecordsIndex = 0;
                repeatingRecordsIndex < repeatingRecords.Length;
                repeatingRecordsIndex++)
              {
                // Skips the empty piece after the final repeating record delimiter.
                if (repeatingRecords[repeatingRecordsIndex].Length > 0)
                {
                  string[] repeatedFields = repeatingRecords[repeatingRecordsIndex].Split(new string[] { delimiters.RepeatingFieldDelimiter }, StringSplitOptions.None);

                  MessageField[] recordArrayFields = recordArray.AddRecord();

                  copyFields(repeatedFields, 0, recordArrayFields.Length, recordArrayFields, 0,
                    delimiters, messageType, type);
                }
              }
              break;
            // Stored as is, including an empty string.
            case MessageFieldTypes.String:
              // Store raw string.
              destinationFields[destinationFieldIndex].Value
                  = sourceFields[sourceFieldIndex];
              break;
            default:
              // Numeric types are stored as double.
              if (sourceFields[sourceFieldIndex] != null
                  && sourceFields[sourceFieldIndex] != string.Empty)
              {
                destinationFields[destinationFieldIndex].Value
                    = GlobalizationHelper.ConvertToDouble(sourceFields[sourceFieldIndex]);
              }
              break;
          }
        }
      }
      catch (Exception e)
      {
        // Logs and rethrows, so callers still see the parse failure.
        Log.Error.Exception("Failed to parse message. Exception occurred:\r\n", e);
        throw e;
      }
      finally
      {
        MMPLog.Log(MMPLogType.ExitMethod, "MessageUtils", destinationFields);
      }
    }

    /// <summary>
    /// Writes each field followed by a delimiter. The text produced here is the layout that
    /// copyFields and the ORDER_TRA helpers split back.
    /// </summary>
    private static void addFields(StringBuilder message,
      MessageField[] fields, Delimiters delimiters)
    {
      MMPLog.Log(MMPLogType.EnterMethod, "MessageUtils", 
        message, fields, delimiters);
      
      try
      {
        foreach (MessageField field in fields)
        {
          switch (field.MessageFieldType)
          {
            case MessageFieldTypes.Structured:
              MessageField[] structuredFields = (MessageField[]) field.Value;
              for (int j = 0; j < structuredFields.Length; j++)
              {
                if (j < (structuredFields.Length - 1))
                {
                  // append field and structured field delimiter.
                  addField(message, structuredFields[j], delimiters.StructuredFieldDelimiter);
                }
                else
                {
                  // append field without structured field delimiter, but add field delimiter.
                  addField(message, structuredFields[j], string.Empty);
                }
              }
              // A structured field occupies exactly one top-level entry.
              message.Append(delimiters.FieldDelimiter);
              break;
            case MessageFieldTypes.RecordCollection:
              MessageRecordCollection records = (MessageRecordCollection)
                field.Value;
              for (int i = 0; i < records.Count; i++)
              {
                MessageField[] recordFields = records[i];
                addFields(message, recordFields, delimiters);
                // No field delimiter follows the collection, so the record delimiter is joined to
                // the start of the next piece.
                message.Append(delimiters.RecordDelimiter);
              }
              break;
            case MessageFieldTypes.StaticRecordCollection:
              MessageRecordCollection recordArray = (MessageRecordCollection)
                field.Value;
              for (int i = 0; i < recordArray.Count; i++)
              {
                MessageField[] recordArrayFields = recordArray[i];

                for (int j = 0; j < recordArrayFields.Length; j++)
                {
                  addField(message, recordArrayFields[j], delimiters.RepeatingFieldDelimiter);
                }
                message.Append(delimiters.RepeatingRecordDelimiter);
              }
              // The whole collection ends with one field delimiter, making it a single top-level
              // entry.
              message.Append(delimiters.FieldDelimiter);
              break;
            default:
              addField(message, field, delimiters.FieldDelimiter);
              break;
          }
        }
      }
      finally
      {
        MMPLog.Log(MMPLogType.ExitMethod, "MessageUtils", message);
      }
    }

    private static void writeXmlFields(XmlWriter xmlWriter, MessageField[] fields, 
      XmlNodeType writeAs)
    {
      MMPLog.Log(MMPLogType.EnterMethod, "MessageUtils", 
        xmlWriter, fields);

      try
      {
        foreach (MessageField field in fields)
        {
          // Attribute fields are written on the root element by dehydrateToXml, not here.
          if (!field.IsMessageAttribute)
          {
            switch (field.MessageFieldType)
            {
              case MessageFieldTypes.RecordCollection:
              case MessageFieldTypes.StaticRecordCollection:
                MessageRecordCollection records = (MessageRecordCollection)field.Value;
                // Each collection becomes an element named after the field, with one RecordName
                // child per record.
                xmlWriter.WriteStartElement(field.Name);

                for (int i = 0; i < records.Count; i++)
                {
                  xmlWriter.WriteStartElement(records.RecordName);

                  MessageField[] recordFields = records[i];
                  // Record fields become attributes of the record element, which
                  // addMessageFieldsFromXml reads back by name.
                  writeXmlFields(xmlWriter, recordFields, XmlNodeType.Attribute);

                  xmlWriter.WriteEndElement();
                }

                xmlWriter.WriteEndElement();
                break;
              case MessageFieldTypes.Structured:
                // Structured parts become child elements.
                xmlWriter.WriteStartElement(field.Name);
                MessageField[] structuredFields = (MessageField[]) field.Value;
                for (int j = 0; j < structuredFields.Length; j++)
                {
                  writeXmlField(xmlWriter, structuredFields[j], XmlNodeType.Element);
                }

                xmlWriter.WriteEndElement();
                break;
              default:
                writeXmlField(xmlWriter, field, writeAs);
                break;
            }
          }
        }
      }
      finally
      {
        MMPLog.Log(MMPLogType.ExitMethod, "MessageUtils", xmlWriter);
      }
    }

    private static void writeXmlField(XmlWriter xmlWriter, MessageField field, 
      XmlNodeType writeAs)
    {
      MMPLog.Log(MMPLogType.EnterMethod, "MessageUtils", 
        xmlWriter, field);
      
      try
      {
        string name = field.Name;
        string value = getFormattedFieldValue(field);

        if (writeAs == XmlNodeType.Element)
        {
          xmlWriter.WriteElementString(name, value);
        }
        else if (writeAs == XmlNodeType.Attribute)
        {
          xmlWriter.WriteAttributeString(name, value);
        }
      }
      finally
      {
        MMPLog.Log(MMPLogType.ExitMethod, "MessageUtils");
      }
    }

    /// <summary>
    /// Requires a non-null Value.
    /// </summary>
    private static string getFormattedFieldValue(MessageField field)
    {
      // NaN values are written as empty text.
      if(field.Value.ToString() == double.NaN.ToString())
      {
        return string.Empty;
      }

      if (field.MessageFieldType == MessageFieldTypes.Decimal)
      {
        // Decimal fields must hold a boxed double, or the cast throws InvalidCastException.
        return ((double)field.Value).ToString();
      }

      return field.Value.ToString();
    }
    
    private static void addField(StringBuilder message, 
      MessageField field, string delimiter)
    {
      MMPLog.Log(MMPLogType.EnterMethod, "MessageUtils", 
        message, field, delimiter);

      try
      {
        string writable = getFormattedFieldValue(field);
        
        message.Append(writable);
        message.Append(delimiter);
      }
      finally
      {
        MMPLog.Log(MMPLogType.ExitMethod, "MessageUtils", message);
      }
    }

    private static string dehydrateToText(IMMPMessage message, 
      Specification specification)
    {
      StringBuilder messageString = new StringBuilder(128);

      messageString.Append(specification.Delimiters.StartDelimiter);

      addFields(messageString, message.Fields, specification.Delimiters);

      messageString.Append(specification.Delimiters.EndDelimiter);
        
      return messageString.ToString();
    }

    private static string dehydrateToXml(IMMPMessage message, 
      Specification specification)
    {
      StringBuilder messageString = new StringBuilder(128);

      XmlWriter xmlWriter = null;
      try
      {
        // The encoding is taken from the first MmpSettings entry and used only to write the
        // declaration.
        Encoding encoding = Encoding.GetEncoding(
          specification.Settings.MmpSettings[0].TextEncoding);

        xmlWriter = new XmlTextWriter(new StringWriter(messageString));
        xmlWriter.WriteProcessingInstruction("xml", 
          XmlUtils.GetEncodingXmlProcessingInstruction('"'.ToString(), encoding));

        xmlWriter.WriteStartElement("message");
        // These attribute names must match those read in initializeMessageFromXml.
        xmlWriter.WriteAttributeString("messageverb", message.Verb);
        xmlWriter.WriteAttributeString("transactionnumber", message.TransactionNumber.ToString());
        // errorstatus is left out when empty.
        if (message.ErrorStatus != null && message.ErrorStatus.Length > 0)
        {
          xmlWriter.WriteAttributeString("errorstatus", message.ErrorStatus);
        }
        xmlWriter.WriteAttributeString("mmpversion", specification.MmpVersionInfo.Version);
        writeXmlFields(xmlWriter, message.Fields, XmlNodeType.Element);
        xmlWriter.WriteEndElement();
      }
      finally
      {
        // Close flushes into messageString, which must happen before ToString.
        if (xmlWriter != null)
        {
          xmlWriter.Close();
        }
      }
        
      return messageString.ToString();
    }

    /// <summary>
    /// Returns null when there is no root "message" element, and leaves the ref values unchanged in
    /// that case.
    /// </summary>
    private static XPathNavigator hydrateHeaderFieldsFromXml(XPathNavigator xmlNavigator,
      ref string messageVerb, ref double transactionNumber, ref string errorStatus)
    {
      XPathNavigator messageNavigator = xmlNavigator.SelectSingleNode("message");
      if (messageNavigator != null)
      {
        messageVerb = messageNavigator.GetAttribute("messageverb", string.Empty);
        // On a parse failure TryParse sets transactionNumber to 0.
        double.TryParse(messageNavigator.GetAttribute("transactionnumber", string.Empty),
          out transactionNumber);
        errorStatus = messageNavigator.GetAttribute("errorstatus", string.Empty);
      }

      return messageNavigator;
    }

    private static IMMPMessage initializeMessageFromXml(Specification specification,
      Hashtable parameters, MessageType messageType,
      XPathNavigator messageNavigator)
    {
      IMMPMessage message = null;

      if (messageNavigator == null)
      {
        return null;
      }

      string messageVerb = null;
      double transactionNumber = 0;
      string errorStatus = null;
      messageVerb = messageNavigator.GetAttribute("messageverb", string.Empty);
      double.TryParse(messageNavigator.GetAttribute("transactionnumber", string.Empty),
        out transactionNumber);
      errorStatus = messageNavigator.GetAttribute("errorstatus", string.Empty);

      // CreateMessage may return null, and that null is passed up to the caller.
      message = specification.CreateMessage(messageType, messageVerb, parameters);
      if (message != null)
      {
        message.TransactionNumber = transactionNumber;
        // An empty or missing errorstatus attribute leaves ErrorStatus untouched.
        if (errorStatus != null && errorStatus.Length > 0)
        {
          message.ErrorStatus = errorStatus;
        }
      }

      return message;
    }

    /// <summary>
    /// The single message used for every parse mismatch raised in this class.
    /// </summary>
    private enum LexiconText
    {
      [LexiconDescription(5645, 
        "The response from your DMS cannot be recognised as a valid MMP message. " +
        "Please contact your system administrator.")]
      SpecificationMismatchException
    }

    private static void addMessageFieldsFromXml(IMMPMessage message,
      XPathNavigator messageNavigator)
    {
      if (message != null && messageNavigator != null)
      {
        foreach (MessageField messageField in message.Fields)
        {
          if (!messageField.IsMessageAttribute)
          {
            // Every non-attribute field must have a child element of the same name, or the
            // mismatch exception is thrown.
            XPathNavigator fieldNavigator = messageNavigator.SelectSingleNode(messageField.Name);
            if (fieldNavigator == null)
            {
              throw new Exception(
                LexiconDescriptionAttribute.GetLexiconizedDescription(
                LexiconText.SpecificationMismatchException));
            }

            switch (messageField.MessageFieldType)
            {
              case MessageFieldTypes.String:
              case MessageFieldTypes.Int:
              case MessageFieldTypes.Decimal:
              case MessageFieldTypes.Short:
              case MessageFieldTypes.Float:
                // The element text is stored as a string even for numeric types, unlike the text
                // path, which converts to double.
                messageField.Value = fieldNavigator.Value;
                break;
              case MessageFieldTypes.RecordCollection:
              case MessageFieldTypes.StaticRecordCollection:
                MessageRecordCollection records = (MessageRecordCollection) messageField.Value;
                // A collection element without children leaves the collection empty.
                if(fieldNavigator.HasChildren)
                {
                  XPathNodeIterator childIterator = fieldNavigator.SelectChildren(
                    records.RecordName, string.Empty);
                  if (childIterator == null)
                  {
                    throw new Exception(
                      LexiconDescriptionAttribute.GetLexiconizedDescription(
                      LexiconText.SpecificationMismatchException));
                  }

                  while (childIterator.MoveNext())
                  {
                    MessageField[] recordFields = records.AddRecord();
                    foreach (MessageField recordField in recordFields)
                    {
                      // A missing attribute gives an empty string.
                      recordField.Value
                        = childIterator.Current.GetAttribute(recordField.Name, string.Empty);
                    }
                  }
                }
                break;
              case MessageFieldTypes.Structured:
                MessageField[] structuredFields = (MessageField[]) messageField.Value;
                foreach (MessageField structuredField in structuredFields)
                {
                  XPathNavigator structuredFieldNavigator =
                    fieldNavigator.SelectSingleNode(structuredField.Name);
                  if (structuredFieldNavigator == null)
                  {
                    throw new Exception(
                      LexiconDescriptionAttribute.GetLexiconizedDescription(
                      LexiconText.SpecificationMismatchException));
                  }

                  structuredField.Value = structuredFieldNavigator.Value;
                }
                break;
            }
          }
        }
      }
    }

    /// <summary>
    /// XML version of the <see cref="Hydrate"/> method.
    /// </summary>
    /// <seealso cref="Hydrate"/>
    private static IMMPMessage hydrateFromXml(Specification specification, Hashtable parameters,
      MessageType messageType, string messageData, bool hydrateHeaderOnly)
    {
      try
      {
        XmlReaderSettings readerSettings = new XmlReaderSettings();
        // The DTD is skipped and no external resources are resolved while parsing.
        readerSettings.DtdProcessing = DtdProcessing.Ignore;
        readerSettings.XmlResolver = null;
        XPathDocument xpathDocument = new XPathDocument(
          XmlReader.Create(new StringReader(messageData), readerSettings));
        XPathNavigator xpathNavigator = xpathDocument.CreateNavigator();

        // The root element must be named "message", or null is returned.
        XPathNavigator messageNavigator = xpathNavigator.SelectSingleNode("message");
        IMMPMessage message = null;
        if (messageNavigator != null)
        {
          message = initializeMessageFromXml(specification, parameters, messageType, messageNavigator);
          // In header-only mode, only the verb, transaction number and error status are set.
          if (message != null && !hydrateHeaderOnly)
          {
            addMessageFieldsFromXml(message, messageNavigator);
          }
        }

        return message;
      }
      catch (XmlException xe)
      {
        // The XmlException is wrapped in the mismatch message and kept as the inner exception.
        Log.Error.Exception("XmlException occured reading MMP message.", xe);
        throw new Exception(
          LexiconDescriptionAttribute.GetLexiconizedDescription(
          LexiconText.SpecificationMismatchException), xe);
      }
    }

    /// <summary>
    /// Text version of the <see cref="Hydrate"/> method.
    /// </summary>
    /// <seealso cref="Hydrate"/>
    private static IMMPMessage hydrateFromText(Specification specification, Hashtable parameters,
        MessageType messageType, string messageData)
    {
      string fieldDelimiter = null;
      // Start and end delimiters are stripped only when present, so input without them is accepted
      // as is.
      if (messageData.StartsWith(specification.Delimiters.StartDelimiter))
      {
        messageData = messageData.Substring(specification.Delimiters.StartDelimiter.Length);
      }

      if (messageData.EndsWith(specification.Delimiters.EndDelimiter))
      {
        messageData = messageData.Substring(0, messageData.Length 
          - specification.Delimiters.EndDelimiter.Length);
      }
      string[] temparray;
      temparray = messageData.Split(new string[] {specification.Delimiters.FieldDelimiter}, StringSplitOptions.None);
      // With a single entry it stays null, so the rewrite is skipped and copyFields receives a
      // null type.
      if (temparray.Length > 1)
      {
          fieldDelimiter = temparray[0];
      }
      // fieldDelimiter holds the first entry of the split, not a delimiter. The ORDER_TRA rewrite
      // applies only when field, repeating field and repeating record delimiters are all the same,
      // because a plain split then cannot tell list items from top-level fields.
      if ("ORDER_TRA".Equals(fieldDelimiter)
          && specification.Delimiters.FieldDelimiter == specification.Delimiters.RepeatingFieldDelimiter
          && specification.Delimiters.FieldDelimiter == specification.Delimiters.RepeatingRecordDelimiter)
      {
          if (messageType.Equals(MessageType.Request))
          {
              temparray = ReconstructRequestMessageData(specification, temparray);
          }
          else
          {
              temparray = ReconstructResponseMessageData(specification, temparray);
          }
      }

      // Entry 0 selects the message definition and is not copied into a field. copyFields
      // therefore starts at index 1 on both sides.
      IMMPMessage message = specification.CreateMessage(messageType, temparray[0], parameters);
      if (message != null)
      {
        // A short array is padded. Missing entries are allowed only for fields whose name contains
        // "undefined" in any case; any other missing field throws the mismatch message.
        if (temparray.Length < message.Fields.Length)
        {
          string[] adjustedFields = new string[message.Fields.Length];
          for (int i = 0; i < message.Fields.Length; i++)
          {
            if (i >= temparray.Length)
            {
              // outside of bounds of source array
              if (message.Fields[i].Name.ToLower().IndexOf("undefined") >= 0)
              {
                adjustedFields[i] = string.Empty;
              }
              else
              {
                throw new ArgumentException(
                  LexiconDescriptionAttribute.GetLexiconizedDescription(
                  LexiconText.SpecificationMismatchException),
                  "value");
              }
            }
            else
            {
              adjustedFields[i] = temparray[i];
            }
          }

          copyFields(adjustedFields, 1,
            message.Fields.Length - 1, message.Fields, 1, specification.Delimiters, fieldDelimiter, messageType);
        }
        else
        {
          copyFields(temparray, 1, message.Fields.Length - 1,
            message.Fields, 1, specification.Delimiters, fieldDelimiter, messageType);
        }
      }

      return message;
    }

    private static string[] ReconstructRequestMessageData(Specification specification, string[] temparray)
    {
        XmlNodeList nodeList = specification.SpecificationDocument.SelectNodes(
            "messages/messagegroup/message[@name = 'Order Transfer']/request/fields/orderitemlist");
        if (nodeList != null)
        {
            // The rewrite runs only when the specification defines exactly one matching list node.
            // Otherwise the array is returned unchanged and the stored counts are not updated.
            if (nodeList.Count.Equals(1))
            {
                // Position of the list among its sibling field definitions, the number of fields
                // per item, and the total number of field definitions.
                orderListIndex = nodeList[0].SelectNodes("preceding-sibling::*").Count;
                orderListChildNodesCount = nodeList[0].ChildNodes.Count;
                fieldsCount = nodeList[0].ParentNode.ChildNodes.Count;
                int trailingCount = fieldsCount - 1 - orderListIndex;
                if (temparray.Length >= fieldsCount)
                {
                    // Worked example: orderListIndex 3, 2 child fields and fieldsCount 6 give
                    // trailingCount 2. A 14-entry array gives (14-2-2-3)/3 = 2 items, built from
                    // entries 3-5 and 6-8. Entry 9 is skipped and entries 10-12 follow, for 7
                    // entries in all.
                    int orderItemCount = 
                        (temparray.Length - 2 - trailingCount - orderListIndex) / (1 + orderListChildNodesCount);
                    List<string> orderfields = new List<string>(temparray);
                    List<string> newList = orderfields.GetRange(0, orderListIndex);
                    int start = orderListIndex;
                    // Each item takes one entry more than its child count. addFields ends every
                    // record with a repeating record delimiter after its last repeating field
                    // delimiter, and when all delimiters are equal this splits into an empty
                    // entry.
                    int count = orderListChildNodesCount+1;
                    StringBuilder record = new StringBuilder();
                    for (int i = 1; i <= orderItemCount; i++)
                    {
                        record.Append(string.Join(specification.Delimiters.RepeatingFieldDelimiter, orderfields.GetRange(start, count).ToArray()));
                        record.Append(specification.Delimiters.RepeatingRecordDelimiter);
                        start += count;
                    }
                    newList.Add(record.ToString());
                    // Skips the entry at start. In text written by addFields this is the empty
                    // piece left by the field delimiter that closes the collection. GetRange
                    // throws ArgumentException if the array is shorter than the computed range.
                    newList.AddRange(orderfields.GetRange(start + 1, trailingCount +1));
                    return (newList.ToArray());
                }
                else
                {
                    return temparray;
                }
            }
        }
        return temparray;
    }

    private static string[] ReconstructResponseMessageData(Specification specification, string[] temparray)
    {
        XmlNodeList nodeList = specification.SpecificationDocument.SelectNodes(
            "messages/messagegroup/message[@name = 'Order Transfer']/response/fields/itemresults");
        if (nodeList != null)
        {
            if (nodeList.Count.Equals(1))
            {
                orderTransferResposeItemresultsIndex = nodeList[0].SelectNodes("preceding-sibling::*").Count;
                orderTranResposeItemresultsChildCount = nodeList[0].ChildNodes.Count;
                orderTransferResposeItemCount = nodeList[0].ParentNode.ChildNodes.Count;
                int trailingCount = orderTransferResposeItemCount - 1 - orderTransferResposeItemresultsIndex;
                // Requires strictly more entries than field definitions. Trailing fields are
                // appended only when some follow itemresults.
                if (temparray.Length > orderTransferResposeItemCount)
                {
                    int orderItemCount =
                        (temparray.Length - 2 - trailingCount - orderTransferResposeItemresultsIndex) / (1 + orderTranResposeItemresultsChildCount);
                    List<string> orderfields = new List<string>(temparray);
                    List<string> newList = orderfields.GetRange(0, orderTransferResposeItemresultsIndex);
                    int start = orderTransferResposeItemresultsIndex;
                    int count = orderTranResposeItemresultsChildCount + 1;
                    StringBuilder record = new StringBuilder();
                    for (int i = 1; i <= orderItemCount; i++)
                    {
                        record.Append(string.Join(specification.Delimiters.RepeatingFieldDelimiter, orderfields.GetRange(start, count).ToArray()));
                        record.Append(specification.Delimiters.RepeatingRecordDelimiter);
                        start += count;
                    }
                    newList.Add(record.ToString());
                    if (trailingCount > 0)
                    {
                        newList.AddRange(orderfields.GetRange(start + 1, trailingCount + 1));
                    }
                    return (newList.ToArray());
                }
                else
                {
                    return temparray;
                }
            }
        }
        return temparray;
    }

    private static string[] ReconstructRequestRepeatedRecordMessageData(string recordData, Delimiters delimiters)
    {
        string[] temparray = recordData.Split(
            new string[]
                {
                    delimiters.RepeatingRecordDelimiter
                }, StringSplitOptions.None);

        if (temparray.Length >= orderListChildNodesCount)
        {
            // Worked example: with 2 child fields, "a|b||c|d||" split on "|" gives 7 pieces.
            // (7-1)/3 = 2 records, "a|b|" and "c|d|", and the last empty piece is dropped.
            int orderItemCount = (temparray.Length - 1) / (1 + orderListChildNodesCount);
            if (orderItemCount > 0)
            {
                List<string> newTempList = new List<string>(temparray);
                int start = 0;
                int count = orderListChildNodesCount + 1;
                List<string> newRepeatingReordList = new List<string>();
                for (int i = 1; i <= orderItemCount; i++)
                {
                    newRepeatingReordList.Add(string.Join(delimiters.RepeatingFieldDelimiter, newTempList.GetRange(start, count).ToArray()));
                    start += count;
                }
                return newRepeatingReordList.ToArray();
            }
            else
            {
                // With too few pieces for one record, the raw split is returned unchanged.
                return temparray;
            }
        }
        return temparray;
    }

    private static string[] ReconstructResponseRepeatedRecordMessageData(string recordData, Delimiters delimiters)
    {
        string[] temparray = recordData.Split(
            new string[]
                {
                    delimiters.RepeatingRecordDelimiter
                }, StringSplitOptions.None);

        if (temparray.Length >= orderTranResposeItemresultsChildCount)
        {
            // At least one item is always built. With 2 child fields and only 2 pieces, the single
            // item holds just those 2.
            int orderItemCount =  1 ;
            if (temparray.Length > orderTranResposeItemresultsChildCount)
            {
                orderItemCount = (temparray.Length - 1)/(1 + orderTranResposeItemresultsChildCount);
            }


            List<string> newTempList = new List<string>(temparray);
            int start = 0;
            int count = orderTranResposeItemresultsChildCount + 1;
            List<string> newRepeatingReordList = new List<string>();
            for (int i = 1; i <= orderItemCount; i++)
            {
                // Math.Min shortens a final group that has fewer entries than a full record, so
                // GetRange does not throw on it.
                newRepeatingReordList.Add(string.Join(delimiters.RepeatingFieldDelimiter, newTempList.GetRange(start, Math.Min(count, newTempList.Count - start)).ToArray()));
                start += count;
            }
            return newRepeatingReordList.ToArray();
        }
        return temparray;
    }

    private static string[] ReconstructResponseRepeatedRecordMessageData1(string[] sourceFields, int start, int recSize, Delimiters delimiters)
    {
        List<string> newTempList = new List<string>();

        for (int i = 0; i < sourceFields.Length; i++)
        {
            // Removes the empty entry that a record delimiter produces when it equals the field
            // delimiter, and prefixes the record delimiter to the entry after it. Example with
            // start 1, recSize 2 and "|" as every delimiter: V,a,b,"",c,d,"",x becomes
            // V,a,b,"|c",d,"|x". This is the shape copyFields expects when the delimiters differ.
            if (newTempList.Count > recSize && (newTempList.Count - start) % recSize == 0 && i + 1 < sourceFields.Length)  
            {
                newTempList.Add(delimiters.RecordDelimiter + sourceFields[i + 1]);
                i++;
            }
            else
            {
                newTempList.Add(sourceFields[i]);
            }
        }
        return newTempList.ToArray();
    }

    #endregion
    }
}
