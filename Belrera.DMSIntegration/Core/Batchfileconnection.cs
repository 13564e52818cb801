using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Globalization;
using System.Diagnostics;
using System.Data;
using System.Runtime.CompilerServices;
using System.Text;
using System.IO;
using System.Threading;
using Belrera.Common;
using Belrera.Common.Languages;
using Belrera.DMSIntegration.BOM;
using Belrera.DMSIntegration.Data;
using Microsoft.VisualBasic;


namespace Belrera.DMSIntegration.Core {
  /// <summary>
  /// Transfers an order by writing it to a text file built from the configured fields.
  /// </summary>
  public class BatchFileConnection : BaseDmsConnection {
    private DmsState state;
    /// <summary>
    /// Paths differing only in case share one lock, matching Windows file name comparison.
    /// </summary>
    private ConcurrentDictionary<string, StrongBox<SpinLock>> fileNameLock = new ConcurrentDictionary<string, StrongBox<SpinLock>>(StringComparer.OrdinalIgnoreCase);
    private List<BatchFileCustomRules> customRules;

    public BatchFileConnection(DmsConnection settings, IIntegrationView integrationView): base(settings, integrationView) {
      // A file target needs no session, so the state is always connected.
      state = new DmsState(settings, null);
      state.IsConnected = true;
      if ((settings != null) && (settings.BatchFileSettings.Count > 0)) {
        customRules = BatchFileCustomRuleHelper.GetCustomRules(settings.BatchFileSettings[0].CustomRules);
      }
    }

    public override IDmsState State {
      get { return this.state; }
    }

    #region Enums

    private enum LexiconText {
      [LexiconDescription(1838, "Order transferred successfully")]
      OrderTransferredSuccessfully,
      [LexiconDescription(6716, "Do you really want to delete this order?")]
      DeleteCurrentOrder,
      [LexiconDescription(6284, "Failed to create the batch file. Microcat does not have the required permissions for the specified file path")]
      UnauthorizedAccessException,
      [LexiconDescription(6285, "Failed to create the batch file. The specified file path exceeds the maximum length for the system.")]
      PathTooLongException,
      [LexiconDescription(6286, "Failed to create the batch file. The specified file path is invalid.")]
      DirectoryNotFoundException,
      [LexiconDescription(6283, "Failed to create the batch file")]
      GeneralException
    }
    #endregion

    #region Overrides

    public override IntegrationResult Transfer(Order order) {
      Log.Info.In(order == null ? "(order = null)" : "(hash = " + order.GetHashCode().ToString("X8") + ") " + order.orderXml + ", lines = " + order.OrderItems.Count);

      // Nested section items are flattened first. The ungrouped order replaces the one passed in.
      if (order != null) {
        order = order.UngroupSectionItems();
        Log.Info.Write("Unshelled (hash = " + order.GetHashCode().ToString("X8") + ") " + order.orderXml + ", lines = " + order.OrderItems.Count);
      }

      IntegrationResult result;

      if (order != null) {
        bool removeDoubleByteCharacters = settings.BatchFileSettings[0].RemoveDoubleByteCharacters;
        string fileName = settings.BatchFileSettings[0].FileName;
        string folder = settings.BatchFileSettings[0].FolderLocation;
        int textEncoding = settings.BatchFileSettings[0].TextEncoding;
        // Reloaded on every transfer, so rule edits take effect without recreating the connection.
        customRules = BatchFileCustomRuleHelper.GetCustomRules(settings.BatchFileSettings[0].CustomRules);
        bool appendToFile = settings.BatchFileSettings[0].AppendToFile || customRules.Contains(BatchFileCustomRules.AppendToFile);


        // Code pages outside 0..65535 fall back to 0, which Encoding.GetEncoding treats as the
        // system default code page.
        if((textEncoding < 0) || (textEncoding > 65535)) {
          textEncoding = 0;
        }
        Encoding encoding = Encoding.GetEncoding(textEncoding);

        string header = string.Empty;
        string footer = string.Empty;
        IList<string> lineItems = new List<string>();
        buildTransferStrings(order, out header, out lineItems, out footer);

        string message;

        if (removeDoubleByteCharacters) {
          // Process header etc through the multi byte filter
          header = filterDoubleByteChars(header, encoding);
          footer = filterDoubleByteChars(footer, encoding);
          for (int i = 0; i < lineItems.Count; i++) {
            lineItems[i] = filterDoubleByteChars(lineItems[i], encoding);
          }
        }

        if (writeFile(folder, fileName, encoding, header, lineItems, footer, out message, appendToFile)) {
          result = new IntegrationResult(IntegrationReturnCodes.Success);
        } else {
          result = new IntegrationResult(IntegrationReturnCodes.ValidationErrors, message, null);
        }
      } else {
        result = new IntegrationResult(IntegrationReturnCodes.ValidationErrors, "Order was null.", null);
      }

      Log.Info.Out(result);

      return result;
    }
    #endregion Overrides

    #region Support Methods

    /// <summary>
    /// This function collapses the groups
    /// </summary>
    private void addOrderItemsToFlatCollection(OrderItemCollection source, OrderItemCollection destination) {
      // Depth first, each parent before its children. A with children B and C gives A, B, C.
      foreach (OrderItem orderItem in source) {
        destination.Add(orderItem);
        if ((orderItem.OrderItems != null) && (orderItem.OrderItems.Count > 0)) {
          addOrderItemsToFlatCollection(orderItem.OrderItems, destination);
        }
      }
    }

    private void buildTransferStrings(Order order, out string header, out IList<string> lineItems, out string footer) {
      OrderItemCollection orderItems = new OrderItemCollection();
      StringBuilder headerBuilder = new StringBuilder();
      StringBuilder footerBuilder = new StringBuilder();
      IList<StringBuilder> lineItemsBuilder = new List<StringBuilder>(order.OrderItems.Count);

      // This count is set only while fields are built, and it is reset to 0 at the end.
      order.PartsCountToTransfer = order.OrderItems.Count;
      if ((order.OrderItems != null) && (order.OrderItems.Count > 0)) {//the transfer checker validates this.
        addOrderItemsToFlatCollection(order.OrderItems, orderItems);
      }

      for (int i = 0; i < orderItems.Count; i++) {
        lineItemsBuilder.Add(new StringBuilder());
      }

      string fieldValue;
      // Output column order follows the order of the Field rows. Any failure, including an unknown
      // group name, ends the transfer with its exception, so no partial file is written.
      foreach (DmsConnection.FieldRow field in this.settings.Field) {
        try {
          FieldGroup fieldGroup = (FieldGroup)Enum.Parse(typeof(FieldGroup), field.Group);
          fieldValue = string.Empty;
          switch (fieldGroup) {
            case FieldGroup.Header:
              fieldValue = FieldBuilder.GetElementField(field, order);
              fieldValue = applyCustomRules(field, fieldValue);
              fieldValue = FieldFormatter.FormatField(field, fieldValue);
              headerBuilder.Append(fieldValue);
              break;
            case FieldGroup.LineItem:
              // Each line-item field is appended to every item's line, so all lines share one
              // layout.
              for (int i = 0; i < orderItems.Count; i++) {
                fieldValue = FieldBuilder.GetLineItemField(field, orderItems[i]);
                fieldValue = applyCustomRules(field, fieldValue);
                fieldValue = FieldFormatter.FormatField(field, fieldValue);
                lineItemsBuilder[i].Append(fieldValue);
              }
              break;
            case FieldGroup.Footer:
              fieldValue = FieldBuilder.GetElementField(field, order);
              fieldValue = applyCustomRules(field, fieldValue);
              fieldValue = FieldFormatter.FormatField(field, fieldValue);
              footerBuilder.Append(fieldValue);
              break;
          }
        } catch {
          throw;
        }
      }

      header = headerBuilder.ToString();
      footer = footerBuilder.ToString();
      lineItems = new List<string>();
      foreach (StringBuilder lineItem in lineItemsBuilder) {
        lineItems.Add(lineItem.ToString());
      }

      order.PartsCountToTransfer = 0;
    }

    private void handleJapaneseLanguage(ref string header, ref IList<string> lineItems, ref string footer) {
      header = Strings.StrConv(header, VbStrConv.Narrow | VbStrConv.Katakana, CultureInfo.CurrentCulture.LCID);
      footer = Strings.StrConv(footer, VbStrConv.Narrow | VbStrConv.Katakana, CultureInfo.CurrentCulture.LCID);
      for (int i = 0; i < lineItems.Count; i++) {
        lineItems[i] = Strings.StrConv(lineItems[i], VbStrConv.Narrow | VbStrConv.Katakana, CultureInfo.CurrentCulture.LCID);
      }
    }

    /// <summary>
    /// Each character that encodes to more than one byte becomes '?'. Under UTF-8, "Café" gives
    /// "Caf?". When the total byte count equals the character count, the string is returned
    /// unchanged.
    /// </summary>
    private string filterDoubleByteChars(string unfilteredValue, Encoding encoding) {
      char[] characters = unfilteredValue.ToCharArray();
      if (encoding.GetByteCount(characters) > characters.Length) {
        //there are some bytes holding multi byte chars
        StringBuilder filteredBuilder = new StringBuilder(unfilteredValue);
        for (int index = 0; index < characters.Length; index++) {
          if (encoding.GetByteCount(new char[] { characters[index] }) > 1) {
            filteredBuilder[index] = '?';
          }
        }
        return filteredBuilder.ToString();
      } else {
        return unfilteredValue.ToString();
      }
    }

    private bool writeFile(string folder, string fileName, Encoding encoding, string header, IList<string> lineItems, string footer, out string errorMessage, bool appendToFile) {
      bool result = true;
      try {
        if (!Directory.Exists(folder)) {
          Directory.CreateDirectory(folder);
        }

        // No separator or line break is added between header, items and footer; they are written
        // back to back.
        string fullLocation = folder + "\\" + fileName;

        bool lockTaken = false;
        // Use a "spinlock" to synchronize per filename, since we may process multiple
        // sessions in parallel but want to guarantee serial access to avoid overwriting
        // files etc. and struggle to get .NET to ensure such fine grained synchronisation
        // with standard locks etc.
        StrongBox<SpinLock> sl = fileNameLock.GetOrAdd(fullLocation, key => new StrongBox<SpinLock>(new SpinLock()));

        // Let the lock take as much time as it needs to complete the task.
        // Gotten from http://msdn.microsoft.com/en-us/library/system.threading.spinlock.aspx
        sl.Value.Enter(ref lockTaken);
        try {
          // FileShare.None makes a file held by another process fail here, reported with the
          // general message. OpenOrCreate followed by SetLength(0) overwrites, and Seek to End
          // appends.
          using (FileStream strm = new FileStream(fullLocation, FileMode.OpenOrCreate, FileAccess.ReadWrite, FileShare.None)) {
            if (appendToFile) { //seek the end of the file to append text
              strm.Seek(0L, SeekOrigin.End);
            } else { //truncate the file
              strm.SetLength(0L);
            }
            // The stream is left open for the outer using to close. A byte-order mark is written
            // only when the stream is at position 0, so appends do not repeat it.
            using (StreamWriter fileWriter = new StreamWriter(strm, encoding, 4096, true)) {
              fileWriter.Write(header);
              foreach (string lineItem in lineItems) {
                fileWriter.Write(lineItem);
              }
              fileWriter.Write(footer);
              fileWriter.Flush();
            }
          }
        } finally {
          // Release the lock
          if (lockTaken) {
            sl.Value.Exit();
          }
        }

        errorMessage = string.Empty;
      } catch (UnauthorizedAccessException ex) {
        errorMessage = LexiconDescriptionAttribute.GetLexiconizedDescription(LexiconText.UnauthorizedAccessException);
        Log.Error.Exception(errorMessage + " (UnauthorizedAccessException).", ex);
        result = false;
      } catch (PathTooLongException ex) {
        errorMessage = LexiconDescriptionAttribute.GetLexiconizedDescription(LexiconText.PathTooLongException);
        Log.Error.Exception(errorMessage + " (PathTooLongException).", ex);
        result = false;
      } catch (DirectoryNotFoundException ex) {
        errorMessage = LexiconDescriptionAttribute.GetLexiconizedDescription(LexiconText.DirectoryNotFoundException);
        Log.Error.Exception(errorMessage + " (DirectoryNotFoundException).", ex);
        result = false;
      } catch (Exception ex) {
        errorMessage = LexiconDescriptionAttribute.GetLexiconizedDescription(LexiconText.GeneralException);
        Log.Error.Exception(errorMessage + " (Exception).", ex);
        result = false;
      }
      return result;
    }

    private string applyCustomRules(DmsConnection.FieldRow field, string fieldValue) {
      //Work out if this field should have the custom rule applied.
      bool applyRule = false;
      // Only item-number fields are changed, and only when the rule is configured.
      if (field.FieldType == AddField.FieldType.ItemNumber.ToString() && customRules.Contains(BatchFileCustomRules.RemoveSpacesFromPartsLongerThan13)) {
        applyRule = true;
      }

      if (applyRule) {
        fieldValue = fieldValue.Trim();
        fieldValue = fieldValue.Replace("-", string.Empty);
        // Hyphens are always removed, but spaces only when 13 or more characters remain. " AB-12
        // 345 678 90 " gives "AB1234567890", while "12-34 5" keeps its space as "1234 5".
        if (fieldValue.Length > 12) {
          fieldValue = fieldValue.Replace(" ", string.Empty);
        }
      }
      return fieldValue;
    }

    #endregion
  }

  public class BatchFileCustomRuleHelper {
    private const string RuleSeperator = ",";
    /// <summary>
    /// Comma-separated rule names. Null or empty gives an empty list, and duplicates are kept.
    /// </summary>
    public static List<BatchFileCustomRules> GetCustomRules(string customRulesString) {
      List<BatchFileCustomRules> customRules = new List<BatchFileCustomRules>();
      if ((customRulesString != null) && (customRulesString.Length > 0)) {
        string[] rules = customRulesString.Split(RuleSeperator.ToCharArray());
        foreach (string ruleStr in rules) {
          customRules.Add(EnumHelper.StringToEnum<BatchFileCustomRules>(ruleStr, BatchFileCustomRules.RemoveSpacesFromPartsLongerThan13));
        }
      }
      return customRules;
    }
    public static List<BatchFileCustomRules> GetCustomRulesForFranchise(string franchiseCode) {
      List<BatchFileCustomRules> rules = new List<BatchFileCustomRules>();
      // Returns rules in enum declaration order.
      foreach (BatchFileCustomRules customRule in Enum.GetValues(typeof(BatchFileCustomRules))) {
        if (ApplicableToFranchiseAttribute.IsApplicableToFranchise(customRule, franchiseCode)) {
          rules.Add(customRule);
        }
      }

      return rules;
    }
    /// <summary>
    /// Inverse of GetCustomRules, using the same separator. Null or empty gives an empty string.
    /// </summary>
    public static string GetCustomRulesString(List<BatchFileCustomRules> customRules) {
      if ((customRules == null) || (customRules.Count == 0)) {
        return string.Empty;
      } else {
        string[] rules = new string[customRules.Count];
        for (int i = 0; i < customRules.Count; i++) {
          rules[i] = customRules[i].ToString();
        }

        return string.Join(RuleSeperator, rules);
      }
    }
  }
}
