using System;

using Belrera.Common;

using Belrera.DMSIntegration.Core.TransferMechanisms;
using Belrera.DMSIntegration.Data;

namespace Belrera.DMSIntegration.Core
{
    using System.Collections.Generic;
    using System.Xml.XPath;
    using BOM;

    /// <summary>
    /// Builds the keystroke sequence for one non-item section of an SSM order, reading values from
    /// the order XML.
    /// </summary>
    public class SsmTransferElement : ITransferElement
    {
        FieldGroup elementType;
        private XPathNavigator _orderXml;
        private XPathNavigator _orderItemXml;

        public SsmTransferElement(FieldGroup elementType,  XPathNavigator orderXml, XPathNavigator orderItemXml)
        {
            this.elementType = elementType;
            this._orderXml = orderXml;
            this._orderItemXml = orderItemXml;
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
                // Only transfer fields of this section are used, in the order of the Field table.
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
                        if (field.FieldType == AddField.FieldType.PausePrompt.ToString())
                        {
                            // A pause prompt carries its custom text and Int32.MaxValue as its
                            // delay instead of a typed value.
                            transferSequence.Add(new SequenceItem(field.CustomText, Int32.MaxValue));
                        }
                        else
                        {
                            // Insert a item from the collection
                            string newFieldValue = FieldBuilder.GetSsmLineItemField(field, _orderXml, _orderItemXml);
                            newFieldValue = FieldFormatter.FormatField(field, newFieldValue);
                            if (noSendKeys)
                            {
                                // Special key fields are not escaped, so their key codes keep
                                // their reserved characters.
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
                    }
                } // if fields

            } // foreach fields

            return transferSequence;
        }

    }

}
