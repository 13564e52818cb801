using System;
using Belrera.Common;
using Belrera.DMSIntegration.Data;

namespace Belrera.DMSIntegration.Core.AddField
{
    /// <summary>
    /// Edits one field. Changes go to a scratch row used for the live example, and reach model.Row
    /// only on OK.
    /// </summary>
    public class AddFieldPresenter
    {
        private string franchiseCode;
        private IAddFieldView view;
        private AddFieldModel model;
        private Configuration config;

        public event FieldLayoutDelegate FieldLayoutInvoke;

        private DMSIntegration.Data.DmsConnection.FieldDataTable tempDataTable;
        private DMSIntegration.Data.DmsConnection.FieldRow tempDataRow;

        private bool loadExistingValues;

        public AddFieldPresenter(string franchiseCode, IAddFieldView view, AddFieldModel model, Configuration config, bool loadExistingValues)
        {
            this.franchiseCode = franchiseCode;

            this.view = view;
            this.model = model;

            this.config = config;
            this.loadExistingValues = loadExistingValues;
            
            //create new instance of fields table and row
            //this temporary field will be used on display
            tempDataTable = new DMSIntegration.Data.DmsConnection.FieldDataTable();
            // The scratch row belongs to its own table, so previews never touch the model's table.
            tempDataRow = (DMSIntegration.Data.DmsConnection.FieldRow) tempDataTable.NewRow();

            view.FieldTypeChanged += new EventHandler(view_FieldTypeChanged);
            view.ContentsChanged += new EventHandler(view_ContentsChanged);
            view.FormatLayout += new EventHandler(view_FormatClicked);
            
            view.OkClicked += new EventHandler(view_OkClicked);
            view.CancelClicked += new EventHandler(view_CancelClicked);

            //configure the combos and textboxes
            view.Configure(config);
            if (loadExistingValues)
            {
                //loads the view to what's in the passed field model
                view.LoadModel(model, config);

                //update the temporary field from what is in the model
                tempDataRow = (DMSIntegration.Data.DmsConnection.FieldRow)tempDataTable.LoadDataRow(model.Row.ItemArray, true);
                view_ContentsChanged(this, new EventArgs());
            }
        }

        public AddFieldPresenter(string franchiseCode, IAddFieldView view, AddFieldModel model, Configuration config)
            : this(franchiseCode,view,model,config,false)
        {
            
        }
        
        public void Disconnect()
        {
            view.FieldTypeChanged -= new System.EventHandler(this.view_FieldTypeChanged);
            view.ContentsChanged -= new System.EventHandler(this.view_ContentsChanged);
            view.FormatLayout -= new EventHandler(view_FormatClicked);

            view.OkClicked -= new System.EventHandler(this.view_OkClicked);
            view.CancelClicked -= new System.EventHandler(this.view_CancelClicked);
        }

        private void view_FieldTypeChanged(object sender, EventArgs e)
        {
            // The handler of the chosen field type decides which inputs the view shows.
            config.FieldTypeOptions[view.FieldTypeSelected].Handler.UpdateDisplay(view);
        }

        private void view_ContentsChanged(object sender, EventArgs e)
        {
            transferViewContentsToRowData(tempDataRow);
            string exampleText = getExampleText();

            //set display options
            config.FieldTypeOptions[view.FieldTypeSelected].Handler.UpdateExampleText(view,exampleText);
        }

        private string getExampleText()
        {
            return FieldDisplay.GetExample(tempDataRow, franchiseCode);
        }

        private void view_FormatClicked(object sender, EventArgs e)
        {
            if (FieldLayoutInvoke != null)
            {
                // The layout dialog edits the scratch row, so its values reach model.Row only
                // through the copy on OK.
                FieldLayoutInvoke(config, tempDataRow);
            }

            //apparently changes in fixed width values do not trigger ContentsChanged
            view_ContentsChanged(sender, e);
        }

        private void view_OkClicked(object sender, EventArgs e)
        {
            transferViewContentsToRowData(model.Row);
        }

        private void view_CancelClicked(object sender, EventArgs e)
        {
            
        }

        /// <summary>
        /// Used both for the scratch row while editing and for model.Row on OK. Layout values
        /// always come from the scratch row, and when it has a fixed-width layout its size
        /// overrides the width from the view.
        /// </summary>
        private void transferViewContentsToRowData(DMSIntegration.Data.DmsConnection.FieldRow row)
        {
            //still returnd the updated information from config object
            ComboItem comboItem = config.FieldTypeOptions[view.FieldTypeSelected];
            row.FieldType = comboItem.EnumStringValue;

            row.IsFixedWidth = config.FixedWidth;
            if (row.IsFixedWidth)
            {
                row.FixedWidthSize = view.FieldWidthSize;
            }

            row.IsFixedWidthLayout = tempDataRow.IsFixedWidthLayout;
            row.LayoutAlignTo = tempDataRow.LayoutAlignTo;
            row.LayoutPadWith = tempDataRow.LayoutPadWith;
            if (tempDataRow.IsFixedWidthLayout)
            {
                row.FixedWidthSize = tempDataRow.FixedWidthSize;
            }

            //Checking to see if it is item number or retail price, then will set to appropriate values
            //This is a job that should have been done in the individual handlers
            switch (row.FieldType)
            {
                // Retail prices take the price-format controls; every other type takes the general
                // format controls.
                case "RetailPrice":
                    row.IsFormatWith = view.FormatPriceSelected;
                    row.FormatWithOption = view.FormatPriceOption;
                    break;
                default:
                    row.IsFormatWith = view.FormatWithSelected;
                    row.FormatWithOption = view.FormatWithOption;
                    break;
            }

            row.IsChangeCase = view.ChangeCaseToSelected;
            // Only the Lowercase option stores true; any other option stores false.
            bool bLower = (view.ChangeCaseToOption == ChangeCaseTo.Lowercase.ToString());
            row.IsChangeCaseToLower = bLower;

            row.CustomText = view.CustomText;

            row.CharacterCode = view.CharacterCode;

            row.SpecialKeyOption = view.SpecialKey;
            row.IsSpecialKeyShift = view.SpecialKeyShift;
            row.IsSpecialKeyCtrl = view.SpecialKeyCtrl;
            row.IsSpecialKeyAlt = view.SpecialKeyAlt;

            row.Delay = view.Delay;
        }
    }
}
