using System.Windows.Forms;

using Belrera.Common;
using Belrera.DMSIntegration.Core.TransferMechanisms;
using Belrera.DMSIntegration.Data;

namespace Belrera.DMSIntegration.Core
{
    using System.Collections.Generic;
    using BOM;

    /// <summary>
    /// Builds the keystroke sequence for one non-item section of a workbench order.
    /// </summary>
    public class TransferElement : ITransferElement
    {
        FieldGroup elementType;
        Order order;
        /// <summary>
        /// Reads and writes straight through to the wrapped order.
        /// </summary>
        public int PartsCountToTransfer
        {
            get { return order.PartsCountToTransfer; }
            set { order.PartsCountToTransfer = value; }
        }
        public TransferElement(FieldGroup elementType, Order order)
        {
            this.elementType = elementType;
            this.order = order;
        }

        public IList<SequenceItem> GetTransferSequence(DmsConnection dmsConnection)
        {
            DmsConnection.KeystrokeSettingsRow keystrokeSettings = dmsConnection.KeystrokeSettings[0];
            SendKeysUsing sendKeysMethod = EnumHelper.StringToEnum(keystrokeSettings.SendKeysUsingMethod, SendKeysUsing.Clipboard);
            // Keyboard events and the SendInput and Shell methods count as no-SendKeys, as for the
            // line items. Values are then escaped, and special key fields are let through.
            bool noSendKeys = !keystrokeSettings.SendKeysUsing || sendKeysMethod == SendKeysUsing.KeyboardEvents || sendKeysMethod == SendKeysUsing.SendKeysSendInput || sendKeysMethod == SendKeysUsing.SendKeysShell;

            IList<SequenceItem> transferSequence = new List<SequenceItem>();
            foreach (DmsConnection.FieldRow field in dmsConnection.Field)
            {
                if (field.IsInquiry == false && field.Group == elementType.ToString())
                {
                    // Insert a pause
                    if (field.FieldType == AddField.FieldType.Delay.ToString() && field.Delay > 0)
                    {
                        transferSequence.Add(new SequenceItem(string.Empty, field.Delay));
                    }
                    else if (!(field.FieldType == AddField.FieldType.SpecialKey.ToString() && !noSendKeys))
                    {
                        // Send keystrokes like enter, right cursor etc
                        string newFieldValue = FieldBuilder.GetElementField(field, order);
                        newFieldValue = FieldFormatter.FormatField(field, newFieldValue);
                        if (noSendKeys)
                        {
                            if (field.FieldType != AddField.FieldType.SpecialKey.ToString())
                            {
                                newFieldValue = SendKeyHelper.EscapeReservedChars(newFieldValue);
                            }
                        }

                        // Values of one character go out as a single item; empty values add
                        // nothing.
                        if (keystrokeSettings.DelayKeystrokesBy && newFieldValue.Length > 1)
                        {
                            FieldBuilder.CreateKeystrokeDelayedSequence(noSendKeys, transferSequence, field, newFieldValue);
                        }
                        else if (newFieldValue != string.Empty)
                        {
                            transferSequence.Add(new SequenceItem(newFieldValue));
                        }
                    }
                } // if fields

            } // foreach fields

            return transferSequence;
        }

    }
}
