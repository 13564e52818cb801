using System;
using Belrera.Common;
using System.Collections.Generic;
using Belrera.Common.Languages;
using Belrera.DMSIntegration.BOM;
using Belrera.DMSIntegration.Data;

namespace Belrera.DMSIntegration.Core
{
    #region IWebServiceView ----------------------------------------------------------------------

    /// <summary>
    /// Configure the external web services connection
    /// </summary>
    public interface IWebServiceView : IBaseConnectionDetailsView
    {
        /// <summary>
        /// Event raised when the user has changed the provider in the UI and the presenter should
        /// respond by updating the provider settings
        /// </summary>
        event EventHandler ProviderChanged;

        /// <summary>
        /// The only error is MarketEmpty, whose message asks for a country.
        /// </summary>
        void SetValidationError(WebServiceConnectionValidationErrors validationError);

        String DMSName { get; set; }

        List<String> Providers { get; set; }

        String Provider { get; set; }

        /// <summary>
        /// Markets keyed by string. An empty choice is reported as MarketEmpty.
        /// </summary>
        Dictionary<String, String> Markets { get; set; }

        String ManufacturerCode { get; set; }

        /// <summary>
        /// Read-only: the franchise comes from the current context, not from this page.
        /// </summary>
        String CurrentFranchiseCode { get; }

        ProviderSettings ProviderSettings { get; set; }

        Boolean ShowOrderTransferConnection { get; set; }

        Boolean ShowMarkets { get; set; }

        List<OrderTransferConnection> OrderTransferConnections { get; set; }

        OrderTransferConnection OrderTransferConnection { get; set; }

        /// <summary>
        /// The proxy fields below go with this flag. ProxyServerPort is text, so it needs checking
        /// before use as a number.
        /// </summary>
        Boolean UseProxyServer { get; set; }

        String ProxyServerURI { get; set; }

        String ProxyServerPort { get; set; }

        String ProxyServerUsername { get; set; }

        String ProxyServerPassword { get; set; }

    }

    #endregion IWebServiceView !--------------------------------------------------------------------
}
