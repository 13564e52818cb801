using System;
using System.Collections;
using System.Collections.Generic;
using System.Xml.Serialization;
using System.Xml.XPath;

using Belrera.Common;
using Belrera.DMSIntegration.BOM;
using Belrera.DMSIntegration.Core.TransferMechanisms;
using Belrera.DMSIntegration.Data;

namespace Belrera.DMSIntegration.Core
{
    /// <summary>
    /// One item of an SSM order. The XML element name of the item decides which child nodes feed
    /// each property and which field group is used.
    /// </summary>
    public class SsmTransferItem : ITransferItemElement, ITransferElement
    {
        OrderItem orderItem;
	    private XPathNavigator _orderXml;
        private XPathNavigator _orderItemXml;

        /// <summary>
        /// Built this way the XML is null, so the text properties return empty strings and
        /// ItemFieldGroup is LineItem.
        /// </summary>
        public SsmTransferItem(OrderItem orderItem)
        {
            this.orderItem = orderItem;
        }
        /// <summary>
        /// The item comes first and the order second, unlike SsmTransferElement.
        /// </summary>
        public SsmTransferItem(XPathNavigator orderItemXml, XPathNavigator orderXml)
        {
            this._orderItemXml = orderItemXml;
            this._orderXml = orderXml;
        }

        #region ITransferItem Members
        /// <summary>
        /// An unknown element name or a missing child node gives an empty string. message_data and
        /// quote both give the quote number; the paths differ because quote sits inside
        /// message_data.
        /// </summary>
        public string Number
        {
            get
            {
                if (_orderItemXml == null)
                {
                    return string.Empty;
                }
                string result = string.Empty;
                XPathNavigator node = null;
                switch (_orderItemXml.Name)
                {
                    case "message_data":
                        node = _orderItemXml.SelectSingleNode("quote/quote_info/quotenumber");
                        break;
                    case "job_details":
                        node = _orderItemXml.SelectSingleNode("operationcode");
                        break;
                    case "job_item":
                        node = _orderItemXml.SelectSingleNode("desccode");
                        break;
                    case "part":
                        node = _orderItemXml.SelectSingleNode("partnumber");
                        break;
                    case "sundry_item":
                        node = _orderItemXml.SelectSingleNode("sundryinfo");
                        break;
                    case "sublet_item":
                        node = _orderItemXml.SelectSingleNode("subletdesc");
                        break;
                    case "symptom_item":
                        node = _orderItemXml.SelectSingleNode("symptomdescription");
                        break;
                    case "note_details":
                        node = _orderItemXml.SelectSingleNode("notedescription");
                        break;
                    case "quote":
                        node = _orderItemXml.SelectSingleNode("quote_info/quotenumber");
                        break;
                    default:
                        break;
                }
                if (node != null)
                {
                    result = node.Value;
                }

                return result;
            }
        }

        /// <summary>
        /// For job and quote elements this is the labour time, not a count. Job items, sublets,
        /// symptoms and notes have no quantity.
        /// </summary>
        public string Quantity
        {
            get
            {
                if (_orderItemXml == null)
                {
                    return string.Empty;
                }
                string result = string.Empty;
                XPathNavigator node = null;
                switch (_orderItemXml.Name)
                {
                    case "message_data":
                        node = _orderItemXml.SelectSingleNode("quote/quote_details/labourtime");
                        break;
                    case "job_details":
                        node = _orderItemXml.SelectSingleNode("operationlabourtime");
                        break;
                    case "part":
                        node = _orderItemXml.SelectSingleNode("partquantity");
                        break;
                    case "sundry_item":
                        node = _orderItemXml.SelectSingleNode("sundryquantity");
                        break;
                    case "quote":
                        node = _orderItemXml.SelectSingleNode("quote_details/labourtime");
                        break;
                    default:
                        break;
                }
                if (node != null)
                {
                    result = node.Value;
                }

                return result;
            }
        }

        /// <summary>
        /// The header and footer elements have no description and always give an empty string.
        /// </summary>
        public string Description
        {
            get
            {
                if (_orderItemXml == null)
                {
                    return string.Empty;
                }
                string result = string.Empty;
                XPathNavigator node = null;
                switch (_orderItemXml.Name)
                {
                    case "job_details":
                    case "job_item":
                        node = _orderItemXml.SelectSingleNode("description");
                        break;
                    case "part":
                        node = _orderItemXml.SelectSingleNode("partdesc");
                        break;
                    case "sundry_item":
                        node = _orderItemXml.SelectSingleNode("sundrydesc");
                        break;
                    case "sublet_item":
                        node = _orderItemXml.SelectSingleNode("subletdesc");
                        break;
                    case "symptom_item":
                        node = _orderItemXml.SelectSingleNode("symptomdescription");
                        break;
                    case "note_details":
                        node = _orderItemXml.SelectSingleNode("notedescription");
                        break;
                    case "message_data":
                        break;
                    case "quote":
                        break;
                    default:
                        break;
                }
                if (node != null)
                {
                    result = node.Value;
                }

                return result;
            }
        }

        /// <summary>
        /// The header reads totalcost and the footer reads grandtotal. Elements with no case here
        /// give an empty string.
        /// </summary>
        public string Price
        {
            get
            {
                if (_orderItemXml == null)
                {
                    return string.Empty;
                }
                string result = string.Empty;
                XPathNavigator node = null;
                switch (_orderItemXml.Name)
                {
                    case "message_data":
                        node = _orderItemXml.SelectSingleNode("quote/quote_details/totalcost");
                        break;
                    case "job_details":
                        node = _orderItemXml.SelectSingleNode("labourprice");
                        break;
                    case "part":
                        node = _orderItemXml.SelectSingleNode("partcost");
                        break;
                    case "sundry_item":
                        node = _orderItemXml.SelectSingleNode("sundrycost");
                        break;
                    case "quote":
                        node = _orderItemXml.SelectSingleNode("quote_details/grandtotal");
                        break;
                    default:
                        break;
                }
                if (node != null)
                {
                    result = node.Value;
                }

                return result;
            }
        }

	    /// <summary>
	    /// Decides which Field rows getSequence uses. message_data maps to Header and quote to
	    /// Footer. Unknown names fall back to LineItem, the same as part.
	    /// </summary>
	    public FieldGroup ItemFieldGroup
        {
            get
            {
                if (_orderItemXml == null)
                {
                    return FieldGroup.LineItem;
                }
                FieldGroup result = FieldGroup.LineItem;
                switch (_orderItemXml.Name)
                {
                    case "message_data":
                        result = FieldGroup.Header;
                        break;
                    case "job_details":
                        result = FieldGroup.OperationLineItem;
                        break;
                    case "job_item":
                        result = FieldGroup.JobLineItem;
                        break;
                    case "part":
                        result = FieldGroup.LineItem;
                        break;
                    case "sundry_item":
                        result = FieldGroup.SundryLineItem;
                        break;
                    case "sublet_item":
                        result = FieldGroup.SubletLineItem;
                        break;
                    case "symptom_item":
                        result = FieldGroup.SymptomLineItem;
                        break;
                    case "note_details":
                        result = FieldGroup.NoteLineItem;
                        break;
                    case "quote":
                        result = FieldGroup.Footer;
                        break;
                    default:
                        break;
                }

                return result;
            }
        }

		/// <summary>
		/// Null when the item was built from XML.
		/// </summary>
		public OrderItem WorkbenchItem => orderItem;

	    public IList<SequenceItem> GetInquirySequence(DmsConnection dmsConnection)
        {
            return getSequence(true, dmsConnection);
        }
        public IList<SequenceItem> GetTransferSequence(DmsConnection dmsConnection)
        {
            return getSequence(false, dmsConnection);
        }

        private IList<SequenceItem> getSequence(bool isInquiry, DmsConnection dmsConnection)
        {
            DmsConnection.KeystrokeSettingsRow keystrokeSettings = dmsConnection.KeystrokeSettings[0];
            // Clipboard is passed as the fallback when the stored method name is not a
            // SendKeysUsing value.
            SendKeysUsing sendKeysMethod = EnumHelper.StringToEnum(keystrokeSettings.SendKeysUsingMethod, SendKeysUsing.Clipboard);
            // Keyboard events and the SendInput and Shell methods count as no-SendKeys. Values are
            // then escaped, and special key fields are let through.
            bool noSendKeys = !keystrokeSettings.SendKeysUsing || sendKeysMethod == SendKeysUsing.KeyboardEvents || sendKeysMethod == SendKeysUsing.SendKeysSendInput || sendKeysMethod == SendKeysUsing.SendKeysShell;

            IList<SequenceItem> transferSequence = new List<SequenceItem>();
            foreach (DmsConnection.FieldRow field in dmsConnection.Field)
            {
                // Inquiry and transfer draw on separate field sets from the same table.
                if (field.IsInquiry == isInquiry)
                {
                    if (field.Group == this.ItemFieldGroup.ToString())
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
                                transferSequence.Add(new SequenceItem(field.CustomText, Int32.MaxValue));
                            }
                            else
                            {
                                // The order XML is passed as well, so item fields can read
                                // order-level data.
                                string newFieldValue = FieldBuilder.GetSsmLineItemField(field, _orderXml, _orderItemXml);

                                newFieldValue = FieldFormatter.FormatField(field, newFieldValue);
                                if (noSendKeys)
                                {
                                    if (field.FieldType != AddField.FieldType.SpecialKey.ToString())
                                    {
                                        newFieldValue = SendKeyHelper.EscapeReservedChars(newFieldValue);
                                    }
                                }

                                // Values of one character go out as a single item; empty values
                                // add nothing.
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
                    } // if item
                }
            } // foreach fields
            return transferSequence;
        }

        #endregion
    }

}
