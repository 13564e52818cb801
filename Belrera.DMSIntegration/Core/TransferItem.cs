using System.Collections.Generic;
using System.Security.Principal;
using System.Threading;

using Belrera.Common;

using Belrera.DMSIntegration.BOM;
using Belrera.DMSIntegration.Core.TransferMechanisms;
using Belrera.DMSIntegration.Data;

namespace Belrera.DMSIntegration.Core
{
	/// <summary>
	/// One workbench order line. It always uses the LineItem field group, whatever the item holds.
	/// </summary>
	public class TransferItem : ITransferItemElement, ITransferElement
	{
		OrderItem orderItem;

		public TransferItem(OrderItem orderItem)
		{
			this.orderItem = orderItem;
		}

		/// <summary>
		/// The number is stored both raw and formatted.
		/// </summary>
		public TransferItem(string number, string quantity, string description)
		{
			this.orderItem = new OrderItem();
			this.orderItem.Number = number;
			this.orderItem.FormattedNumber = number;
			this.orderItem.Description = description;
			
			// An unparsable quantity becomes 1, e.g. "abc" gives 1. Parsing uses the current
			// culture, so "2.5" gives 2.5 only where "." is the decimal separator.
			if(!double.TryParse(quantity, out var result))
			{
				result = 1;
			}
			this.orderItem.QuantityToOrder = result;
		}
		#region ITransferItem Members
		public string Number
		{
			get
			{
				// A null formatted number gives an empty string, never null.
				if (orderItem == null || orderItem.FormattedNumber == null)
				{
					return string.Empty;
				}
				return orderItem.FormattedNumber;
			}
		}

		public string Quantity
		{
			get
			{
				if (orderItem == null) return string.Empty;
				return orderItem.QuantityToOrder.ToString();
			}
		}

		public string Description
		{
			get
			{
				if (orderItem == null) return string.Empty;
				return orderItem.Description;
			}
		}

		public string Price
		{
			get
			{
				if (orderItem == null) return string.Empty;

				// NaN marks an unknown price and gives an empty string. Otherwise it is formatted
				// as currency in the thread culture, e.g. 12.5 gives "$12.50" under en-US.
				if(double.IsNaN(orderItem.PriceValue))
				{
					return string.Empty;
				}
				return orderItem.PriceValue.ToString("C", Thread.CurrentThread.CurrentCulture.NumberFormat);
			}
		}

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
	        SendKeysUsing sendKeysMethod = EnumHelper.StringToEnum(keystrokeSettings.SendKeysUsingMethod, SendKeysUsing.Clipboard);
	        // Keyboard events and the SendInput and Shell methods count as no-SendKeys. Values are
	        // then escaped, and special key fields are let through.
	        bool noSendKeys = !keystrokeSettings.SendKeysUsing || sendKeysMethod == SendKeysUsing.KeyboardEvents || sendKeysMethod == SendKeysUsing.SendKeysSendInput || sendKeysMethod == SendKeysUsing.SendKeysShell;

	        IList<SequenceItem> transferSequence = new List<SequenceItem>();
	        foreach (DmsConnection.FieldRow field in dmsConnection.Field)
	        {
	            if (field.IsInquiry == isInquiry)
	            {
	                // Unlike SsmTransferItem, the group here is fixed to LineItem.
	                if (field.Group == FieldGroup.LineItem.ToString())
	                {
	                    // Insert a pause
	                    if (field.FieldType == AddField.FieldType.Delay.ToString() && field.Delay > 0)
	                    {
	                        transferSequence.Add(new SequenceItem(string.Empty, field.Delay));
	                    }
	                    else if (!(field.FieldType == AddField.FieldType.SpecialKey.ToString() && !noSendKeys))
	                    {
	                        // Send keystrokes like enter, right cursor etc
	                        string newFieldValue = FieldBuilder.GetLineItemField(field, orderItem);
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
	                } // if item
	            }
	        } // foreach fields
	        return transferSequence;
	    }

        #endregion
    }
}
