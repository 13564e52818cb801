using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.ComponentModel;
using Belrera.Common;
using System.Configuration;

namespace Belrera.DMSIntegration.Core
{
	/// <summary>
	/// Presenter for choosing the program that keystroke emulation drives, either from running
	/// processes or by launching a path.
	/// </summary>
	public class SelectDmsApplicationPresenter
	{
		#region Data

		private ISelectDmsApplicationView view;
		private IList<ApplicationInfo> applicationList;

		#endregion //Data
		
		#region Public Methods

		public SelectDmsApplicationPresenter(ISelectDmsApplicationView view)
		{
			if (view == null)
			{
				throw new ArgumentNullException("view");
			}
			
			this.view = view;

			// The process list is read once here, so programs started later are not offered.
			applicationList = ApplicationEnumerator.ConvertToApplicationInfos(ApplicationEnumerator.Filter(Process.GetProcesses(), filterApplicationList)).ToList();

			view.SetListData(applicationList, "WindowName");

			view.LaunchDMSClicked += new EventHandler(this.view_LaunchDMSClicked);
			view.FinishedClicked += new CancelEventHandler(this.view_FinishedClicked);
			view.NextClicked += new CancelEventHandler(this.view_NextClicked);
		}

		#endregion //Public Methods

		#region Private Methods

		private void view_NextClicked(object sender, CancelEventArgs e)
		{
			this.view.ClearValidationErrors();
			
			bool isValidInput = validateRunningApplication();

			// Selection details are copied only for valid input and an index within the list.
			if (isValidInput && view.ListSelectedIndex >= 0 && view.ListSelectedIndex < applicationList.Count)
			{
				ApplicationInfo selectedApplication = applicationList[view.ListSelectedIndex];
				view.ApplicationWindowTitle = selectedApplication.WindowName;
				view.ApplicationPath = selectedApplication.ApplicationPath;
				view.ApplicationCommandLineArgs = selectedApplication.CommandLineArgs;
			}

			// Cancel browsing to the next page if invalid input in the view.
			e.Cancel = !isValidInput;
		}

		private void view_FinishedClicked(object sender, CancelEventArgs e)
		{
			this.view.ClearValidationErrors();
			
			// The non-short-circuit & runs both checks, so both errors can show together.
			bool isValidInput = this.validateApplicationPath(this.view.ApplicationPath)
							  & this.validateWindowTitle(this.view.ApplicationWindowTitle);

			// Cancel closing the wizard if invalid input in the view.
			e.Cancel = !isValidInput;
		}

		private void view_LaunchDMSClicked(object sender, System.EventArgs e)
		{
			this.view.ClearValidationErrors();
			// Cleared first, so a launch that fails or finds no window leaves the title empty and
			// Finish then reports it.
			this.view.ApplicationWindowTitle = string.Empty;
			if (this.validateApplicationPath(this.view.ApplicationPath))
			{
				string applicationPath = this.view.ApplicationPath;
				string applicationCommandLineArgs = this.view.ApplicationCommandLineArgs;
				if (applicationCommandLineArgs == null || applicationCommandLineArgs == string.Empty)
				{
					applicationCommandLineArgs = string.Empty;
				}
				try
				{
					Process _dms = new Process();
					_dms.StartInfo = new ProcessStartInfo(applicationPath, applicationCommandLineArgs);
					
					if (_dms.Start() && !_dms.HasExited)
					{
						int timeOut = 0;
						// A missing or non-numeric DmsWaitTimeout leaves 0, and the do-while then
						// checks only once. A value of "20" polls for up to 20 seconds.
						int.TryParse(ConfigurationManager.AppSettings["DmsWaitTimeout"], out timeOut);
						var now = DateTime.Now.AddSeconds(timeOut);
						do
						{
							if (_dms.HasExited)
							{
								break;
							}
							// Process caches MainWindowHandle and MainWindowTitle, so Refresh is
							// needed to see the window appear.
							_dms.Refresh();
							if (_dms.MainWindowHandle != IntPtr.Zero && _dms.MainWindowTitle != null)
							{
								view.ApplicationWindowTitle = _dms.MainWindowTitle;
								break;
							}
						} while (DateTime.Now < now);
					}
				}
				catch(Exception ex)
				{
					Log.Error.Exception("Exception starting DMS process.", ex);
				}
			}
		}

		private bool filterApplicationList(Process process)
		{
			// Try filtering out processes that dont have a name, or get a security exception accessing the "MainModule.FileName" property of the process
			// or are Microcat processes
			try
			{
				// A null FileName makes the ?. expression null, and null == false is false, so
				// such processes are excluded. The Contains check is case-sensitive.
				return !string.IsNullOrEmpty(process.MainWindowTitle) &&
						process.MainModule != null &&
						process.MainModule.FileName?.Contains("Microcat") == false;
			}
			catch (Exception ex)
			{
				Log.Debug.Write("filterApplicationList unable to check process " + process.ProcessName + ". Exc: " + ex.Message);
				return false;
			}
		}

		private bool validateApplicationPath(string applicationPath)
		{
			bool isValidInput = true;

			try
			{
				if (applicationPath == null || applicationPath == string.Empty)
				{
					view.SetValidationError(KeystrokeValidationErrors.PathEmpty);
					isValidInput = false;
				}
				else if (!File.Exists(applicationPath))
				{
					view.SetValidationError(KeystrokeValidationErrors.PathLocationInvalid);
					isValidInput = false;
				}
			}
			catch (Exception ex)
			{
				view.SetValidationError(KeystrokeValidationErrors.PathInvalid);
				Log.Error.Exception(ex);
				isValidInput = false;
			}

			return isValidInput;
		}

		private bool validateWindowTitle(string windowTitle)
		{
			bool isValidInput = true;

			if (windowTitle == null || windowTitle == string.Empty)
			{
				view.SetValidationError(KeystrokeValidationErrors.WindowTitleEmpty);
				isValidInput = false;
			}

			return isValidInput;
		}

		private bool validateRunningApplication()
		{
			bool isValidInput = true;
			
			// DmsIsRunning is tri-state. Null means neither yes nor no was chosen.
			if (this.view.DmsIsRunning == null)
			{
				view.SetValidationError(KeystrokeValidationErrors.YesOrNoNotSelected);
				isValidInput = false;
			}
			else if (this.view.DmsIsRunning == true &&
					view.ListSelectedIndex < 0)
			{
				view.SetValidationError(KeystrokeValidationErrors.ApplicationNotSelected);
				isValidInput = false;
			}

			return isValidInput;
		}

		#endregion //Private Methods
	}
}
