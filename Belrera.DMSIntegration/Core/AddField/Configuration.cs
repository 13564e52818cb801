using Belrera.DMSIntegration.Data;
using System;
using System.Collections.Generic;

namespace Belrera.DMSIntegration.Core.AddField
{
    /// <summary>
    /// Holds the field-type choices and fixed-width flag either for one connection type and section
    /// or for a single field type. All tables are static and built once; an instance only picks
    /// entries from them.
    /// </summary>
    public class Configuration
    {
        /// <summary>
        /// Keyed by option-list kind. Each array is built once and handed to every instance that
        /// asks for that kind.
        /// </summary>
        private static Dictionary<FieldTypeOptionList, ComboItem[]> comboItemLists = new Dictionary<FieldTypeOptionList, ComboItem[]>();
        /// <summary>
        /// Keyed by field type and read only by defaultConfig and the two single-field
        /// constructors. Only the types added in the static constructor are present.
        /// </summary>
        private static Dictionary<FieldType, ComboItem[]> singleItemLists = new Dictionary<FieldType, ComboItem[]>();
        /// <summary>
        /// Only BatchFileFixed maps to true.
        /// </summary>
        private static Dictionary<DmsConnectionTypes, bool> fixedWidthMap = new Dictionary<DmsConnectionTypes, bool>();
        /// <summary>
        /// Keyed by the string from getFieldTypeOptionsKey, not by the enums themselves.
        /// </summary>
        private static Dictionary<string, FieldTypeOptionList> fieldTypeOptionsMap = new Dictionary<string, FieldTypeOptionList>();

        private bool singleFieldEditMode;
        private bool fixedWidth;
        private ComboItem[] fieldTypeOptions;

        public Configuration(DmsConnectionTypes connectionType, FieldGroup fieldGroup)
        {
            string fieldTypeOptionsMapKey = getFieldTypeOptionsKey(connectionType, fieldGroup);
            // The indexer throws KeyNotFoundException when the pair has no entry. That happens for
            // the MMP, web-service, SSM file and None types with any group, and for the
            // delimited, fixed and keystroke kinds with any group other than Header, Footer or
            // LineItem. The lookup runs before defaultConfig, so nothing is assigned when it
            // throws.
            FieldTypeOptionList optionKind = fieldTypeOptionsMap[fieldTypeOptionsMapKey];
            // Sets the fallbacks, which the following lines override where their lookups succeed.
            defaultConfig();
            // Every list kind the map can yield is added in the static constructor. This check
            // therefore always succeeds here, and the ItemNumber default from defaultConfig is
            // replaced.
            if(comboItemLists.ContainsKey(optionKind)) { fieldTypeOptions = comboItemLists[optionKind]; }
            // Connection types missing from fixedWidthMap keep false from defaultConfig.
            if(fixedWidthMap.ContainsKey(connectionType)) { fixedWidth = fixedWidthMap[connectionType]; }
            // Only this constructor clears the flag; both single-field constructors leave it true.
            singleFieldEditMode = false;
        }

        /// <summary>
        /// Offers only the single-item list for fieldType, and always reports variable width
        /// whatever the connection.
        /// </summary>
        public Configuration(FieldType fieldType)
        {
            defaultConfig();
            // A field type with no single-item entry, such as RetailPrice or BlankField, keeps the
            // ItemNumber list set by defaultConfig.
            if (singleItemLists.ContainsKey(fieldType)) { fieldTypeOptions = singleItemLists[fieldType]; }
            fixedWidth = false;
            singleFieldEditMode = true;
        }

        /// <summary>
        /// Like the single-type constructor, but the fixed-width flag comes from the connection
        /// type. It works for any connection type, including those with no option-list entry.
        /// </summary>
        public Configuration(DmsConnectionTypes connectionType, FieldType fieldType)
        {
            defaultConfig();
            // Falls back to the ItemNumber list for field types not in singleItemLists.
            if (singleItemLists.ContainsKey(fieldType)) { fieldTypeOptions = singleItemLists[fieldType]; }
            if(fixedWidthMap.ContainsKey(connectionType)) { fixedWidth = fixedWidthMap[connectionType]; }
            singleFieldEditMode = true;
        }

        public bool SingleFieldEditMode { get { return singleFieldEditMode; } }
        public bool FixedWidth { get { return fixedWidth; } }
        /// <summary>
        /// Returns the array held in the static dictionaries, not a copy. Every instance built for
        /// the same list gets the same array, so changing an element through this property changes
        /// it for all of them and for later instances.
        /// </summary>
        public ComboItem[] FieldTypeOptions { get { return fieldTypeOptions; } }

        /// <summary>
        /// Fallback state shared by all constructors: ItemNumber as the only option, variable width
        /// and single-field mode.
        /// </summary>
        private void defaultConfig()
        {
            fieldTypeOptions = singleItemLists[FieldType.ItemNumber];
            fixedWidth = false;
            singleFieldEditMode = true;
        }

        /// <summary>
        /// Each Add throws ArgumentException on a repeated key. That fails the type initializer,
        /// and every later use of Configuration then throws TypeInitializationException. The
        /// runtime runs this once before first use, and the four dictionaries are written nowhere
        /// else, so afterwards they are only read.
        /// </summary>
        static Configuration()
        {
            /* START - Parse Single Option Combo Lists */
            singleItemLists.Add(FieldType.Delay, new ComboItem[]
            {
                new ComboItem(FieldType.Delay, new DelayCustomiser())
            });

            singleItemLists.Add(FieldType.Text, new ComboItem[]
            {
                new ComboItem(FieldType.Text, new TextCustomiser())
            });

            // PausePrompt and CurrentDateTime reuse TextCustomiser. The customiser is chosen per
            // entry, so the same field type can carry different customisers in different lists.
            singleItemLists.Add(FieldType.PausePrompt, new ComboItem[]
            {
                new ComboItem(FieldType.PausePrompt, new TextCustomiser())
            });

            singleItemLists.Add(FieldType.CharacterCode, new ComboItem[]
            {
                new ComboItem(FieldType.CharacterCode, new CharacterCodeCustomiser())
            });

            singleItemLists.Add(FieldType.SpecialKey, new ComboItem[]
            {
                new ComboItem(FieldType.SpecialKey, new SpecialKeyCustomiser())
            });

            singleItemLists.Add(FieldType.CurrentDateTime, new ComboItem[]
            {
               new ComboItem(FieldType.CurrentDateTime, new TextCustomiser())
            });

            // defaultConfig reads this entry with the indexer in every constructor. Removing it
            // makes every Configuration constructor throw KeyNotFoundException.
            singleItemLists.Add(FieldType.ItemNumber, new ComboItem[]
            {
                new ComboItem(FieldType.ItemNumber, new ItemNumberCustomiser())
            });

            singleItemLists.Add(FieldType.VIN, new ComboItem[]
            {
               new ComboItem(FieldType.VIN)
            });

            singleItemLists.Add(FieldType.QuantityToOrder, new ComboItem[]
            {
                new ComboItem(FieldType.QuantityToOrder)
            });

            singleItemLists.Add(FieldType.Description, new ComboItem[]
            {
                new ComboItem(FieldType.Description)
            });

            singleItemLists.Add(FieldType.RegistrationNumber, new ComboItem[]
            {
                new ComboItem(FieldType.RegistrationNumber),
            });

            singleItemLists.Add(FieldType.CustomerName, new ComboItem[] {
               new ComboItem(FieldType.CustomerName)
            });

            singleItemLists.Add(FieldType.AccountNumber, new ComboItem[] {
                new ComboItem(FieldType.AccountNumber),
            });

            /* START - Parse Kind Specific Combo Lists */
            comboItemLists.Add(FieldTypeOptionList.BatchFileDelimitedHeaderFooter, getBatchFileDelimitedHeaderFooter());
            comboItemLists.Add(FieldTypeOptionList.BatchFileDelimitedLineItem, getBatchFileDelimitedLineItem());
            comboItemLists.Add(FieldTypeOptionList.BatchFileFixedHeaderFooter, getBatchFileFixedHeaderFooter());
            comboItemLists.Add(FieldTypeOptionList.BatchFileFixedLineItem, getBatchFileFixedLineItem());
            comboItemLists.Add(FieldTypeOptionList.KeystrokeLineByLineHeaderFooter, getKeystrokeLineByLineHeaderFooter());
            comboItemLists.Add(FieldTypeOptionList.KeystrokeLineByLineLineItem, getKeystrokeLineByLineLineItem());
            comboItemLists.Add(FieldTypeOptionList.KeystrokeBatchHeaderFooter, getKeystrokeBatchHeaderFooter());
            comboItemLists.Add(FieldTypeOptionList.KeystrokeBatchLineItem, getKeystrokeBatchLineItem());

            comboItemLists.Add(FieldTypeOptionList.SsmKeystrokeHeaderFooter, getSsmKeystrokeHeaderFooter());
            comboItemLists.Add(FieldTypeOptionList.SsmKeystrokeOperationLineItem, getSsmKeystrokeOperationLineItem());
            comboItemLists.Add(FieldTypeOptionList.SsmKeystrokeJobLineItem, getSsmKeystrokeJobLineItem());
            comboItemLists.Add(FieldTypeOptionList.SsmKeystrokePartLineItem, getSsmKeystrokePartLineItem());
            comboItemLists.Add(FieldTypeOptionList.SsmKeystrokeSundryLineItem, getSsmKeystrokeSundryLineItem());
            comboItemLists.Add(FieldTypeOptionList.SsmKeystrokeSubletLineItem, getSsmKeystrokeSubletLineItem());
            comboItemLists.Add(FieldTypeOptionList.SsmKeystrokeSymptomLineItem, getSsmKeystrokeSymptomLineItem());
            comboItemLists.Add(FieldTypeOptionList.SsmKeystrokeNoteLineItem, getSsmKeystrokeNoteLineItem());
            /* END - Parse Kind Specific Combo Lists */

            /* START - Parse Fixed Width Map */
            fixedWidthMap.Add(DmsConnectionTypes.BatchFileDelimited, false);
            // The only fixed-width connection type. Its option lists are also the only ones that
            // carry BlankField.
            fixedWidthMap.Add(DmsConnectionTypes.BatchFileFixed, true);
            fixedWidthMap.Add(DmsConnectionTypes.KeystrokeLineByLine, false);
            fixedWidthMap.Add(DmsConnectionTypes.KeystrokeBatch, false);
            fixedWidthMap.Add(DmsConnectionTypes.SsmKeystrokeLineByLine, false);
            fixedWidthMap.Add(DmsConnectionTypes.SsmKeystrokeBatch, false);
            /* END - Parse Fixed Width Map */

            /* START - Parse Field Type Options Map */
            fieldTypeOptionsMap.Add(getFieldTypeOptionsKey(DmsConnectionTypes.BatchFileDelimited, FieldGroup.Header), FieldTypeOptionList.BatchFileDelimitedHeaderFooter);
            // Header and Footer map to the same kind, so both sections receive the same array
            // instance.
            fieldTypeOptionsMap.Add(getFieldTypeOptionsKey(DmsConnectionTypes.BatchFileDelimited, FieldGroup.Footer), FieldTypeOptionList.BatchFileDelimitedHeaderFooter);
            fieldTypeOptionsMap.Add(getFieldTypeOptionsKey(DmsConnectionTypes.BatchFileDelimited, FieldGroup.LineItem), FieldTypeOptionList.BatchFileDelimitedLineItem);

            fieldTypeOptionsMap.Add(getFieldTypeOptionsKey(DmsConnectionTypes.BatchFileFixed, FieldGroup.Header), FieldTypeOptionList.BatchFileFixedHeaderFooter);
            fieldTypeOptionsMap.Add(getFieldTypeOptionsKey(DmsConnectionTypes.BatchFileFixed, FieldGroup.Footer), FieldTypeOptionList.BatchFileFixedHeaderFooter);
            fieldTypeOptionsMap.Add(getFieldTypeOptionsKey(DmsConnectionTypes.BatchFileFixed, FieldGroup.LineItem), FieldTypeOptionList.BatchFileFixedLineItem);

            fieldTypeOptionsMap.Add(getFieldTypeOptionsKey(DmsConnectionTypes.KeystrokeLineByLine, FieldGroup.Header), FieldTypeOptionList.KeystrokeLineByLineHeaderFooter);
            fieldTypeOptionsMap.Add(getFieldTypeOptionsKey(DmsConnectionTypes.KeystrokeLineByLine, FieldGroup.Footer), FieldTypeOptionList.KeystrokeLineByLineHeaderFooter);
            fieldTypeOptionsMap.Add(getFieldTypeOptionsKey(DmsConnectionTypes.KeystrokeLineByLine, FieldGroup.LineItem), FieldTypeOptionList.KeystrokeLineByLineLineItem);

            fieldTypeOptionsMap.Add(getFieldTypeOptionsKey(DmsConnectionTypes.KeystrokeBatch, FieldGroup.Header), FieldTypeOptionList.KeystrokeBatchHeaderFooter);
            fieldTypeOptionsMap.Add(getFieldTypeOptionsKey(DmsConnectionTypes.KeystrokeBatch, FieldGroup.Footer), FieldTypeOptionList.KeystrokeBatchHeaderFooter);
            fieldTypeOptionsMap.Add(getFieldTypeOptionsKey(DmsConnectionTypes.KeystrokeBatch, FieldGroup.LineItem), FieldTypeOptionList.KeystrokeBatchLineItem);

            // The SSM kinds accept extra line-item groups. LineItem here maps to the part list.
            fieldTypeOptionsMap.Add(getFieldTypeOptionsKey(DmsConnectionTypes.SsmKeystrokeLineByLine, FieldGroup.Header), FieldTypeOptionList.SsmKeystrokeHeaderFooter);
            fieldTypeOptionsMap.Add(getFieldTypeOptionsKey(DmsConnectionTypes.SsmKeystrokeLineByLine, FieldGroup.Footer), FieldTypeOptionList.SsmKeystrokeHeaderFooter);
            fieldTypeOptionsMap.Add(getFieldTypeOptionsKey(DmsConnectionTypes.SsmKeystrokeLineByLine, FieldGroup.OperationLineItem), FieldTypeOptionList.SsmKeystrokeOperationLineItem);
            fieldTypeOptionsMap.Add(getFieldTypeOptionsKey(DmsConnectionTypes.SsmKeystrokeLineByLine, FieldGroup.JobLineItem), FieldTypeOptionList.SsmKeystrokeJobLineItem);
            fieldTypeOptionsMap.Add(getFieldTypeOptionsKey(DmsConnectionTypes.SsmKeystrokeLineByLine, FieldGroup.LineItem), FieldTypeOptionList.SsmKeystrokePartLineItem);
            fieldTypeOptionsMap.Add(getFieldTypeOptionsKey(DmsConnectionTypes.SsmKeystrokeLineByLine, FieldGroup.SundryLineItem), FieldTypeOptionList.SsmKeystrokeSundryLineItem);
            fieldTypeOptionsMap.Add(getFieldTypeOptionsKey(DmsConnectionTypes.SsmKeystrokeLineByLine, FieldGroup.SubletLineItem), FieldTypeOptionList.SsmKeystrokeSubletLineItem);
            fieldTypeOptionsMap.Add(getFieldTypeOptionsKey(DmsConnectionTypes.SsmKeystrokeLineByLine, FieldGroup.SymptomLineItem), FieldTypeOptionList.SsmKeystrokeSymptomLineItem);
            fieldTypeOptionsMap.Add(getFieldTypeOptionsKey(DmsConnectionTypes.SsmKeystrokeLineByLine, FieldGroup.NoteLineItem), FieldTypeOptionList.SsmKeystrokeNoteLineItem);

            // SsmKeystrokeBatch reuses the SsmKeystrokeLineByLine kinds, so both connection types share the same
            // array instances. A change to one SSM list applies to both.
            fieldTypeOptionsMap.Add(getFieldTypeOptionsKey(DmsConnectionTypes.SsmKeystrokeBatch, FieldGroup.Header), FieldTypeOptionList.SsmKeystrokeHeaderFooter);
            fieldTypeOptionsMap.Add(getFieldTypeOptionsKey(DmsConnectionTypes.SsmKeystrokeBatch, FieldGroup.Footer), FieldTypeOptionList.SsmKeystrokeHeaderFooter);
            fieldTypeOptionsMap.Add(getFieldTypeOptionsKey(DmsConnectionTypes.SsmKeystrokeBatch, FieldGroup.OperationLineItem), FieldTypeOptionList.SsmKeystrokeOperationLineItem);
            fieldTypeOptionsMap.Add(getFieldTypeOptionsKey(DmsConnectionTypes.SsmKeystrokeBatch, FieldGroup.JobLineItem), FieldTypeOptionList.SsmKeystrokeJobLineItem);
            fieldTypeOptionsMap.Add(getFieldTypeOptionsKey(DmsConnectionTypes.SsmKeystrokeBatch, FieldGroup.LineItem), FieldTypeOptionList.SsmKeystrokePartLineItem);
            fieldTypeOptionsMap.Add(getFieldTypeOptionsKey(DmsConnectionTypes.SsmKeystrokeBatch, FieldGroup.SundryLineItem), FieldTypeOptionList.SsmKeystrokeSundryLineItem);
            fieldTypeOptionsMap.Add(getFieldTypeOptionsKey(DmsConnectionTypes.SsmKeystrokeBatch, FieldGroup.SubletLineItem), FieldTypeOptionList.SsmKeystrokeSubletLineItem);
            fieldTypeOptionsMap.Add(getFieldTypeOptionsKey(DmsConnectionTypes.SsmKeystrokeBatch, FieldGroup.SymptomLineItem), FieldTypeOptionList.SsmKeystrokeSymptomLineItem);
            fieldTypeOptionsMap.Add(getFieldTypeOptionsKey(DmsConnectionTypes.SsmKeystrokeBatch, FieldGroup.NoteLineItem), FieldTypeOptionList.SsmKeystrokeNoteLineItem);

            /* END - Parse Field Type Options Map */
        }

        private static string getFieldTypeOptionsKey(DmsConnectionTypes connectionType, FieldGroup fieldGroup)
        {
            // Example: KeystrokeBatch with LineItem gives "KeystrokeBatch-:-LineItem". The key is
            // built from enum names both when the map is filled and when it is read, so renaming a
            // member keeps the two in step. A value with no named member turns into its number and
            // finds no entry.
            return connectionType.ToString() + "-:-" + fieldGroup.ToString();
        }

        private static ComboItem[] addItem(ComboItem[] list, ComboItem newItem)
        {
            // Always returns a new array one longer and leaves list untouched. For example, the 40
            // header items become 41, with newItem at index 40. A null list throws
            // NullReferenceException; an empty one gives a one-element array.
            ComboItem[] newList = new ComboItem[list.Length + 1];
            Array.Copy(list, newList, list.Length);
            newList[list.Length] = newItem;
            return newList;
        }

        private static ComboItem[] getBatchFileFixedHeaderFooter()
        {
            // BlankField is only offered for the fixed-width connection. It is appended last,
            // giving 41 header and footer items and 19 line items.
            return addItem(getHeaderItems(), new ComboItem(FieldType.BlankField, new BlankFieldCustomiser()));
        }

        private static ComboItem[] getBatchFileFixedLineItem()
        {
            return addItem(getLineItems(), new ComboItem(FieldType.BlankField, new BlankFieldCustomiser()));
        }

        private static ComboItem[] getBatchFileDelimitedHeaderFooter()
        {
            // Returned as built. The delimited lists differ from the fixed ones only by lacking
            // the trailing BlankField.
            return getHeaderItems();
        }

        private static ComboItem[] getBatchFileDelimitedLineItem()
        {
            return getLineItems();
        }

        private static ComboItem[] getKeystrokeLineByLineHeaderFooter()
        {
            // The line-by-line and batch keystroke lists have the same content. Each getter builds
            // its own arrays, though, so no array or ComboItem is shared between option-list
            // kinds.
            return addKeystrokeSpecificItems(getHeaderItems());
        }

        private static ComboItem[] getKeystrokeLineByLineLineItem()
        {
            return addKeystrokeSpecificItems(getLineItems());
        }

        private static ComboItem[] getKeystrokeBatchHeaderFooter()
        {
            return addKeystrokeSpecificItems(getHeaderItems());
        }

        private static ComboItem[] getKeystrokeBatchLineItem()
        {
            return addKeystrokeSpecificItems(getLineItems());
        }

        private static ComboItem[] getSsmKeystrokeHeaderFooter()
        {
            return addSsmKeystrokeSpecificItems(getSsmHeaderFooterItems());
        }

        private static ComboItem[] getSsmKeystrokeOperationLineItem()
        {
            // The SSM operation, job, part, sundry, sublet, symptom and note lists each start with
            // the same fourteen entries, from General through Username. Only what follows the
            // fourteenth differs.
            return addSsmKeystrokeSpecificItems(getOperationLineItems());
        }

        private static ComboItem[] getSsmKeystrokeJobLineItem()
        {
            return addSsmKeystrokeSpecificItems(getJobLineItems());
        }

        private static ComboItem[] getSsmKeystrokePartLineItem()
        {
            return addSsmKeystrokeSpecificItems(getPartLineItems());
        }

        private static ComboItem[] getSsmKeystrokeSundryLineItem()
        {
            return addSsmKeystrokeSpecificItems(getSundryLineItems());
        }

        private static ComboItem[] getSsmKeystrokeSubletLineItem()
        {
            return addSsmKeystrokeSpecificItems(getSubletLineItems());
        }

        private static ComboItem[] getSsmKeystrokeSymptomLineItem()
        {
            return addSsmKeystrokeSpecificItems(getSymptomLineItems());
        }

        private static ComboItem[] getSsmKeystrokeNoteLineItem()
        {
            return addSsmKeystrokeSpecificItems(getNoteLineItems());
        }

        /// <summary>
        /// Appends to a copy each time, so the array passed in is left unchanged.
        /// </summary>
        private static ComboItem[] addKeystrokeSpecificItems(ComboItem[] returnValue)
        {
            // Appended in this order after the base list, so SpecialKey and Delay are always the
            // last two options. That gives 42 items for header and footer and 20 for line items.
            returnValue = addItem(returnValue, new ComboItem(FieldType.SpecialKey, new SpecialKeyCustomiser()));
            returnValue = addItem(returnValue, new ComboItem(FieldType.Delay, new DelayCustomiser()));
            return returnValue;
        }

        private static ComboItem[] addSsmKeystrokeSpecificItems(ComboItem[] returnValue)
        {
            // Returns its argument unchanged. Every SSM base list already holds SpecialKey and
            // Delay, so passing them through addKeystrokeSpecificItems instead would list those
            // two twice.
            return returnValue;
        }

        /// <summary>
        /// 18 items, used as the base for the delimited, fixed and keystroke line-item lists. Each
        /// call builds new instances.
        /// </summary>
        private static ComboItem[] getLineItems()
        {
            return new ComboItem[] {
                new ComboItem(FieldType.ItemNumber, new ItemNumberCustomiser()),
                new ComboItem(FieldType.QuantityToOrder),
                new ComboItem(FieldType.Description),
                new ComboItem(FieldType.RetailPrice, new PriceCustomiser()),
                new ComboItem(FieldType.AdjustmentPercentage),
                new ComboItem(FieldType.TaxPercentage),
                new ComboItem(FieldType.VehicleCode),
                new ComboItem(FieldType.VehicleName),
                new ComboItem(FieldType.VIN),
                new ComboItem(FieldType.RegistrationNumber),
                new ComboItem(FieldType.Return, new UnformattableCustomiser()),
                new ComboItem(FieldType.Linefeed, new UnformattableCustomiser()),
                new ComboItem(FieldType.Tab, new UnformattableCustomiser()),
                new ComboItem(FieldType.Space, new UnformattableCustomiser()),
                new ComboItem(FieldType.Comma, new UnformattableCustomiser()),
                new ComboItem(FieldType.CharacterCode, new CharacterCodeCustomiser()),
                new ComboItem(FieldType.Text, new TextCustomiser()),
                new ComboItem(FieldType.CurrentDateTime, new TextCustomiser())
            };
        }

        private static ComboItem[] getOperationLineItems()
        {
            // The same FieldType recurs after different HeaderCustomiser entries: JobNumber five
            // times, and LabourRate, DmsCode and LabourCode twice each. The copies differ only by
            // position and by which HeaderCustomiser entry precedes them, so reordering moves a
            // field under a different one. WarrantyCode and Warranty_Code are separate members and
            // both appear here.
            return new ComboItem[] {
                new ComboItem(FieldType.General, new HeaderCustomiser()),
                new ComboItem(FieldType.Return, new UnformattableCustomiser()),
                new ComboItem(FieldType.Linefeed, new UnformattableCustomiser()),
                new ComboItem(FieldType.Tab, new UnformattableCustomiser()),
                new ComboItem(FieldType.Space, new UnformattableCustomiser()),
                new ComboItem(FieldType.Comma, new UnformattableCustomiser()),
                new ComboItem(FieldType.CharacterCode, new CharacterCodeCustomiser()),
                new ComboItem(FieldType.Text, new TextCustomiser()),
                new ComboItem(FieldType.PausePrompt, new TextCustomiser()),
                new ComboItem(FieldType.CurrentDateTime, new TextCustomiser()),
                new ComboItem(FieldType.SpecialKey, new SpecialKeyCustomiser()),
                new ComboItem(FieldType.Delay, new DelayCustomiser()),
                new ComboItem(FieldType.ExportDetails, new HeaderCustomiser()),
                new ComboItem(FieldType.Username, new TextCustomiser()),
                new ComboItem(FieldType.JobDetails, new HeaderCustomiser()),
                new ComboItem(FieldType.OperationCode),
                new ComboItem(FieldType.OperationLabourTime),
                new ComboItem(FieldType.LabourRate),
                new ComboItem(FieldType.LabourPrice),
                new ComboItem(FieldType.TaxRatePercent),
                new ComboItem(FieldType.LabourPriceData),
                new ComboItem(FieldType.WarrantyCode),
                new ComboItem(FieldType.JobNumber),
                new ComboItem(FieldType.Description),
                new ComboItem(FieldType.DmsCode),
                new ComboItem(FieldType.LabourCode),
                new ComboItem(FieldType.DescCode),
                new ComboItem(FieldType.TotalIncTax__JobDetails),
                new ComboItem(FieldType.Tax__JobDetails),
                new ComboItem(FieldType.DiscountRate),
                new ComboItem(FieldType.Discount),
                new ComboItem(FieldType.Difficulty),
                new ComboItem(FieldType.Warranty_Code, new HeaderCustomiser()),
                new ComboItem(FieldType.JobNumber),
                new ComboItem(FieldType.Code),
                new ComboItem(FieldType.Nature),
                new ComboItem(FieldType.Cause),
                new ComboItem(FieldType.PartsDetails, new HeaderCustomiser()),
                new ComboItem(FieldType.JobNumber),
                new ComboItem(FieldType.PriceLevel),
                new ComboItem(FieldType.PartCost),
                new ComboItem(FieldType.Tax__PartsDetails),
                new ComboItem(FieldType.TotalIncTax__PartsDetails),
                new ComboItem(FieldType.DmsPartRateCode),
                new ComboItem(FieldType.PartRateCode),
                new ComboItem(FieldType.SundryDetails, new HeaderCustomiser()),
                new ComboItem(FieldType.JobNumber),
                new ComboItem(FieldType.LabourRate),
                new ComboItem(FieldType.SundryCost),
                new ComboItem(FieldType.DmsCode),
                new ComboItem(FieldType.LabourCode),
                new ComboItem(FieldType.Tax__SundryDetails),
                new ComboItem(FieldType.TotalIncTax__SundryDetails),
                new ComboItem(FieldType.SubletDetails, new HeaderCustomiser()),
                new ComboItem(FieldType.JobNumber),
                new ComboItem(FieldType.SubletCost),
                new ComboItem(FieldType.Tax__SubletDetails),
                new ComboItem(FieldType.TotalIncTax__SubletDetails)
            };
        }

        private static ComboItem[] getJobLineItems()
        {
            // The fourteen common entries, then JobItem, JobNumber, Description and DescCode.
            return new ComboItem[]
            {
                new ComboItem(FieldType.General, new HeaderCustomiser()),
                new ComboItem(FieldType.Return, new UnformattableCustomiser()),
                new ComboItem(FieldType.Linefeed, new UnformattableCustomiser()),
                new ComboItem(FieldType.Tab, new UnformattableCustomiser()),
                new ComboItem(FieldType.Space, new UnformattableCustomiser()),
                new ComboItem(FieldType.Comma, new UnformattableCustomiser()),
                new ComboItem(FieldType.CharacterCode, new CharacterCodeCustomiser()),
                new ComboItem(FieldType.Text, new TextCustomiser()),
                new ComboItem(FieldType.PausePrompt, new TextCustomiser()),
                new ComboItem(FieldType.CurrentDateTime, new TextCustomiser()),
                new ComboItem(FieldType.SpecialKey, new SpecialKeyCustomiser()),
                new ComboItem(FieldType.Delay, new DelayCustomiser()),
                new ComboItem(FieldType.ExportDetails, new HeaderCustomiser()),
                new ComboItem(FieldType.Username, new TextCustomiser()),
                new ComboItem(FieldType.JobItem, new HeaderCustomiser()),
                new ComboItem(FieldType.JobNumber),
                new ComboItem(FieldType.Description),
                new ComboItem(FieldType.DescCode)
            };
        }

        private static ComboItem[] getPartLineItems()
        {
            // Selected for the SSM LineItem group. After the fourteen common entries it holds Part
            // and the fields that follow it, ending with Brand.
            return new ComboItem[]
            {
                new ComboItem(FieldType.General, new HeaderCustomiser()),
                new ComboItem(FieldType.Return, new UnformattableCustomiser()),
                new ComboItem(FieldType.Linefeed, new UnformattableCustomiser()),
                new ComboItem(FieldType.Tab, new UnformattableCustomiser()),
                new ComboItem(FieldType.Space, new UnformattableCustomiser()),
                new ComboItem(FieldType.Comma, new UnformattableCustomiser()),
                new ComboItem(FieldType.CharacterCode, new CharacterCodeCustomiser()),
                new ComboItem(FieldType.Text, new TextCustomiser()),
                new ComboItem(FieldType.PausePrompt, new TextCustomiser()),
                new ComboItem(FieldType.CurrentDateTime, new TextCustomiser()),
                new ComboItem(FieldType.SpecialKey, new SpecialKeyCustomiser()),
                new ComboItem(FieldType.Delay, new DelayCustomiser()),
                new ComboItem(FieldType.ExportDetails, new HeaderCustomiser()),
                new ComboItem(FieldType.Username, new TextCustomiser()),
                new ComboItem(FieldType.Part, new HeaderCustomiser()),
                new ComboItem(FieldType.JobNumber),
                new ComboItem(FieldType.PartInfo),
                new ComboItem(FieldType.PartQuantity),
                new ComboItem(FieldType.PartCost),
                new ComboItem(FieldType.TaxRatePercent),
                new ComboItem(FieldType.PartNumber),
                new ComboItem(FieldType.PartDesc),
                new ComboItem(FieldType.SubTotal),
                new ComboItem(FieldType.Tax),
                new ComboItem(FieldType.TotalIncTax),
                new ComboItem(FieldType.DiscountRate),
                new ComboItem(FieldType.Discount),
                new ComboItem(FieldType.DiscountCode),
                new ComboItem(FieldType.DiscountGroupCode),
                new ComboItem(FieldType.Brand)
            };
        }

        private static ComboItem[] getSundryLineItems()
        {
            // The fourteen common entries, then SundryItem and its fields. It ends with
            // TotalIncTax, which the part list places before the discount fields.
            return new ComboItem[] {
                new ComboItem(FieldType.General, new HeaderCustomiser()),
                new ComboItem(FieldType.Return, new UnformattableCustomiser()),
                new ComboItem(FieldType.Linefeed, new UnformattableCustomiser()),
                new ComboItem(FieldType.Tab, new UnformattableCustomiser()),
                new ComboItem(FieldType.Space, new UnformattableCustomiser()),
                new ComboItem(FieldType.Comma, new UnformattableCustomiser()),
                new ComboItem(FieldType.CharacterCode, new CharacterCodeCustomiser()),
                new ComboItem(FieldType.Text, new TextCustomiser()),
                new ComboItem(FieldType.PausePrompt, new TextCustomiser()),
                new ComboItem(FieldType.CurrentDateTime, new TextCustomiser()),
                new ComboItem(FieldType.SpecialKey, new SpecialKeyCustomiser()),
                new ComboItem(FieldType.Delay, new DelayCustomiser()),
                new ComboItem(FieldType.ExportDetails, new HeaderCustomiser()),
                new ComboItem(FieldType.Username, new TextCustomiser()),
                new ComboItem(FieldType.SundryItem, new HeaderCustomiser()),
                new ComboItem(FieldType.JobNumber),
                new ComboItem(FieldType.SundryInfo),
                new ComboItem(FieldType.SundryQuantity),
                new ComboItem(FieldType.SundryCost),
                new ComboItem(FieldType.TaxRatePercent),
                new ComboItem(FieldType.SundryCode),
                new ComboItem(FieldType.SundryDesc),
                new ComboItem(FieldType.SundryDmsCode),
                new ComboItem(FieldType.SubTotal),
                new ComboItem(FieldType.Tax),
                new ComboItem(FieldType.DiscountRate),
                new ComboItem(FieldType.Discount),
                new ComboItem(FieldType.TotalIncTax)
            };
        }

        private static ComboItem[] getSubletLineItems()
        {
            // The fourteen common entries, then Sublets and its fields, ending with TotalIncTax.
            return new ComboItem[]
            {
                new ComboItem(FieldType.General, new HeaderCustomiser()),
                new ComboItem(FieldType.Return, new UnformattableCustomiser()),
                new ComboItem(FieldType.Linefeed, new UnformattableCustomiser()),
                new ComboItem(FieldType.Tab, new UnformattableCustomiser()),
                new ComboItem(FieldType.Space, new UnformattableCustomiser()),
                new ComboItem(FieldType.Comma, new UnformattableCustomiser()),
                new ComboItem(FieldType.CharacterCode, new CharacterCodeCustomiser()),
                new ComboItem(FieldType.Text, new TextCustomiser()),
                new ComboItem(FieldType.PausePrompt, new TextCustomiser()),
                new ComboItem(FieldType.CurrentDateTime, new TextCustomiser()),
                new ComboItem(FieldType.SpecialKey, new SpecialKeyCustomiser()),
                new ComboItem(FieldType.Delay, new DelayCustomiser()),
                new ComboItem(FieldType.ExportDetails, new HeaderCustomiser()),
                new ComboItem(FieldType.Username, new TextCustomiser()),
                new ComboItem(FieldType.Sublets, new HeaderCustomiser()),
                new ComboItem(FieldType.JobNumber),
                new ComboItem(FieldType.SubletDesc),
                new ComboItem(FieldType.SubletQty),
                new ComboItem(FieldType.SubletItemCost),
                new ComboItem(FieldType.SubletTaxRangePercent),
                new ComboItem(FieldType.SubTotal),
                new ComboItem(FieldType.Tax),
                new ComboItem(FieldType.DiscountRate),
                new ComboItem(FieldType.Discount),
                new ComboItem(FieldType.TotalIncTax)
            };
        }

        private static ComboItem[] getSymptomLineItems()
        {
            // The fourteen common entries, then SymptomItem, JobNumber and SymptomDescription.
            return new ComboItem[] {
                new ComboItem(FieldType.General, new HeaderCustomiser()),
                new ComboItem(FieldType.Return, new UnformattableCustomiser()),
                new ComboItem(FieldType.Linefeed, new UnformattableCustomiser()),
                new ComboItem(FieldType.Tab, new UnformattableCustomiser()),
                new ComboItem(FieldType.Space, new UnformattableCustomiser()),
                new ComboItem(FieldType.Comma, new UnformattableCustomiser()),
                new ComboItem(FieldType.CharacterCode, new CharacterCodeCustomiser()),
                new ComboItem(FieldType.Text, new TextCustomiser()),
                new ComboItem(FieldType.PausePrompt, new TextCustomiser()),
                new ComboItem(FieldType.CurrentDateTime, new TextCustomiser()),
                new ComboItem(FieldType.SpecialKey, new SpecialKeyCustomiser()),
                new ComboItem(FieldType.Delay, new DelayCustomiser()),
                new ComboItem(FieldType.ExportDetails, new HeaderCustomiser()),
                new ComboItem(FieldType.Username, new TextCustomiser()),
                new ComboItem(FieldType.SymptomItem, new HeaderCustomiser()),
                new ComboItem(FieldType.JobNumber),
                new ComboItem(FieldType.SymptomDescription)
            };
        }

        private static ComboItem[] getNoteLineItems()
        {
            // The shortest SSM line list: the fourteen common entries, then NoteDetails and
            // NoteDescription.
            return new ComboItem[] {
                new ComboItem(FieldType.General, new HeaderCustomiser()),
                new ComboItem(FieldType.Return, new UnformattableCustomiser()),
                new ComboItem(FieldType.Linefeed, new UnformattableCustomiser()),
                new ComboItem(FieldType.Tab, new UnformattableCustomiser()),
                new ComboItem(FieldType.Space, new UnformattableCustomiser()),
                new ComboItem(FieldType.Comma, new UnformattableCustomiser()),
                new ComboItem(FieldType.CharacterCode, new CharacterCodeCustomiser()),
                new ComboItem(FieldType.Text, new TextCustomiser()),
                new ComboItem(FieldType.PausePrompt, new TextCustomiser()),
                new ComboItem(FieldType.CurrentDateTime, new TextCustomiser()),
                new ComboItem(FieldType.SpecialKey, new SpecialKeyCustomiser()),
                new ComboItem(FieldType.Delay, new DelayCustomiser()),
                new ComboItem(FieldType.ExportDetails, new HeaderCustomiser()),
                new ComboItem(FieldType.Username, new TextCustomiser()),
                new ComboItem(FieldType.NoteDetails, new HeaderCustomiser()),
                new ComboItem(FieldType.NoteDescription)
            };
        }

        /// <summary>
        /// 40 items, used as the base for the delimited, fixed and keystroke header and footer
        /// lists. Each call builds new instances, so appending to the result never changes another
        /// list.
        /// </summary>
        private static ComboItem[] getHeaderItems()
        {
            return new ComboItem[] {
                new ComboItem(FieldType.VehicleCode),
                new ComboItem(FieldType.VehicleName),
                new ComboItem(FieldType.VIN),
                new ComboItem(FieldType.RegistrationNumber),
                new ComboItem(FieldType.CustomerName),
                new ComboItem(FieldType.AccountNumber),
                new ComboItem(FieldType.ReferenceNumber),
                new ComboItem(FieldType.DmsNumber),
                new ComboItem(FieldType.CustomerAddressStreet1),
                new ComboItem(FieldType.CustomerAddressStreet2),
                new ComboItem(FieldType.CustomerAddressSuburb),
                new ComboItem(FieldType.CustomerAddressState),
                new ComboItem(FieldType.CustomerAddressPostcode),
                new ComboItem(FieldType.CustomerAddressCountry),
                new ComboItem(FieldType.CustomerAddressPhoneNumber),
                new ComboItem(FieldType.CustomerAddressFaxNumber),
                new ComboItem(FieldType.CustomerAddressContactName),
                new ComboItem(FieldType.CustomerAddressEmail),
                new ComboItem(FieldType.ShippingAddressStreet1),
                new ComboItem(FieldType.ShippingAddressStreet2),
                new ComboItem(FieldType.ShippingAddressSuburb),
                new ComboItem(FieldType.ShippingAddressState),
                new ComboItem(FieldType.ShippingAddressPostcode),
                new ComboItem(FieldType.ShippingAddressCountry),
                new ComboItem(FieldType.ShippingAddressPhoneNumber),
                new ComboItem(FieldType.ShippingAddressFaxNumber),
                new ComboItem(FieldType.ShippingAddressContactName),
                new ComboItem(FieldType.ShippingAddressEmail),
                new ComboItem(FieldType.Franchise),
                new ComboItem(FieldType.OrderTotal),
                new ComboItem(FieldType.OrderType),
                new ComboItem(FieldType.TotalPartsCount),
                new ComboItem(FieldType.Return, new UnformattableCustomiser()),
                new ComboItem(FieldType.Linefeed, new UnformattableCustomiser()),
                new ComboItem(FieldType.Tab, new UnformattableCustomiser()),
                new ComboItem(FieldType.Space, new UnformattableCustomiser()),
                new ComboItem(FieldType.Comma, new UnformattableCustomiser()),
                new ComboItem(FieldType.CharacterCode, new CharacterCodeCustomiser()),
                new ComboItem(FieldType.Text, new TextCustomiser()),
                new ComboItem(FieldType.CurrentDateTime, new TextCustomiser())
            };
        }

        private static ComboItem[] getSsmHeaderFooterItems()
        {
            // After both CustomerDetails and VehicleOwnerDetails come CompanyName, CustomerType,
            // TaxNo, TaxCode, Street, Street2, City, State, PostCode, Country, Telephone, Fax,
            // MobileNo and Email. As in the operation list, position is the only difference
            // between the copies. Vehicle_Details and VehicleDetails are separate members and both
            // appear here. Vin is also a different member from the VIN used in the other lists.
            // Franchise carries TextCustomiser here but has no customiser in getHeaderItems.
            return new ComboItem[]
            {
                new ComboItem(FieldType.General, new HeaderCustomiser()),
                new ComboItem(FieldType.Return, new UnformattableCustomiser()),
                new ComboItem(FieldType.Linefeed, new UnformattableCustomiser()),
                new ComboItem(FieldType.Tab, new UnformattableCustomiser()),
                new ComboItem(FieldType.Space, new UnformattableCustomiser()),
                new ComboItem(FieldType.Comma, new UnformattableCustomiser()),
                new ComboItem(FieldType.CharacterCode, new CharacterCodeCustomiser()),
                new ComboItem(FieldType.Text, new TextCustomiser()),
                new ComboItem(FieldType.PausePrompt, new TextCustomiser()),
                new ComboItem(FieldType.CurrentDateTime, new TextCustomiser()),
                new ComboItem(FieldType.SpecialKey, new SpecialKeyCustomiser()),
                new ComboItem(FieldType.Delay, new DelayCustomiser()),
                new ComboItem(FieldType.ExportDetails, new HeaderCustomiser()),
                new ComboItem(FieldType.Franchise, new TextCustomiser()),
                new ComboItem(FieldType.Username, new TextCustomiser()),
                new ComboItem(FieldType.ExportDate),
                new ComboItem(FieldType.ExportVersion),
                new ComboItem(FieldType.QuoteInfo, new HeaderCustomiser()),
                new ComboItem(FieldType.QuoteNumber, new ItemNumberCustomiser()),
                new ComboItem(FieldType.QuoteCreated),
                new ComboItem(FieldType.QuoteUpdated),
                new ComboItem(FieldType.QuoteExpiry),
                new ComboItem(FieldType.QuoteConsultant),
                new ComboItem(FieldType.Technician),
                new ComboItem(FieldType.QuoteConsultantNo),
                new ComboItem(FieldType.TechnicianNo),
                new ComboItem(FieldType.InvoiceNo),
                new ComboItem(FieldType.JobReadyTime),
                new ComboItem(FieldType.PaymentType),
                new ComboItem(FieldType.Language),
                new ComboItem(FieldType.QuoteDetails, new HeaderCustomiser()),
                new ComboItem(FieldType.LabourTime),
                new ComboItem(FieldType.LabourCost),
                new ComboItem(FieldType.PartsCost),
                new ComboItem(FieldType.SubletCost),
                new ComboItem(FieldType.SundriesCost),
                new ComboItem(FieldType.TotalCost),
                new ComboItem(FieldType.TaxCost),
                new ComboItem(FieldType.GrandTotal),
                new ComboItem(FieldType.Discount),
                new ComboItem(FieldType.JobItem, new HeaderCustomiser()),
                new ComboItem(FieldType.JobNumber),
                new ComboItem(FieldType.CustomerDetails, new HeaderCustomiser()),
                new ComboItem(FieldType.CompanyName),
                new ComboItem(FieldType.CustomerName),
                new ComboItem(FieldType.Street),
                new ComboItem(FieldType.City),
                new ComboItem(FieldType.State),
                new ComboItem(FieldType.PostCode),
                new ComboItem(FieldType.Telephone),
                new ComboItem(FieldType.Fax),
                new ComboItem(FieldType.MobileNo),
                new ComboItem(FieldType.Email),
                new ComboItem(FieldType.TaxNo),
                new ComboItem(FieldType.Country),
                new ComboItem(FieldType.Street2),
                new ComboItem(FieldType.AccountNo),
                new ComboItem(FieldType.CustomerType),
                new ComboItem(FieldType.TaxCode),
                new ComboItem(FieldType.ContactMethod),
                new ComboItem(FieldType.PrivacyAuth),
                new ComboItem(FieldType.VehicleOwnerDetails, new HeaderCustomiser()),
                new ComboItem(FieldType.OwnerType),
                new ComboItem(FieldType.LeaseApprovalNumber),
                new ComboItem(FieldType.CompanyName),
                new ComboItem(FieldType.CustomerType),
                new ComboItem(FieldType.TaxNo),
                new ComboItem(FieldType.TaxCode),
                new ComboItem(FieldType.ContactName),
                new ComboItem(FieldType.Street),
                new ComboItem(FieldType.Street2),
                new ComboItem(FieldType.City),
                new ComboItem(FieldType.State),
                new ComboItem(FieldType.PostCode),
                new ComboItem(FieldType.Country),
                new ComboItem(FieldType.Telephone),
                new ComboItem(FieldType.Fax),
                new ComboItem(FieldType.MobileNo),
                new ComboItem(FieldType.Email),
                new ComboItem(FieldType.Vehicle_Details, new HeaderCustomiser()),
                new ComboItem(FieldType.Rego),
                new ComboItem(FieldType.Vin),
                new ComboItem(FieldType.BuildDate),
                new ComboItem(FieldType.VehicleDetails),
                new ComboItem(FieldType.Odometer),
                new ComboItem(FieldType.ModelSpecial1),
                new ComboItem(FieldType.RegistrationDate),
                new ComboItem(FieldType.WarrantyStartDate),
                new ComboItem(FieldType.LastMotDate),
                new ComboItem(FieldType.NextMotDate),
                new ComboItem(FieldType.LastExhaustGasInspectionDate),
                new ComboItem(FieldType.NextExhaustGasInspectionDate),
                new ComboItem(FieldType.VehicleDetailsExtended, new HeaderCustomiser()),
                new ComboItem(FieldType.ModelCode),
                new ComboItem(FieldType.Series),
                new ComboItem(FieldType.DateRange),
                new ComboItem(FieldType.BodyStyle),
                new ComboItem(FieldType.Drive),
                new ComboItem(FieldType.Trans),
                new ComboItem(FieldType.EngCode),
                new ComboItem(FieldType.TransCode),
                new ComboItem(FieldType.VehicleType),
                new ComboItem(FieldType.TechnicalDescription),
            };
        }
    }

}
