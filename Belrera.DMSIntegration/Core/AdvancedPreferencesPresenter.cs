using System.Windows.Forms;
using System;
using Belrera.Common;
using Belrera.Common.Communication;

namespace Belrera.DMSIntegration.Core
{
    /// <summary>
    /// Presenter for the advanced preferences view: loads the stored listening port, tests it as
    /// the user edits it, and saves it on accept.
    /// </summary>
    public class AdvancedPreferencesPresenter
    {
        IAdvancedPreferencesView view;
        AdvancedPreferences preferences;
        bool serverStarted;
        int originalListeningPort;
        int currentListeningPort;

        public AdvancedPreferencesPresenter(IAdvancedPreferencesView view, AdvancedPreferences preferences, bool serverStarted)
        {
            this.view = view;
            this.preferences = preferences;
            this.serverStarted = serverStarted;
            // Loading runs before the handlers are attached, so setting the port here does not
            // mark the view as changed.
            loadPreferences();

            view.ListeningPortChanged += new EventHandler(view_ListeningPortChanged);
            view.AcceptChangesCalled  += new EventHandler(view_AcceptChangesCalled); 

            // initialize the validity state of the port
            currentListeningPort = view.ListeningPort;
            originalListeningPort = currentListeningPort;

            // While the server is already running it holds the port itself, so a test on that port
            // would report it as unusable.
            if (!serverStarted)
            {
                showPortIsValidState(currentListeningPort);
            }
        }

        /// <summary>
        /// The view is only marked changed when the value really differs from the last one seen, so
        /// repeated events with the same port do nothing.
        /// </summary>
        private void view_ListeningPortChanged(object sender, EventArgs e)
        {
            if (currentListeningPort != view.ListeningPort)
            {
                view.SetChanged();
                currentListeningPort = view.ListeningPort;
            }
            
            if (!serverStarted || currentListeningPort != originalListeningPort)
            {
                showPortIsValidState(currentListeningPort);
            }
            else
            {
                // if the server has already been started, default to allowing a restart
                // on the original listening port without a test
                view.ShowListeningPortIsValid(true);
            }
        }

        private void showPortIsValidState(int port)
        {
            bool isValid = TCPUtils.TestPort(port);
            view.ShowListeningPortIsValid(isValid);
        }

        /// <summary>
        /// Saves whatever port the view holds, even if the last test showed it as not valid.
        /// </summary>
        private void view_AcceptChangesCalled(object sender, EventArgs e)
        {
            preferences.savePreferences(view.ListeningPort);
        }

        private void loadPreferences()
        {
            // A failure here is logged and the view keeps its previous port value.
            try
            {
                view.ListeningPort = preferences.DefaultListeningPort;                
            }
            catch (Exception ex)
            {
                Log.Error.Exception("Failed to load advanced settings", ex);
            }
        }
    }
}
