using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using Belrera.DMSIntegration.Data;
using Belrera.DMSIntegration.MMP;

namespace Belrera.DMSIntegration.Core
{
    /// <summary>
    /// Edits the message delimiters and the per-user salesman settings; nothing reaches the model
    /// until OK passes validation.
    /// </summary>
    public class CustomizeMMPVersionPresenter
    {
        private ICustomizeMMPVersionView view;
        private DmsConnection model;
        private MmpVersionInfo mmpVersionInfo;
        // temporary structure to hold salesman id information
        // we don't want to add the salesman ids to the model in case the user clicks on the cancel button
        private DmsConnection.MmpUserSettingsDataTable salesmanIds;

        public event FormatFieldDelegate FormatField;
        public delegate bool FormatFieldDelegate(DmsConnection.FieldRow fieldRow);

        /// <summary>
        /// Constructor for the Presenter class.
        /// </summary>
        /// <param name="view"></param>
        /// <param name="model"></param>
        public CustomizeMMPVersionPresenter(ICustomizeMMPVersionView view, DmsConnection model, MmpVersionInfo mmpVersionInfo)
        {
            this.view = view;
            this.model = model;
            this.mmpVersionInfo = mmpVersionInfo;

            // Same schema as the model table but detached from it, so grid edits are lost on
            // cancel.
            this.salesmanIds = new DmsConnection.MmpUserSettingsDataTable();

            view.OkClicked += new EventHandler(view_OkClicked);
            view.ResetToDefaultsClicked += new EventHandler(view_ResetToDefaultsClicked);
            view.FormatFieldsClicked += new EventHandler(view_FormatFieldsClicked);
            view.LeavingMessageFormatPage += new CancelEventHandler(view_LeavingMessageFormatPage);

            // Expects MmpSettings to already hold a row 0; unlike the batch file presenter, this
            // one creates none.
            view.StartSequence = (string)model.MmpSettings[0].StartSequence;
            view.EndSequence = (string)model.MmpSettings[0].EndSequence;
            view.FieldDelimiter = (string)model.MmpSettings[0].FieldSequence;
            view.RepeatFieldDelimiter = (string)model.MmpSettings[0].RepeatingFieldSequence;
            view.RecordDelimiter = (string)model.MmpSettings[0].RecordSequence;
            view.RepeatRecordDelimiter = (string)model.MmpSettings[0].RepeatingRecordSequence;

            // This condition is repeated for the page display and in view_OkClicked; keep all
            // three in step.
            if (mmpVersionInfo.HasSalesmanIdOnLogon || mmpVersionInfo.HasSalesmanIdOnOrderTransfer)
            {
                setupSalesmanIdPage();
            }

            // Delimited formats lock the delimiter fields, and validateMessageFormat then skips
            // the delimiter checks.
            if (mmpVersionInfo.MmpFormat == MmpFormat.Delimited)
            {
                view.DelimitersEnabled = false;
            }
            else
            {
                view.DelimitersEnabled = true;
            }

            view.DisplaySalesmanIdPage(mmpVersionInfo.HasSalesmanIdOnLogon || mmpVersionInfo.HasSalesmanIdOnOrderTransfer, mmpVersionInfo.HasHostNameOnLogon);
        }

        private void view_LeavingMessageFormatPage(object sender, CancelEventArgs e)
        {
            // if there are validation errors we don't want to go on
            e.Cancel = !validateMessageFormat();
        }

        private void view_FormatFieldsClicked(object sender, EventArgs e)
        {
            if (FormatField != null)
            {
                // Only the first Field row goes to the formatter, and its settings are copied only
                // when the handler returns true.
                DmsConnection.FieldRow row = model.Field[0];
                if (FormatField(row))
                {
                     updateModelItemNumberField(row);
                }
            }
        }

        /// <summary>
        /// Reset changes only the view; the model keeps its values until OK.
        /// </summary>
        private void view_ResetToDefaultsClicked(object sender, EventArgs e)
        {
            // load default sequences
            view.StartSequence = mmpVersionInfo.DefaultStartSequence;
            view.EndSequence = mmpVersionInfo.DefaultEndSequence;
            view.FieldDelimiter = mmpVersionInfo.DefaultFieldSequence;
            view.RepeatFieldDelimiter = mmpVersionInfo.DefaultRepeatFieldSequence;
            view.RecordDelimiter = mmpVersionInfo.DefaultRecordSequence;
            view.RepeatRecordDelimiter = mmpVersionInfo.DefaultRepeatRecordSequence;
        }

        private void view_OkClicked(object sender, EventArgs e)
        {
  
            // A failed check writes nothing, so neither the delimiters nor the salesman IDs are
            // saved.
            if (validateMessageFormat())
            {
                updateModelMMPSettings();

                if (mmpVersionInfo.HasSalesmanIdOnLogon || mmpVersionInfo.HasSalesmanIdOnOrderTransfer)
                {
                    updateModelSalesmanIds();
                }
            }
        }

        private bool validateMessageFormat()
        {
            bool hasError = false;

            // Old marks are cleared first. Every check then runs, so each empty delimiter is
            // flagged at once instead of one at a time.
            view.ClearValidationErrors();

            if (view.DelimitersEnabled)
            {
                if (string.IsNullOrEmpty(view.StartSequence))
                {
                    hasError = true;
                    view.SetValidationError(CustomizeMMPVersionValidationErrors.StartSequenceError);
                }

                if (string.IsNullOrEmpty(view.EndSequence))
                {
                    hasError = true;
                    view.SetValidationError(CustomizeMMPVersionValidationErrors.EndSequenceError);
                }

                if (string.IsNullOrEmpty(view.FieldDelimiter))
                {
                    hasError = true;
                    view.SetValidationError(CustomizeMMPVersionValidationErrors.FieldDelimiterError);
                }

                if (string.IsNullOrEmpty(view.RepeatFieldDelimiter))
                {
                    hasError = true;
                    view.SetValidationError(CustomizeMMPVersionValidationErrors.RepeatFieldDelimiterError);
                }

                if (string.IsNullOrEmpty(view.RecordDelimiter))
                {
                    hasError = true;
                    view.SetValidationError(CustomizeMMPVersionValidationErrors.RecordDelimiterError);
                }

                if (string.IsNullOrEmpty(view.RepeatRecordDelimiter))
                {
                    hasError = true;
                    view.SetValidationError(CustomizeMMPVersionValidationErrors.RepeatRecordDelimiterError);
                }
            }

            return !hasError;
        }


        /// <summary>
        /// fills the structure holding the salesman id info with an entry for each available user
        /// </summary>
        private void setupSalesmanIdPage()
        {           
            // if the user settings table doesn't have a salesmanid for the user then create it
            List<string> users = TemporaryStaticClass.Instance.UserList;
            foreach (string username in users)
            {
                // Quotes are doubled for the Select filter, so a'b becomes 'a''b'; a null user is
                // matched as an empty string.
                DataRow[] rows = model.MmpUserSettings.Select(model.MmpUserSettings.UserColumn.ColumnName + "= '" + (username ?? string.Empty).Replace("'", "''") + "'");
                // Users with no saved row start with empty ID and host and port 0; with duplicates
                // only the first match is copied.
                if (rows.Length == 0) salesmanIds.AddMmpUserSettingsRow(username, string.Empty, string.Empty, 0);
                else
                {
                    DmsConnection.MmpUserSettingsRow row = (DmsConnection.MmpUserSettingsRow)rows[0];
                    salesmanIds.AddMmpUserSettingsRow(row.User, row.SalesmanId, row.HostName, row.PortNumber);
                }
            }

            // The grid edits the detached table through its DefaultView, not the model.
            view.SetSalesmanIdDataSource(salesmanIds.DefaultView);
        }

        private void updateModelMMPSettings()
        {
            model.MmpSettings[0].StartSequence = view.StartSequence;
            model.MmpSettings[0].EndSequence = view.EndSequence;
            model.MmpSettings[0].FieldSequence = view.FieldDelimiter;
            model.MmpSettings[0].RepeatingFieldSequence = view.RepeatFieldDelimiter;
            model.MmpSettings[0].RecordSequence = view.RecordDelimiter;
            model.MmpSettings[0].RepeatingRecordSequence = view.RepeatRecordDelimiter;
        }

        private void updateModelSalesmanIds()
        {
            foreach (DmsConnection.MmpUserSettingsRow row in salesmanIds)
            {
                // Each grid row either adds a model row or updates the matching one.
                DataRow[] rows = model.MmpUserSettings.Select(model.MmpUserSettings.UserColumn.ColumnName + "= '" + (row.User ?? string.Empty).Replace("'", "''") + "'");
                if (rows.Length == 0)
                {
                    // On failure the add is retried with SalesmanId cleared, then with HostName
                    // also cleared; if the last attempt fails, that user is skipped without
                    // notice.
                    try
                    {
                        // New rows always get port 0; existing rows keep their port because only
                        // SalesmanId and HostName are updated below.
                        model.MmpUserSettings.AddMmpUserSettingsRow(row.User, row.SalesmanId, row.HostName, 0);
                    }
                    catch
                    {
                        // I'm doing a double try/catch here because sometimes we fall back on
                        // defaults when we don't get values for salesmanId or hostname
                        try
                        {
                            row.SalesmanId = string.Empty;
                            model.MmpUserSettings.AddMmpUserSettingsRow(row.User, row.SalesmanId, row.HostName, 0);
                        }
                        catch
                        {
                            try
                            {
                                row.HostName = string.Empty;
                                model.MmpUserSettings.AddMmpUserSettingsRow(row.User, row.SalesmanId, row.HostName, 0);
                            }
                            catch
                            {
                            }
                        }
                    }
                }
                else
                {
                    DmsConnection.MmpUserSettingsRow settingsRow = (DmsConnection.MmpUserSettingsRow)rows[0];
                    // Each column is set on its own, so a rejected SalesmanId falls back to empty
                    // without blocking the HostName update.
                    try
                    {
                        settingsRow.SalesmanId = row.SalesmanId;
                    }
                    catch
                    {
                        settingsRow.SalesmanId = string.Empty;
                    }

                    try
                    {
                        settingsRow.HostName = row.HostName;
                    }
                    catch
                    {
                        settingsRow.HostName = string.Empty;
                    }
                }
            }
        }

        /// <summary>
        /// Copies only the formatting columns onto the model's first Field row.
        /// </summary>
        void updateModelItemNumberField(DmsConnection.FieldRow updateField)
        {
            model.Field[0].FixedWidthSize = updateField.FixedWidthSize;
            model.Field[0].FormatWithOption = updateField.FormatWithOption;
            model.Field[0].IsChangeCase = updateField.IsChangeCase;
            model.Field[0].IsChangeCaseToLower = updateField.IsChangeCaseToLower;
            model.Field[0].IsFixedWidth = updateField.IsFixedWidth;
            model.Field[0].IsFixedWidthLayout = updateField.IsFixedWidthLayout;
            model.Field[0].IsFormatWith = updateField.IsFormatWith;
            model.Field[0].LayoutAlignTo = updateField.LayoutAlignTo;
            model.Field[0].LayoutPadWith = updateField.LayoutPadWith;
        }
    }
}
