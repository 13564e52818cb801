using System;
using System.Collections.Generic;
using System.Text;
using Belrera.DMSIntegration.Data;
using Belrera.DMSIntegration.MMP;

namespace Belrera.DMSIntegration.Core
{
	/// <summary>
	/// Base presenter for MMP settings. Everything is kept in row 0 of model.MmpSettings.
	/// Subclasses override the virtual methods below and call the base first.
	/// </summary>
	public class MmpPresenter
	{
		#region Constants
		public const int DefaultResultsLimit = 100;
		public const int DefaultTimeout = 30;
		#endregion

		#region Events

		//define a handler for CustomizeVersion event.
		public delegate void CustomizeMmpVersionDelegate(DmsConnection connection, MmpVersionInfo version);
		public event CustomizeMmpVersionDelegate CustomizeVersion;

		#endregion //Events

		#region Data
		protected DmsConnection model;
		protected IMmpView view;
		protected List<MmpVersionInfo> mmpVersions;
		#endregion //Data

		#region Public Methods

		public MmpPresenter(DmsConnection model, IMmpView view)
		{
			this.model = model;
			this.view = view;

			// This list must not be empty, because InitializeModel and UpdateView fall back to
			// index 0.
			this.mmpVersions = MicrocatMessagingProtocol.GetMmpVersions();

			// Loop through the MMP Versions available and add to the view
			foreach (MmpVersionInfo mmpVersionInfo in this.mmpVersions)
			{
				view.Versions.Add(mmpVersionInfo);
			}
			
			// Apply default settings.
			// If model has no MMPSettings create it.  Changing this is a job for the upgrade routine.
			if (model.MmpSettings.Count == 0)
			{
				this.InitializeModel();
			}

			// The view is filled before its events are hooked. Setting Version here therefore does
			// not reset the delimiters through VersionChanged.
			this.UpdateView();

			// Handle the view's events.
			view.AcceptChangesCalled += new EventHandler(this.AcceptChangesCalled);
			view.CustomiseVersion += new EventHandler(this.CustomiseVersionCalled);
			view.ValidateViewCalled += new ValidateViewCalledDelegate(this.ValidateViewCalled);
			view.VersionChanged += new EventHandler(this.view_VersionChanged);
		}

		#endregion //Public Methods

		#region Private Methods

		private void view_VersionChanged(object sender, EventArgs e)
		{
			// Switching version overwrites any customised delimiter sequences with that version's
			// defaults.
			setDelimiterDefaults((MmpVersionInfo)this.view.Version);
		}

		private void AcceptChangesCalled(object sender, System.EventArgs e)
		{
			this.UpdateModel();
		}

		private void CustomiseVersionCalled(object sender, EventArgs e)
		{
			// Handle the CustomizeVersion event.
			if (this.CustomizeVersion != null)
				this.CustomizeVersion(model, (MmpVersionInfo)this.view.Version);
		}

		private void setDelimiterDefaults(MmpVersionInfo mmpVersionInfo)
		{
			// Set the delimiter default values
			model.MmpSettings[0].StartSequence = mmpVersionInfo.DefaultStartSequence;
			model.MmpSettings[0].EndSequence = mmpVersionInfo.DefaultEndSequence;
			model.MmpSettings[0].FieldSequence = mmpVersionInfo.DefaultFieldSequence;
			model.MmpSettings[0].RepeatingFieldSequence = mmpVersionInfo.DefaultRepeatFieldSequence;
			model.MmpSettings[0].RecordSequence = mmpVersionInfo.DefaultRecordSequence;
			model.MmpSettings[0].RepeatingRecordSequence = mmpVersionInfo.DefaultRepeatRecordSequence;
		}
		#endregion //Private Methods

		virtual protected bool ValidateViewCalled()
		{
			return true;
		}

		virtual protected void InitializeModel()
		{
			// Apply default settings.
			DmsConnection.MmpSettingsRow newModel = model.MmpSettings.NewMmpSettingsRow();
			
			// The row is added before its fields are set. Subclasses read MmpSettings[0] right
			// after calling this, so it must be the first row.
			model.MmpSettings.AddMmpSettingsRow(newModel);

			// Set the default model values
			newModel.AutomaticPartInquiry = false;
			newModel.InquiryResultsLimit = DefaultResultsLimit;
			newModel.InquiryTimeout = DefaultTimeout;
			newModel.IntegrateDMSPricingInOrderList = false;
			newModel.TextEncoding = 0;
			newModel.UniquePortPerUser = false;
			newModel.ListeningPort = string.Empty;
			newModel.ImportFolderLocation = string.Empty;
			newModel.ImportFileName = string.Empty;
			newModel.ExportFolderLocation = string.Empty;
			newModel.ExportFileName = string.Empty;
			newModel.LogonDetails = LogonDetails.UseFixedDetails.ToString();
			newModel.Username = string.Empty;
			newModel.Password = string.Empty;
			newModel.AutomaticLogon = false;
			newModel.Server = string.Empty;
			newModel.ServerPort = string.Empty;
			newModel.LogonDetails = LogonDetails.UseFixedDetails.ToString();
			newModel.Username = string.Empty;
			newModel.Password = string.Empty;
			newModel.AutomaticLogon = false;

			bool versionFound = false;
			MmpVersionInfo defaultMMPVersion = null;

			// Check which MMP version is the default
			foreach (MmpVersionInfo mmpVersionInfo in this.mmpVersions)
			{
				if (mmpVersionInfo.IsDefault)
				{
					versionFound = true;
					newModel.Version = mmpVersionInfo.Version;
					defaultMMPVersion = mmpVersionInfo;
					break;
				}
			}
			
			// If no version is set to default then use the first MMP Version
			if (!versionFound)
			{
				newModel.Version = this.mmpVersions[0].Version;
				defaultMMPVersion = this.mmpVersions[0];
			}

			// Set the default code page is Unicode
			if (defaultMMPVersion.MmpFormat == MmpFormat.UnicodeDelphi)
			{
				newModel.TextEncoding = Encoding.Unicode.CodePage;
			}

			setDelimiterDefaults(defaultMMPVersion);

			// Add entries for the Item Number MMP Fields to the database Field table
			DmsConnection.FieldRow newField = model.Field.NewFieldRow();

			this.model.Field.AddFieldRow(newField);

			// Set the default values
			newField.FieldType = AddField.FieldType.ItemNumber.ToString();
			newField.IsInquiry = false;
			newField.IsFixedWidth = false;
			newField.Group = FieldGroup.LineItem.ToString();
			newField.IsFormatWith = true;
			newField.FormatWithOption = AddField.FormatWith.NoDelimiter.ToString();
			newField.IsChangeCase = false;
			newField.SequenceNumber = 0;
		}

		virtual protected void UpdateView()
		{
			// Does nothing when no settings row exists.
			if (this.model.MmpSettings.Count > 0)
			{
				this.view.AutomaticPartInquiry = this.model.MmpSettings[0].AutomaticPartInquiry;
				this.view.InquiryResultsLimit = this.model.MmpSettings[0].InquiryResultsLimit;
				this.view.InquiryTimeout = this.model.MmpSettings[0].InquiryTimeout;
				this.view.IntegrateDMSPricingInOrderList = this.model.MmpSettings[0].IntegrateDMSPricingInOrderList;
				this.view.TextEncoding = this.model.MmpSettings[0].TextEncoding;
    
				// Loop through the MMP Versions
				bool versionFound = false;
				foreach (MmpVersionInfo mmpVersionInfo in this.mmpVersions)
				{
					// Check which Version we need to select
					if (mmpVersionInfo.Version == this.model.MmpSettings[0].Version)
					{
						versionFound = true;
						this.view.Version = mmpVersionInfo;
						break;
					}
				}

				// If there is no valid value then select the first one in the list
				if (!versionFound)
				{
					this.view.Version = this.mmpVersions[0];
				}
			}
		}

		virtual protected void UpdateModel()
		{
			if (this.model.MmpSettings.Count > 0)
			{
				this.model.MmpSettings[0].AutomaticPartInquiry = this.view.AutomaticPartInquiry;
				this.model.MmpSettings[0].InquiryResultsLimit = this.view.InquiryResultsLimit;
				this.model.MmpSettings[0].InquiryTimeout = this.view.InquiryTimeout;
				this.model.MmpSettings[0].IntegrateDMSPricingInOrderList = this.view.IntegrateDMSPricingInOrderList;
				this.model.MmpSettings[0].TextEncoding = this.view.TextEncoding;
				// The cast assumes the view's Version holds an MmpVersionInfo, as UpdateView sets
				// it.
				this.model.MmpSettings[0].Version = ((MmpVersionInfo)this.view.Version).Version;
			}
		}
	}
}
