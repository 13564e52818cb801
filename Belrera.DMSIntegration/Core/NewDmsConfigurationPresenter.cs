using System;
using System.Linq;
using Belrera.DMSIntegration.Data;
using Belrera.Common;
using Belrera.Common.Languages;

namespace Belrera.DMSIntegration.Core
{
	/// <summary>
	/// Presenter for the new-connection wizard. It picks the connection type, loads the type's
	/// details view into the shared model and names the connection.
	/// </summary>
	public class NewDmsConfigurationPresenter
	{
		#region Events

		public delegate void LoadDmsDetailsViewDelegate(DmsConnectionTypes dmsConnectionType, INewDmsConfigurationView view, DmsConnection model);
		
		public event LoadDmsDetailsViewDelegate LoadDmsDetailsView;
		
		#endregion //Events

		#region Data

		private INewDmsConfigurationView view;
		private DmsConnection model;

		#endregion //Data

		#region Public Methods

		public NewDmsConfigurationPresenter(INewDmsConfigurationView view, DmsConnection model)
		{
			this.view = view;
			this.model = model;
            
			// Handle the view's events.
			view.ChangingPage += new ChangingPageDelegate(this.view_ChangingPage);
			view.FinishClicked += new FinishClickedDelegate(this.view_FinishClicked);
            
            // set default connection type
            view.ConnectionType = DmsConnectionTypes.KeystrokeLineByLine;
		}

		#endregion //Public Methods

		#region Private Methods
		private bool view_FinishClicked()
		{
			// A null or empty name blocks finishing, and nothing is written to the model.
			if (view.ConnectionName != null && view.ConnectionName.Length > 0)
			{
				// Make sure there is a connection settings record to be updated
				if (model.ConnectionSettings.Count == 0)
				{
					// Adds a settings row with a new GUID formatted "P", which wraps it in
					// parentheses.
					model.ConnectionSettings.AddConnectionSettingsRow(
						String.Empty, false, String.Empty, Guid.NewGuid().ToString("P"));
				}

				model.ConnectionSettings[0].ConnectionType = view.ConnectionType.ToString();
				model.ConnectionSettings[0].Name = view.ConnectionName;
				
				if (view.ConnectionDetailsView != null)
				{
					// Runs after the type and name are set, so the details view writes its own
					// settings into the same model.
					view.ConnectionDetailsView.AcceptChanges();
				}

				return true;
			}

			return false;
		}

		private bool view_ChangingPage(DmsWizardPages fromPage, DmsWizardPages toPage)
		{
			bool canNavigate = true;

			// When going from the first page to the detail page the connection type
			if (fromPage == DmsWizardPages.TypeOfConnection && toPage == DmsWizardPages.ConnectionDetails)
			{
                // When doing this, I need to clear the entire model, but still want to reference to the same dataset.
                // so long as it is the same dataset, otherwise fires an exception at the end of this page.
                // Need to be able to revert back to the original model if ConnectionType is the same 
                if (view.ConnectionDetailsView == null || view.ConnectionType != view.ConnectionDetailsView.ConnectionType)
                {
                    model.Clear();

                    if (LoadDmsDetailsView != null)
                    {
                        LoadDmsDetailsView(view.ConnectionType, view, model);
                    }
                }
			}
            else if (fromPage == DmsWizardPages.ConnectionDetails && toPage == DmsWizardPages.Finished)
            {
                if (view.ConnectionDetailsView != null)
				{
					// Details are validated only when moving forward from the details page to the
					// finished page.
					canNavigate = view.ConnectionDetailsView.ValidateView();
				}

				if (canNavigate)
				{
					// Replaces any name typed earlier each time the details page is left. Types
					// not listed below keep the current name.
					setViewConnectionTypeName();
				}
            }

			return canNavigate;
		}

		private void setViewConnectionTypeName()
		{
			switch (this.view.ConnectionType)
			{
				case DmsConnectionTypes.BatchFileFixed:
				case DmsConnectionTypes.BatchFileDelimited:
					view.ConnectionName = NewDmsNameLexiconText.NewBatchFileName.GetLexiconizedDescription();
					break;

				case DmsConnectionTypes.KeystrokeLineByLine:
				case DmsConnectionTypes.KeystrokeBatch:
					view.ConnectionName = NewDmsNameLexiconText.NewKeystrokeName.GetLexiconizedDescription();
					break;

				case DmsConnectionTypes.MmpConnectToServer:
				case DmsConnectionTypes.MmpListenForConnection:
				case DmsConnectionTypes.MmpFileTransfer:
					view.ConnectionName = NewDmsNameLexiconText.NewMmpName.GetLexiconizedDescription();
					break;
				case DmsConnectionTypes.WebServices:
					IWebServiceView webServiceView = view.ConnectionDetailsView as IWebServiceView;

					// Assumes the details view implements IWebServiceView. For example, DMSName
					// "Alpha" and Provider "Beta" give "Alpha (Beta)".
					view.ConnectionName = string.Format("{0} ({1})", webServiceView.DMSName, webServiceView.Provider);

					break;
			}
		}

		#endregion //Private Methods

	}
}
