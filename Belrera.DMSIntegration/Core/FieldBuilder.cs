using System;
using System.Collections.Generic;
using System.Text;
using System.Xml;
using System.Threading;
using System.Xml.XPath;
using Belrera.Common;
using Belrera.Common.Languages;
using Belrera.DMSIntegration.BOM;
using Belrera.DMSIntegration.Data;
using Belrera.DMSIntegration.Core.AddField;
using Belrera.DMSIntegration.Core.Properties;

namespace Belrera.DMSIntegration.Core
{
	/// <summary>
	/// Converts DMS connection field definitions into the text or keystrokes sent for an order, an
	/// order line or exported quote XML. Every public formatter returns a non-null string.
	/// </summary>
	public static class FieldBuilder
	{
		/// <summary>
		/// Formats one configured field for a parts order line. Unknown field types and types
		/// without a value here yield an empty string, never null.
		/// </summary>
		public static string GetLineItemField(DmsConnection.FieldRow field, OrderItem orderItem)
		{
			string formattedField = string.Empty;

			FieldType fieldType;
			try
			{
				// Enum.Parse is case-sensitive here, so a stored type name that differs in case,
				// or one that is unknown, yields an empty field instead of an exception.
				fieldType = (FieldType)Enum.Parse(typeof(FieldType), field.FieldType);
			}
			catch
			{
				return string.Empty;
			}

			switch (fieldType)
			{
				case FieldType.Text:
					formattedField = field.CustomText;
					break;

				case FieldType.PausePrompt:
					formattedField = field.CustomText;
					break;

				case FieldType.BlankField:
					formattedField = string.Empty;
					break;

				case FieldType.CharacterCode:
					// The conversion is not guarded, so a code that Convert.ToChar rejects
					// surfaces as an exception to the caller.
					formattedField = Convert.ToChar(field.CharacterCode).ToString();
					break;

				case FieldType.CurrentDateTime:
					try
					{
						// An empty or null format gives the culture's general date and time
						// pattern. A format string that DateTime rejects falls back to the short
						// date of the current culture.
						formattedField = DateTime.Now.ToString(field.CustomText);
					}
					catch (FormatException)
					{
						formattedField = DateTime.Now.ToShortDateString();
					}
					break;

				case FieldType.SpecialKey:
					formattedField = getSpecialKeyField(field);
					break;

				case FieldType.Return:
				case FieldType.Linefeed:
				case FieldType.Tab:
				case FieldType.Space:
				case FieldType.Comma:
					formattedField = getCommonCharacterField(fieldType);
					break;

					//OrderItem
				case FieldType.ItemNumber:
				case FieldType.QuantityToOrder:
				case FieldType.Description:
				case FieldType.AdjustmentPercentage:
				case FieldType.TaxPercentage:
				case FieldType.RetailPrice:
				case FieldType.ReferenceNumber:
				case FieldType.PartNumber:
					formattedField = getOrderItemField(fieldType, orderItem);
					break;

					//Vehicle
				case FieldType.VehicleCode:
				case FieldType.VehicleName:
				case FieldType.VIN:
				case FieldType.RegistrationNumber:
				case FieldType.Franchise:
					formattedField = getVehicleField(fieldType, orderItem.Vehicle);
					break;

					//Misc
				case FieldType.Delay:
					break;
                case FieldType.TotalPartsCount:
					break;

                case FieldType.CustomerName:
                    break;

                case FieldType.AccountNumber:
                    break;
            }

			// cannot return null to productionQueueFile.AddFormattedField
			if (formattedField == null)
			{
				formattedField = string.Empty;
			}

			return formattedField;
		}

		/// <summary>
		/// Resolves a field from exported service-quote XML. The first pass picks the XML section
		/// from the field group and type. The second pass formats fixed fields or reads the element
		/// named after the type. Groups other than Header, Footer and OperationLineItem are read at
		/// the item node unchanged.
		/// </summary>
		public static string GetSsmLineItemField(DmsConnection.FieldRow field, XPathNavigator orderXml, XPathNavigator orderItemXml)
		{
			string formattedField = string.Empty;

			FieldType fieldType;
			try
			{
				fieldType = (FieldType)Enum.Parse(typeof(FieldType), field.FieldType);
			}
			catch(Exception _ex)
			{
				return string.Empty;
			}

			switch (field.Group)
			{
				case "Header":
				case "Footer":
					//Adjust field groups to fit the appropriate stratergy
					if (field.Group == "Header")
					{
						orderItemXml = orderItemXml.SelectSingleNode("quote");
					}

					// Narrows the navigator to the section that holds this field. A missing
					// section makes the navigator null, and the field then comes back empty. Cases
					// that only break leave the navigator at its current level.
					switch (fieldType)
					{
						//Export_Details
						case FieldType.Franchise:
						case FieldType.Username:
						case FieldType.ExportDate:
						case FieldType.ExportVersion:
							orderItemXml = orderItemXml.SelectSingleNode("export_details");
							break;

						//Quote_Info
						case FieldType.QuoteNumber:
						case FieldType.QuoteCreated:
						case FieldType.QuoteUpdated:
						case FieldType.QuoteExpiry:
						case FieldType.QuoteConsultant:
						case FieldType.Technician:
						case FieldType.QuoteConsultantNo:
						case FieldType.TechnicianNo:
						case FieldType.InvoiceNo:
						case FieldType.JobReadyTime:
						case FieldType.PaymentType:
						case FieldType.Language:
							orderItemXml = orderItemXml.SelectSingleNode("quote_info");
							break;

						//Quote_Details 
						case FieldType.LabourTime:
						case FieldType.LabourCost:
						case FieldType.PartsCost:
						case FieldType.SubletCost:
						case FieldType.SundriesCost:
						case FieldType.TotalCost:
						case FieldType.TaxCost:
						case FieldType.GrandTotal:
						case FieldType.Discount:
							orderItemXml = orderItemXml.SelectSingleNode("quote_details");
							break;

						//Customer_Details
						case FieldType.CustomerName:
						case FieldType.CompanyName:
						case FieldType.Street:
						case FieldType.City:
						case FieldType.State:
						case FieldType.PostCode:
						case FieldType.Telephone:
						case FieldType.Fax:
						case FieldType.MobileNo:
						case FieldType.Email:
						case FieldType.TaxNo:
						case FieldType.Country:
						case FieldType.Street2:
						case FieldType.AccountNo:
						case FieldType.CustomerType:
						case FieldType.TaxCode:
						case FieldType.ContactMethod:
						case FieldType.PrivacyAuth:
							orderItemXml = orderItemXml.SelectSingleNode("customer_details");
							break;

						//VehicleOwner_Detailss
						case FieldType.OwnerType:
						case FieldType.LeaseApprovalNumber:
						case FieldType.ContactName:
							orderItemXml = orderItemXml.SelectSingleNode("vehicleowner_details");
							break;

						//Vehicle_Details
						case FieldType.Rego:
						case FieldType.Vin:
						case FieldType.BuildDate:
						case FieldType.VehicleDetails:
						case FieldType.Odometer:
						case FieldType.ModelSpecial1:
						case FieldType.RegistrationDate:
						case FieldType.WarrantyStartDate:
						case FieldType.LastMotDate:
						case FieldType.NextMotDate:
						case FieldType.LastExhaustGasInspectionDate:
						case FieldType.NextExhaustGasInspectionDate:
							orderItemXml = orderItemXml.SelectSingleNode("vehicle_details");
							break;

						//VehicleDetails_Extended
						case FieldType.ModelCode:
						case FieldType.Series:
						case FieldType.DateRange:
						case FieldType.BodyStyle:
						case FieldType.Drive:
						case FieldType.Trans:
						case FieldType.EngCode:
						case FieldType.TransCode:
						case FieldType.VehicleType:
						case FieldType.TechnicalDescription:
							orderItemXml = orderItemXml.SelectSingleNode("vehicle_details_extended");
							break;

						//Note_Details
						case FieldType.NoteDescription:
							orderItemXml = orderItemXml.SelectSingleNode("note_details");
							break;
						
						//Job_Details
						case FieldType.JobNumber:
							orderItemXml = orderItemXml.SelectSingleNode("jobs/job_details");
							break;

						/***Exclude the Rest from SelectSingleNode***/
						//Order_Header (leave at quote level)
						case FieldType.AccountNumber:
							break;

						//Order Details
						case FieldType.ReferenceNumber:
							break;

						//Header
						case FieldType.DmsNumber:
							break;

						//Customer Address 
						case FieldType.CustomerAddressStreet1:
							break;

						case FieldType.CustomerAddressStreet2:
							break;

						case FieldType.CustomerAddressSuburb:
							break;

						case FieldType.CustomerAddressState:
							break;

						case FieldType.CustomerAddressPostcode:
							break;

						case FieldType.CustomerAddressCountry:
							break;

						case FieldType.CustomerAddressPhoneNumber:
							break;

						case FieldType.CustomerAddressFaxNumber:
							break;

						case FieldType.CustomerAddressContactName:
							break;

						case FieldType.CustomerAddressEmail:
							break;

						//Shipping Address
						case FieldType.ShippingAddressStreet1:
							break;

						case FieldType.ShippingAddressStreet2:
							break;

						case FieldType.ShippingAddressSuburb:
							break;

						case FieldType.ShippingAddressState:
							break;

						case FieldType.ShippingAddressPostcode:
							break;

						case FieldType.ShippingAddressCountry:
							break;

						case FieldType.ShippingAddressPhoneNumber:
							break;

						case FieldType.ShippingAddressFaxNumber:
							break;

						case FieldType.ShippingAddressContactName:
							break;

						case FieldType.ShippingAddressEmail:
							break;

						//Order Details
						case FieldType.OrderTotal:
							break;

						case FieldType.OrderType:
							break;

						case FieldType.General:
							break;

						//Other root tags
						case FieldType.ExportDetails:
							break;

						case FieldType.QuoteInfo:
							break;

						case FieldType.QuoteDetails:
							break;

						case FieldType.CustomerDetails:
							break;

						case FieldType.VehicleOwnerDetails:
							break;

						case FieldType.Vehicle_Details:
							break;

						case FieldType.VehicleDetailsExtended:
							break;

						case FieldType.JobDetails:
							break;

						case FieldType.OperationCode:
							break;

						case FieldType.OperationLabourTime:
							break;

						case FieldType.LabourRate:
							break;

						case FieldType.LabourPrice:
							break;

						case FieldType.TaxRatePercent:
							break;

						case FieldType.LabourPriceData:
							break;

						case FieldType.WarrantyCode:
							break;
							//If there are any header level fields that are group/item specific, move them here
					}
					break;

				case "OperationLineItem":
					//Adjust field groups to fit the appropriate stratergy
					switch (fieldType)
					{
						//Warranty_Code 
						case FieldType.Code:
						case FieldType.Nature:
						case FieldType.Cause:
							orderItemXml = orderItemXml.SelectSingleNode("warranty_codes/warranty_code");
							break;

						case FieldType.PriceLevel:
						case FieldType.PartCost:
						case FieldType.Tax__PartsDetails:
						case FieldType.TotalIncTax__PartsDetails:
						case FieldType.DmsPartRateCode:
						case FieldType.PartRateCode:
							orderItemXml = orderItemXml.SelectSingleNode("parts_details");
							break;

						//SundryDetails
						case FieldType.DmsCode:
						case FieldType.LabourCode:
							orderItemXml = orderItemXml.SelectSingleNode("sundry_details");
							break;

						//SubletDetails
						case FieldType.SubletCost:
							orderItemXml = orderItemXml.SelectSingleNode("sublet_details");
							break;

						//Symptom_Item
						case FieldType.SymptomDescription:
							orderItemXml = orderItemXml.SelectSingleNode("symptom_item");
							break;

						//Exception:
						case FieldType.Username://Still want the actual line item so we can record duplicate fields if backout unchecked
							orderItemXml = orderXml.SelectSingleNode("quote/export_details");
							break;

						default:
							//SubletDetails
							if (fieldType >= (FieldType)164 && fieldType <= (FieldType)165)
							{
								orderItemXml = orderItemXml.SelectSingleNode("sublet_details");
							}
							//SundryDetails
							else if (fieldType >= (FieldType)172 && fieldType <= (FieldType)174)
							{
								orderItemXml = orderItemXml.SelectSingleNode("sundry_details");
							}
							break;
					}
					break;
			}

			switch (fieldType)
			{
				case FieldType.Text:
					formattedField = field.CustomText;
					break;

				case FieldType.PausePrompt:
					formattedField = field.CustomText;
					break;

				case FieldType.BlankField:
					formattedField = string.Empty;
					break;

				case FieldType.CharacterCode:
					char character = Convert.ToChar(field.CharacterCode);
					formattedField = character.ToString();
					break;

				case FieldType.CurrentDateTime:
					try
					{
						DateTime dt = DateTime.Now;
						formattedField = dt.ToString(field.CustomText);
					}
					catch (FormatException)
					{
						DateTime dt = DateTime.Now;
						formattedField = dt.ToShortDateString();
					}
					break;

				case FieldType.SpecialKey:
					formattedField = getSpecialKeyField(field);
					break;

				case FieldType.Return:
				case FieldType.Linefeed:
				case FieldType.Tab:
				case FieldType.Space:
				case FieldType.Comma:
					formattedField = getCommonCharacterField(fieldType);
					break;

				default:
					//Some Fields are the only member of a more dynamic set. Handle them here as exceptions before selecting node(s)
					switch (fieldType)
					{
						case FieldType.Tax__JobDetails:
						case FieldType.Tax__PartsDetails:
						case FieldType.Tax__SubletDetails:
						case FieldType.Tax__SundryDetails:
							fieldType = FieldType.Tax;
							break;

						case FieldType.TotalIncTax__JobDetails:
						case FieldType.TotalIncTax__PartsDetails:
						case FieldType.TotalIncTax__SubletDetails:
						case FieldType.TotalIncTax__SundryDetails:
							fieldType = FieldType.TotalIncTax;
							break;

						// Username always reads from the order's quote/export_details, whatever
						// node the group switch chose, so it is independent of the line item.
						case FieldType.Username://Still want the actual line item so we can record duplicate fields if backout unchecked
							orderItemXml = orderXml.SelectSingleNode("quote/export_details");
							break;
					}

					if (orderItemXml != null)
					{
						// The value is read from the child element named after the lower-cased
						// enum name. For example, QuoteNumber reads "quotenumber" under the
						// section chosen above. Renaming a FieldType member changes which element
						// is read. A missing element or section leaves the result empty.
						XPathNavigator fieldItemXml = orderItemXml.SelectSingleNode(fieldType.ToString().ToLower());

						if (fieldItemXml != null)
						{
							formattedField = fieldItemXml.Value;
						}
					}
					break;
			}
			

			// cannot return null to productionQueueFile.AddFormattedField
			if (formattedField == null)
			{
				formattedField = string.Empty;
			}

			return formattedField;
		}

		/// <summary>
		/// Formats one configured field at order level. Types not listed, such as PausePrompt and
		/// Delay, yield an empty string.
		/// </summary>
		public static string GetElementField(DmsConnection.FieldRow field, Order order)
		{
			string formattedField = string.Empty;

			FieldType fieldType;
			try
			{
				fieldType = (FieldType) Enum.Parse(typeof (FieldType), field.FieldType);
			}
			catch
			{
				return string.Empty;
			}

			switch (fieldType)
			{
				case FieldType.Text:
					formattedField = field.CustomText;
					break;

				case FieldType.CurrentDateTime:
					try
					{
						formattedField = DateTime.Now.ToString(field.CustomText);
					}
					catch(FormatException)
					{
						formattedField = DateTime.Now.ToShortDateString();
					}
					break;

				case FieldType.BlankField:
					formattedField = string.Empty;
					break;

				case FieldType.CharacterCode:
					formattedField = Convert.ToChar(field.CharacterCode).ToString();
					break;

				case FieldType.SpecialKey:
					formattedField = getSpecialKeyField(field);
					break;

				case FieldType.Return:
				case FieldType.Linefeed:
				case FieldType.Tab:
				case FieldType.Space:
				case FieldType.Comma:
					formattedField = getCommonCharacterField(fieldType);
					break;

					//Order
				case FieldType.Description:
				case FieldType.CustomerName:
				case FieldType.AccountNumber:
				case FieldType.ReferenceNumber:
				case FieldType.DmsNumber:
				case FieldType.CustomerAddressStreet1:
				case FieldType.CustomerAddressStreet2:
				case FieldType.CustomerAddressSuburb:
				case FieldType.CustomerAddressState:
				case FieldType.CustomerAddressPostcode:
				case FieldType.CustomerAddressCountry:
				case FieldType.CustomerAddressPhoneNumber:
				case FieldType.CustomerAddressFaxNumber:
				case FieldType.CustomerAddressContactName:
				case FieldType.CustomerAddressEmail:
				case FieldType.ShippingAddressStreet1:
				case FieldType.ShippingAddressStreet2:
				case FieldType.ShippingAddressSuburb:
				case FieldType.ShippingAddressState:
				case FieldType.ShippingAddressPostcode:
				case FieldType.ShippingAddressCountry:
				case FieldType.ShippingAddressPhoneNumber:
				case FieldType.ShippingAddressFaxNumber:
				case FieldType.ShippingAddressContactName:
				case FieldType.ShippingAddressEmail:
				case FieldType.OrderTotal:
				case FieldType.OrderType:
					formattedField = getOrderField(fieldType, order);
					break;

					//Vehicle
				case FieldType.VehicleCode:
				case FieldType.VehicleName:
				case FieldType.VIN:
				case FieldType.RegistrationNumber:
				case FieldType.Franchise:
					formattedField = getVehicleField(fieldType, order.Vehicle);
					break;

                case FieldType.TotalPartsCount:
                    // The count is zero-padded to at least three digits: 7 gives "007", and 1234
                    // stays "1234".
                    formattedField = order.PartsCountToTransfer.ToString("D3");
                    break;
            }

			// cannot return null to productionQueueFile.AddFormattedField
			if(formattedField == null)
			{
				formattedField = string.Empty;
			}

			return formattedField;
		}

        /// <summary>
        /// Atomic fields are sent as one unit rather than character by character, because their
        /// value is a control character, a delay or a SendKeys token whose parts must stay
        /// together. The comparison is against exact enum names.
        /// </summary>
        public static bool IsKeystrokeFieldAtomic(DmsConnection.FieldRow field)
        {
            if (   field.FieldType == FieldType.Delay.ToString()
                || field.FieldType == FieldType.Return.ToString()
                || field.FieldType == FieldType.Linefeed.ToString()
                || field.FieldType == FieldType.Tab.ToString()
                || field.FieldType == FieldType.Comma.ToString()
                || field.FieldType == FieldType.SpecialKey.ToString())
            {
                return true;
            }

            else return false;
        }

        /// <summary>
        /// Builds the keystroke sequence for one field. Atomic fields are added as one item. Other
        /// values are split into single characters, except that with SendKeys a braced token stays
        /// whole. An empty value adds nothing.
        /// </summary>
        public static void CreateKeystrokeDelayedSequence(bool usingSendKeys, IList<SequenceItem> sequence, DmsConnection.FieldRow field, string formattedField)
        {
            if (IsKeystrokeFieldAtomic(field))
            {
                sequence.Add(new SequenceItem(formattedField));
            }
            else
            {
                if (usingSendKeys)
                {
                    StringBuilder specialKey = new StringBuilder();
                    for (int i = 0; i < formattedField.Length; i++)
                    {
                        string character = formattedField.Substring(i, 1);

                        // DMS specified in bracket chars should be escaped

                        // bracket/end found or getting one of many
                        // append number of keys in special char.
                        if ((character == "{") || (specialKey.Length > 0))
                        {
                            specialKey.Append(character);
                            // A closing brace ends the group only when the next character is not
                            // another closing brace. This keeps the SendKeys escape "{}}" together
                            // as one item: for "{}}" the first "}" is followed by "}", so the
                            // group stays open and closes at the second. "A{TAB}b" becomes "A",
                            // "{TAB}", "b".
                            if((character == "}")  && ((i + 1) >= formattedField.Length || formattedField.Substring(i + 1, 1) != "}"))
                            {
                                sequence.Add(new SequenceItem(specialKey.ToString()));
                                specialKey.Length = 0;
                            }
                        }
                        else
                        {
                            sequence.Add(new SequenceItem(character));
                        }
                    }
                }
                else
                {
                    // Without SendKeys, braces carry no meaning and every character, including "{"
                    // and "}", is its own item.
                    for (int i = 0; i < formattedField.Length; i++)
                    {
                        sequence.Add(new SequenceItem(formattedField.Substring(i, 1)));
                    }
                }
            }
        }

		/// <summary>
		/// Builds a SendKeys token. Modifiers come first, in the order Ctrl "^", Alt "%", Shift
		/// "+", and the key name is wrapped in braces. For example, Ctrl and Shift with "F5" give
		/// "^+{F5}". With no key option, no modifiers are emitted and the result is empty.
		/// </summary>
		private static string getSpecialKeyField(DmsConnection.FieldRow field)
		{
			StringBuilder text = new StringBuilder();

			if (field.SpecialKeyOption != null)
			{
				if (field.IsSpecialKeyCtrl)
				{
					text.Append("^");
				}

				if (field.IsSpecialKeyAlt)
				{
					text.Append("%");
				}

				if (field.IsSpecialKeyShift)
				{
					text.Append("+");
				}

				if (field.SpecialKeyOption != null && (field.SpecialKeyOption.Length == 1 &&
				                                       field.SpecialKeyOption[0] >= 'a' && field.SpecialKeyOption[0] <= 'b'))
				{
					text.Append(field.SpecialKeyOption);
				}
				else
				{
					text.Append("{" + field.SpecialKeyOption + "}");
				}
			}

			return text.ToString();
		}

		/// <summary>
		/// Maps the plain character field types to their single character. Any other type gives an
		/// empty string.
		/// </summary>
		private static string getCommonCharacterField(FieldType fieldType)
		{
			switch (fieldType)
			{
				case FieldType.Return:
					return "\r";

				case FieldType.Linefeed:
					return "\n";

				case FieldType.Tab:
					return "\t";

				case FieldType.Comma:
					return ",";

				case FieldType.Space:
					return " ";

				default:
					return string.Empty;
			}
		}

		/// <summary>
		/// Returns empty for a null line. Types not handled here also give empty.
		/// </summary>
		private static string getOrderItemField(FieldType fieldType, OrderItem orderItem)
		{
			if (orderItem == null)
			{
				return string.Empty;
			}

			string formattedField = string.Empty;

			switch (fieldType)
			{
				case FieldType.ItemNumber:
					formattedField = orderItem.FormattedNumber;
					break;

				case FieldType.QuantityToOrder:
					formattedField = orderItem.QuantityToOrder.ToString();
					break;

				case FieldType.Description:
					formattedField = orderItem.Description;
					break;

				case FieldType.RetailPrice:
                    // NaN marks a missing price and is sent as empty. Other values use the current
                    // thread culture's currency format, so 12.5 gives "$12.50" under en-US.
                    if (Double.IsNaN(orderItem.PriceValue))
                        formattedField = string.Empty;
                    else 
					    formattedField = orderItem.PriceValue.ToString("C", Thread.CurrentThread.CurrentCulture.NumberFormat);
					break;

				case FieldType.AdjustmentPercentage:
					formattedField = orderItem.Adjustment;
					break;

				case FieldType.TaxPercentage:
					formattedField = orderItem.Tax;
					break;

				case FieldType.ReferenceNumber:
					formattedField = orderItem.RefrenceNumber;
					break;

				case FieldType.PartNumber:
					formattedField = orderItem.PartNumber;
					break;
			}

			return formattedField;
		}

		/// <summary>
		/// Returns empty for a null order. Customer fields read order.Customer without a null
		/// check, so a customer must be present for them.
		/// </summary>
		private static string getOrderField(FieldType fieldType, Order order)
		{
			if (order == null)
			{
				return string.Empty;
			}

			string formattedField = string.Empty;

			switch (fieldType)
			{
				case FieldType.OrderType:
					// Unrecognised order type descriptions are passed with Quotation as the fallback
					// value before being turned into display text.
					formattedField = LexiconDescriptionAttribute.GetLexiconizedDescription(EnumHelper.StringToEnum<DMSOrderTypeValue>(order.DmsOrderType.Description.ToString(), DMSOrderTypeValue.Quotation));
					break;

                case FieldType.AccountNumber:
                    formattedField = order.Customer.AccountNumber;
                    break;

				case FieldType.ReferenceNumber:
					formattedField = order.DmsReferenceNumber;
					break;

				case FieldType.DmsNumber:
					formattedField = order.DmsNumber;
					break;

                case FieldType.CustomerName:
                    formattedField = order.Customer.Name;
                    break;

				case FieldType.CustomerAddressStreet1:
					// Addresses are indexed by the AddressType value, so the collection must hold
					// the customer and shipping entries at those positions.
					formattedField = order.Customer.Addresses[(int)AddressType.Postal].Street1;
					break;

				case FieldType.CustomerAddressStreet2:
					formattedField = order.Customer.Addresses[(int)AddressType.Postal].Street2;
					break;

				case FieldType.CustomerAddressSuburb:
					formattedField = order.Customer.Addresses[(int)AddressType.Postal].Suburb;
					break;

				case FieldType.CustomerAddressState:
					formattedField = order.Customer.Addresses[(int)AddressType.Postal].State;
					break;

				case FieldType.CustomerAddressPostcode:
					formattedField = order.Customer.Addresses[(int)AddressType.Postal].Postcode;
					break;

				case FieldType.CustomerAddressCountry:
					formattedField = order.Customer.Addresses[(int)AddressType.Postal].Country;
					break;

				case FieldType.CustomerAddressPhoneNumber:
					formattedField = order.Customer.Addresses[(int)AddressType.Postal].PhoneNumber;
					break;

				case FieldType.CustomerAddressFaxNumber:
					formattedField = order.Customer.Addresses[(int)AddressType.Postal].FaxNumber;
					break;

				case FieldType.CustomerAddressContactName:
					formattedField = order.Customer.Addresses[(int)AddressType.Postal].ContactName;
					break;

				case FieldType.CustomerAddressEmail:
					formattedField = order.Customer.Addresses[(int)AddressType.Postal].Email;
					break;

				case FieldType.ShippingAddressStreet1:
					formattedField = order.Customer.Addresses[(int)AddressType.Shipping].Street1;
					break;

				case FieldType.ShippingAddressStreet2:
					formattedField = order.Customer.Addresses[(int)AddressType.Shipping].Street2;
					break;

				case FieldType.ShippingAddressSuburb:
					formattedField = order.Customer.Addresses[(int)AddressType.Shipping].Suburb;
					break;

				case FieldType.ShippingAddressState:
					formattedField = order.Customer.Addresses[(int)AddressType.Shipping].State;
					break;

				case FieldType.ShippingAddressPostcode:
					formattedField = order.Customer.Addresses[(int)AddressType.Shipping].Postcode;
					break;

				case FieldType.ShippingAddressCountry:
					formattedField = order.Customer.Addresses[(int)AddressType.Shipping].Country;
					break;

				case FieldType.ShippingAddressPhoneNumber:
					formattedField = order.Customer.Addresses[(int)AddressType.Shipping].PhoneNumber;
					break;

				case FieldType.ShippingAddressFaxNumber:
					formattedField = order.Customer.Addresses[(int)AddressType.Shipping].FaxNumber;
					break;

				case FieldType.ShippingAddressContactName:
					formattedField = order.Customer.Addresses[(int)AddressType.Shipping].ContactName;
					break;

				case FieldType.ShippingAddressEmail:
					formattedField = order.Customer.Addresses[(int)AddressType.Shipping].Email;
					break;

				case FieldType.OrderTotal:
                    // Formatted as currency in the current thread culture, like the line item
                    // retail price.
                    formattedField = order.TotalPrice.ToString("C", Thread.CurrentThread.CurrentCulture.NumberFormat);
					break;

				case FieldType.Description:
					formattedField = order.Description;
					break;
			}

			return formattedField;
		}

		/// <summary>
		/// Returns empty for a null vehicle. RetailPrice has no vehicle value and stays empty.
		/// </summary>
		private static string getVehicleField(FieldType fieldType, Vehicle vehicle)
		{
			if (vehicle == null)
			{
				return string.Empty;
			}

			string formattedField = string.Empty;

			switch (fieldType)
			{
				case FieldType.VehicleCode:
					formattedField = vehicle.CatalogueReferenceKey;
					break;

				case FieldType.VehicleName:
					formattedField = vehicle.VehicleName;
					break;

				case FieldType.VIN:
					formattedField = vehicle.VehicleIdentificationNumber;
					break;

				case FieldType.RegistrationNumber:
					formattedField = vehicle.RegistrationNumber;
					break;

				case FieldType.Franchise:
					formattedField = getDmsFranchise(vehicle.FranchiseKey);
					break;

				case FieldType.RetailPrice:
					break;
			}

			return formattedField;
		}

		/// <summary>
		/// Maps a franchise key to its DMS name from the embedded resource, which is parsed on
		/// every call. When there is no match or an empty value, the key itself is returned.
		/// </summary>
		private static string getDmsFranchise(string franchiseCode)
		{
			string franchise;
			try
			{
				XmlDocument xDoc = new XmlDocument();
				xDoc.LoadXml(Resources.DmsFranchises);

				// The key is inserted into the XPath between single quotes. Any load or query
				// exception is logged and handled like a missing entry.
				string xpath = string.Format("/root/data[@name='{0}']/value", franchiseCode);
				XmlElement xElement = xDoc.SelectSingleNode(xpath) as XmlElement;
				if (xElement != null)
				{
					franchise = xElement.InnerText;
				}
				else
				{
					franchise = null;
				}
			}
			catch(Exception ex)
			{
				franchise = null;
                Log.Error.Exception(ex);
			}
			if(franchise == null || franchise.Length == 0)
			{
				franchise = franchiseCode;
			}

			return franchise;
		}
	}
}
