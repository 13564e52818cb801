namespace Belrera.DMSIntegration.Core
{
    using Belrera.Common;
    using Belrera.DMSIntegration.Data;
    using System;
    using System.Configuration;
    using System.IO;

    
    public class SsmKeystrokeSettingsPresenter
    {
        private IKeystrokeConnectionDetailsView view;
        private DmsConnection model;

        public SsmKeystrokeSettingsPresenter(IKeystrokeConnectionDetailsView view, DmsConnection model)
        {
            this.view = view;
            this.model = model;

            this.view.ValidateViewCalled += new ValidateViewCalledDelegate(this.view_ValidateViewCalled);
            this.view.AcceptChangesCalled += new EventHandler(view_AcceptChangesCalled);
            this.view.ConfigureClicked += new EventHandler(this.view_ConfigureClicked);
            this.view.SelectApplicationPathClicked += new EventHandler(this.view_SelectApplicationPathClicked);

            if (this.model.KeystrokeSettings.Count == 0)
            {
                this.initializeModel();
            }

            // Row 0 always exists here, because initializeModel ran for an empty table.
            this.updateSsmKeystrokeView(this.model.KeystrokeSettings[0]);
        }

        private void view_SelectApplicationPathClicked(Object sender, EventArgs e)
        {
            String newPath;
            if (GetApplicationPath != null && GetApplicationPath(out newPath))
            {
                view.ApplicationPath = newPath;
            }
        }

        private void initializeModel()
        {
            // No connection type uses the Lawson command line or window title.
            bool useLawsonCommandLine = false;
            bool useLawsonWindowTitle = false;

            bool DisableTransferAllDefault;
            // bool.TryParse leaves the default false when the setting is not "true" or "false".
            bool.TryParse(ConfigurationManager.AppSettings["DisableTransferAllDefault"].ToLower(), out DisableTransferAllDefault);

            // The values are positional in the table's column order. Reordering the columns
            // changes which setting each value fills.
            this.model.KeystrokeSettings.AddKeystrokeSettingsRow(
                String.Empty, String.Empty, String.Empty, false, false, false,
                String.Empty, false, 100, useLawsonCommandLine, useLawsonWindowTitle,
                false, WindowMode.Portrait.ToString(), false, null, DisableTransferAllDefault);

            // Header - None

            // Line Item
            this.addFieldRow(FieldGroup.LineItem, AddField.FieldType.ItemNumber, false);
            // The default line-item sequence is item number, Return, quantity, Return. It is added
            // once for normal lines and once for inquiry lines (isInquiry true).
            this.addFieldRow(FieldGroup.LineItem, AddField.FieldType.Return, false);
            this.addFieldRow(FieldGroup.LineItem, AddField.FieldType.QuantityToOrder, false);
            this.addFieldRow(FieldGroup.LineItem, AddField.FieldType.Return, false);

            this.addFieldRow(FieldGroup.LineItem, AddField.FieldType.ItemNumber, true);
            this.addFieldRow(FieldGroup.LineItem, AddField.FieldType.Return, true);
            this.addFieldRow(FieldGroup.LineItem, AddField.FieldType.QuantityToOrder, true);
            this.addFieldRow(FieldGroup.LineItem, AddField.FieldType.Return, true);

            // Footer - None
        }

        private void addFieldRow(FieldGroup group, AddField.FieldType type, bool isInquiry)
        {
            DmsConnection.FieldRow fieldRow = this.model.Field.NewRow() as DmsConnection.FieldRow;
            fieldRow.IsInquiry = isInquiry;
            // Group and type are stored as enum names. Lookups compare them with ToString(), so
            // renaming an enum member breaks matching for saved rows.
            fieldRow.Group = group.ToString();
            fieldRow.FieldType = type.ToString();

            this.model.Field.AddFieldRow(fieldRow);
        }

        private void view_AcceptChangesCalled(object sender, EventArgs e)
        {
            this.updateSsmKeystrokeModel(this.model.KeystrokeSettings[0]);
        }

        private void view_ConfigureClicked(object sender, EventArgs e)
        {
            string applicationPath = string.Empty;
            string applicationCommandLineArgs = string.Empty;
            string applicationWindowTitle = string.Empty;

            bool found = false;

            // The ref values start empty. With no subscriber, found stays false and the view is
            // left unchanged.
            if (SelectDMSApplication != null)
            {
                found = SelectDMSApplication(ref applicationPath, ref applicationCommandLineArgs, ref applicationWindowTitle);
            }

            if (found)
            {                
                this.view.ApplicationPath = applicationPath;
                this.view.CommandLineArguments = applicationCommandLineArgs;
                this.view.WindowTitle = applicationWindowTitle;
            }
        }

        private bool view_ValidateViewCalled()
        {
            try
            {
                // Path checks are skipped when the application is not launched. A window title is
                // required in both cases.
                if (!view.DoNotLaunchApplication)
                {
                    if (this.view.ApplicationPath == null || this.view.ApplicationPath.Length == 0)
                    {
                        this.view.SetValidationError(KeystrokeValidationErrors.PathEmpty);
                        return false;
                    }
                    else if (!File.Exists(this.view.ApplicationPath))
                    {
                        this.view.SetValidationError(KeystrokeValidationErrors.PathLocationInvalid);
                        return false;
                    }
                }
            }
            catch (Exception ex)
            {
                this.view.SetValidationError(KeystrokeValidationErrors.PathInvalid);
                Belrera.Common.Log.Error.Exception(ex);
                return false;
            }

            if (this.view.WindowTitle == null || this.view.WindowTitle.Length == 0)
            {
                this.view.SetValidationError(KeystrokeValidationErrors.WindowTitleEmpty);
                return false;
            }

            this.view.SetValidationError(KeystrokeValidationErrors.None);
            return true;
        }

        #region Helpers

        private void updateSsmKeystrokeView(DmsConnection.KeystrokeSettingsRow keystrokeRow)
        {
            this.view.ApplicationPath = keystrokeRow.ApplicationPath;
            this.view.CommandLineArguments = keystrokeRow.CommandLineArguments;
            this.view.WindowTitle = keystrokeRow.WindowTitle;
            this.view.ExactMatch = keystrokeRow.ExactMatch;
            this.view.MatchCase = keystrokeRow.MatchCase;
            this.view.SendKeysUsing = keystrokeRow.SendKeysUsing;
            // Clipboard is the fallback method for the stored text.
            this.view.SendKeysUsingMethod = keystrokeRow.SendKeysUsingMethod.StringToEnum(SendKeysUsing.Clipboard);
            this.view.DelayKeystrokesBy = keystrokeRow.DelayKeystrokesBy;
            this.view.DelayKeystrokesByAmount = keystrokeRow.DelayKeystrokesByAmount;
            this.view.InitiateTransferAutomatically = keystrokeRow.InitiateTransferAutomatically;
            this.view.HideTransferList = keystrokeRow.HideTransferList;
            this.view.DeleteLineAfterTransfer = keystrokeRow.DeleteLineAfterTransfer;
            // Landscape is the fallback here, while new rows store Portrait.
            this.view.WindowMode = keystrokeRow.WindowMode.StringToEnum(WindowMode.Landscape);

            // These columns may be null. When they are, the view keeps its current value.
            if (!keystrokeRow.IsDoNotLaunchApplicationNull())
            {
                this.view.DoNotLaunchApplication  = keystrokeRow.DoNotLaunchApplication;
            }

            if (!keystrokeRow.IsDoNotLaunchApplicationMessageNull())
            {
                this.view.DoNotLaunchApplicationMessage = keystrokeRow.DoNotLaunchApplicationMessage;
            }

            if (!keystrokeRow.IsDisableTransferAllNull())
            {
                this.view.DisableTransferAll = keystrokeRow.DisableTransferAll;
            }
            else
            {
                bool defaultValue;
                bool.TryParse(ConfigurationManager.AppSettings["DisableTransferAllDefault"].ToLower(), out defaultValue);
                this.view.DisableTransferAll = defaultValue;
            }

        }
        /// <summary>
        /// Writes every column back, including the nullable ones, so after accepting they are no
        /// longer null.
        /// </summary>
        private void updateSsmKeystrokeModel(DmsConnection.KeystrokeSettingsRow keystrokeRow)
        {
            keystrokeRow.ApplicationPath = this.view.ApplicationPath;
            keystrokeRow.CommandLineArguments = this.view.CommandLineArguments;
            keystrokeRow.WindowTitle = this.view.WindowTitle;
            keystrokeRow.ExactMatch = this.view.ExactMatch;
            keystrokeRow.MatchCase = this.view.MatchCase;
            keystrokeRow.SendKeysUsing = this.view.SendKeysUsing;
            keystrokeRow.SendKeysUsingMethod = this.view.SendKeysUsingMethod.ToString();
            keystrokeRow.DelayKeystrokesBy = this.view.DelayKeystrokesBy;
            keystrokeRow.DelayKeystrokesByAmount = this.view.DelayKeystrokesByAmount;
            keystrokeRow.InitiateTransferAutomatically = this.view.InitiateTransferAutomatically;
            keystrokeRow.HideTransferList = this.view.HideTransferList;
            keystrokeRow.DeleteLineAfterTransfer = this.view.DeleteLineAfterTransfer;
            keystrokeRow.WindowMode = this.view.WindowMode.ToString();
            keystrokeRow.DoNotLaunchApplication = this.view.DoNotLaunchApplication;
            keystrokeRow.DoNotLaunchApplicationMessage = this.view.DoNotLaunchApplicationMessage;
            keystrokeRow.DisableTransferAll = view.DisableTransferAll;
        }
        #endregion

        public event GetPathDelegate GetApplicationPath;
        public event SelectDmsApplicationDelegate SelectDMSApplication;

        public delegate bool SelectDmsApplicationDelegate(ref string ApplicationPath, ref string ApplicationCommandLineArgs, ref string ApplicationWindowTitle);
       
    }
}
