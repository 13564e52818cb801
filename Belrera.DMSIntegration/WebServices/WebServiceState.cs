/*
 * Holds the state of a DMS connection of the web services type, built on DmsState with that
 * connection type fixed. RestoreFrom copies the status flags from another state of the same
 * connection and provider with equal capabilities. It then raises the state-changed notification.
 */
using System;
using System.Collections.Generic;
using Belrera.DMSIntegration.Core;
using Belrera.DMSIntegration.Data;

namespace Belrera.DMSIntegration.WebServices
{
    public class WebServiceState : DmsState
    {
        public WebServiceState(string providerName, string name, IDmsCapabilities capabilities)
            : base(name, DmsConnectionTypes.WebServices, providerName, capabilities)
        {
        }

        /// <summary>
        /// Copies data from given <paramref name="webServiceState"/> to this object.
        /// Doesn't clear not copied data.
        /// </summary>
        /// <param name="webServiceState">State to copy data from it.</param>
        public void RestoreFrom(WebServiceState webServiceState)
        {
            // A null source is ignored without error.
            if (webServiceState == null)
                return;

            // A mismatched connection or provider is rejected before anything is copied, so the
            // target is never partly overwritten.
            if(this.ConnectionName != webServiceState.ConnectionName || this.ProviderName != webServiceState.ProviderName)
                throw new ArgumentException("The web service state belongs to a different connection.");

            // Uses default equality, which is reference equality unless the capabilities type
            // overrides Equals.
            if (!EqualityComparer<IDmsCapabilities>.Default.Equals(capabilities, webServiceState.capabilities))
                throw new ArgumentException("The web service state has a different setup on connection and logon capability.");

            // When the states are already equal, nothing is copied and no event is raised.
            if (this.Equals(webServiceState))
                return;

            isActive = webServiceState.isActive;
            lastState = webServiceState.lastState;
            isConnected = webServiceState.isConnected;
            isLoggedOn = webServiceState.isLoggedOn;
            isLoggedOutByOthers = webServiceState.isLoggedOutByOthers;
            // Raised once, after all five fields are set, so listeners see the complete new state.
            RaiseStateChanged();
        }
    }
}
