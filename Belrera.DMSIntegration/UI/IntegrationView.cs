/*
 * Shows a transfer list window for a DMS connection on the owner form's UI thread, and disables
 * the owner form while that window is open. The constructor stores the owner and port, adopts a
 * still-open list form from the static lastTransferListForm, and then creates a DmsManager that
 * receives this view. ShowTransferWindow closes any live list, builds a form and presenter, and
 * reads the connection's first keystroke settings entry to decide whether to show the form and
 * whether to start the transfer. currentFormWindow is the shared state: it holds either the owner
 * or the visible list form, and the presenter's events work through it.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;

using Belrera.DMSIntegration.Core;
using Belrera.Common.UI;
using Belrera.Common;
using Belrera.DMSIntegration.BOM;
using Belrera.DMSIntegration.Data;

namespace Belrera.DMSIntegration.UI
{
    public class IntegrationView : IIntegrationView
    {
        private System.Windows.Forms.Form currentFormWindow;
        private bool serversStarted = false;
        private Form mainForm;
        /// <summary>
        /// Static, so it is shared by every instance. A view created while an earlier list form is
        /// still open adopts that form as its current window.
        /// </summary>
        public static Form lastTransferListForm;

        private int serverPort;
        public bool ServersStarted
        {
            get { return serversStarted; }
            set { serversStarted = value; }
        }
        public int ServerPort
        {
            get { return serverPort; }
            set { serverPort = value; }
        }

		private string franchiseCode;
		public string FranchiseCode
		{
			get { return franchiseCode; }
			set { franchiseCode = value; }
		}
		
		private string username;
		public string Username
		{
			get { return username; }
			set { username = value; }
		}


		private DmsManager _dmsManager;
		public DmsManager DmsManager
		{
			[System.Diagnostics.DebuggerStepThrough]
			get { return _dmsManager; }
		}


		public IntegrationView(System.Windows.Forms.Form owner)
			: this(owner, 0)
		{
		}

		public IntegrationView(System.Windows.Forms.Form owner, int serverPort)
        {
            this.mainForm = owner;
            ServerPort = serverPort;
            
            if (lastTransferListForm != null)
            {
                // A disposed form is dropped here so that it is never adopted as the current
                // window.
                if (lastTransferListForm.IsDisposed)
                    lastTransferListForm = null;
                else
                {
                    this.currentFormWindow = lastTransferListForm;
                }
            }
            // Created after the owner and port are set, because the manager receives this view.
            _dmsManager = new DmsManager(this);
		}


		/// <summary>
		/// Callers marshal work onto the owner form's UI thread through this control.
		/// </summary>
		public Control ThreadSynchronizationControl => mainForm;


		public bool ShowYesNoDialog(string message)
        {
			return MessageBoxTranslated.BaseInstance.ShowDialog(mainForm, message, null, MessageBoxTranslated.ButtonModeEnum.Yes_No, System.Windows.Forms.MessageBoxIcon.None, true) == DialogResult.Yes;
        }

        public void ShowOkDialog(string message)
        {
			MessageBoxTranslated.BaseInstance.ShowDialog(mainForm, message, null, MessageBoxTranslated.ButtonModeEnum.OK, System.Windows.Forms.MessageBoxIcon.None, true);
        }

        private delegate void showTransferWindowDelegate(DmsConnection dmsConnection, Order order, ITransferElement header, List<ITransferItemElement> items, ITransferElement footer);
        public void ShowTransferWindow(DmsConnection dmsConnection, Order order, ITransferElement header, List<ITransferItemElement> items, ITransferElement footer)
        {
            if (mainForm.InvokeRequired)
            {
                // Invoke blocks the calling thread until the re-entrant call has finished on the
                // UI thread.
                mainForm.Invoke(new showTransferWindowDelegate(ShowTransferWindow), new object[] { dmsConnection, order, header, items, footer });
                return;
            }
            
            // Only a live TransferListForm is closed. When currentFormWindow holds the owner, this
            // check leaves it untouched.
            if (showingTransferWindow())
                closeTransferWindow();

            // The current window defaults to the owner. It is replaced by the list form only when
            // that form is shown.
            this.currentFormWindow = mainForm;
            
            TransferListForm form = new TransferListForm();
            TransferListPresenter presenter = new TransferListPresenter(form, dmsConnection, order, header, items, footer);
            presenter.ClearList += new TransferListPresenter.ClearListDelegate(transferListPresenter_ClearList);
            presenter.DmsClosed += new TransferListPresenter.DmsClosedDelegate(transferListPresenter_DmsClosed);
            presenter.ViewClosed += new TransferListPresenter.ViewClosedDelegate(transferListPresenter_ViewClosed);

            // Reads index 0, so the connection needs at least one keystroke settings entry.
            if (!dmsConnection.KeystrokeSettings[0].HideTransferList)
            {
                this.currentFormWindow = form;

                lastTransferListForm = form;

                // Disabling the owner and hooking its Activated event means that activating the
                // owner while it is disabled closes the current window.
                disableForm();

                form.Show();
                Win32APIHelper.BringWindowToTop(form.Handle);
                // Setting TopMost to true and then back to false raises the form above other
                // windows without keeping it pinned there.
                form.TopMost = true;
                form.TopMost = false;
            }

            if (dmsConnection.KeystrokeSettings[0].InitiateTransferAutomatically)
            {
                presenter.StartTransfer();
            }
        }

        private delegate void DisableFormDelegate();
        private void closeTransferWindow()
        {
            if (mainForm.InvokeRequired)
            {
                mainForm.Invoke(new DisableFormDelegate(closeTransferWindow));
                return;
            }

            // The field is closed, disposed and then nulled, so showingTransferWindow returns
            // false afterwards.
            this.currentFormWindow.Close();
            this.currentFormWindow.Dispose();
            this.currentFormWindow = null;
        }

        private bool showingTransferWindow()
        {
            return ((this.currentFormWindow != null) && (!this.currentFormWindow.IsDisposed) && (this.currentFormWindow is TransferListForm));
        }

        private delegate void EnableFormDelegate();
        private void disableForm()
        {
            if (mainForm.InvokeRequired)
            {
                mainForm.Invoke(new DisableFormDelegate(disableForm));
                return;
            }

            mainForm.Enabled = false;
            mainForm.Activated += new EventHandler(mainForm_Activated);
        }        
        private void enableForm()
        {
            if (mainForm.InvokeRequired)
            {
                mainForm.Invoke(new EnableFormDelegate(enableForm));
                return;
            }

            mainForm.Enabled = true;
            // Removing a new delegate instance works because delegates compare equal by target and
            // method.
            mainForm.Activated -= new EventHandler(mainForm_Activated);
            mainForm.BringToFront();
        }

        void transferListPresenter_ViewClosed()
        {
            // The owner is re-enabled and brought to the front once the presenter reports that the
            // list view has closed.
            enableForm();
        }

        private void transferListPresenter_DmsClosed()
        {
            closeCurrentForm();
        }

        private void mainForm_Activated(object sender, EventArgs e)
        {
            closeCurrentForm();
        }
        
        private void closeCurrentForm()
        {
            if ((this.currentFormWindow != null) && (!this.currentFormWindow.IsDisposed))
                this.currentFormWindow.Close();
        }

        private bool transferListPresenter_ClearList()
        {
            try
            {
                // Reading Handle on a disposed form throws ObjectDisposedException, and a null
                // window throws NullReferenceException. Both are caught and logged below. The
                // method returns false on every path.
                if (this.currentFormWindow.Handle != IntPtr.Zero && this.currentFormWindow is TransferListForm)
                {
                    Win32APIHelper.SetForegroundWindow(this.currentFormWindow.Handle);
                    return false;
                }
            }
            catch (System.Exception ode)
            {
                Log.Error.Write("System.ObjectDisposedException is thrown when the DMS notepad application is closed " + ode.Message);
            }
            return false;
        }
    }
}
