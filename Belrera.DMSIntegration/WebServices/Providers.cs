/*
 * Registry for two DMS web service providers, Arkona and LanromexEurope, identified by string
 * constants. It creates service instances and default settings from embedded resources, and
 * filters providers by franchise using those settings. It also reads franchise manufacturer codes
 * and markets from an embedded XML resource. That resource is parsed into a shared static document
 * on first use.
 */
using Belrera.Common.Languages;
using Belrera.DMSIntegration.Data;
using Belrera.DMSIntegration.WebServices.LanromexEurope;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;

namespace Belrera.DMSIntegration.WebServices
{
    public static class Providers
    {
        /// <summary>
        /// Lexicon key used to produce the localized "None" entry in GetFranchiseMarkets.
        /// </summary>
        public enum LexiconText
        {
            [LexiconDescription(167, "None")]
            None
        }

        #region Private fields
        /// <summary>
        /// Cached parsed manufacturer codes resource; null until first read through
        /// XmlManufacturerCodes.
        /// </summary>
        private static XmlDocument xmlManufacturerCodes = null;
        #endregion Private fields

        #region Public Properties
        public static XmlDocument XmlManufacturerCodes
        {
            get
            {
                // Parses the embedded resource on first access and reuses the same document
                // afterwards.
                if (xmlManufacturerCodes == null)
                {
                    xmlManufacturerCodes = new XmlDocument();
                    xmlManufacturerCodes.LoadXml(Properties.Resources.ManufacturerCodes);
                }
                return xmlManufacturerCodes;
            }
        }

        #endregion Public Properties

        #region Public constants

        /// <summary>
        /// Provider name for Arkona.
        /// </summary>
        public const string Arkona = "DealerTrack";

        /// <summary>
        /// Provider name for LanromexEurope.
        /// </summary>
        public const string LanromexEurope = "FCSD-E";
        #endregion Public constants

        #region Private fields
        /// <summary>
        /// Matches from GetProviderList are returned in this order.
        /// </summary>
        private static List<string> providers = new List<string>(new[] { Arkona, LanromexEurope });
        #endregion Private fields

        #region Public Methods

        /// <summary>Gets the list of providers supporting the specified DMS franchise.</summary>
        /// <param name="franchiseCode">The code of the DMS franchise.</param>
        /// <returns>The list of providers.</returns>
        public static List<string> GetProviderList(string franchiseCode)
        {
            // Loads each provider's default settings on every call. A provider is kept when its
            // settings list no franchises at all, or list the given code.
            return providers.Select(provider => new { provider, setting = GetDefaultProviderSettings(provider) })
                .Where(e => e.setting.Franchises.Count == 0 || e.setting.Franchises.Contains(franchiseCode))
                .Select(e => e.provider).ToList();
        }

        /// <summary>
        /// Only the LanromexEurope service receives connectionName. Any name other than the two
        /// constants throws ArgumentException.
        /// </summary>
        public static IWebService CreateWebServiceProvider(string provider,
            string connectionName,
            ProviderSettings providerSettings,
            string proxyServer, string proxyServerPort, string proxyUser, string proxyPassword)
        {
            switch (provider)
            {
                case Arkona:
                    {
                        return new WebServices.Arkona.ArkonaWebService(providerSettings, proxyServer, proxyServerPort, proxyUser, proxyPassword);
                    }
                case LanromexEurope:
                    {
                        return new LanromexEuropeService(connectionName, providerSettings, proxyServer, proxyServerPort, proxyUser, proxyPassword);
                    }
            }
            throw new ArgumentException("The provider " + provider + " is not supported.");
        }

        /// <summary>
        /// Builds settings by parsing the provider's embedded default settings text. Unknown
        /// providers throw NotSupportedException.
        /// </summary>
        public static ProviderSettings GetDefaultProviderSettings(string provider)
        {
            switch (provider)
            {
                case Arkona:
                    {
                        return ProviderSettings.FromString(Properties.Resources.defaultArkonaSettings);
                    }
                case LanromexEurope:
                    {
                        return ProviderSettings.FromString(Properties.Resources.defaultLanromexEuropeSettings);
                    }
            }
            throw new NotSupportedException();
        }

        /// <summary>
        /// Returns false only for LanromexEurope; every other name, including unknown ones, gives
        /// true.
        /// </summary>
        public static bool OrderTransferConnectionVisible(string providerName)
        {
            if (providerName == LanromexEurope)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Returns a map from manufacturer code to market for the franchise. When there is not
        /// exactly one pair, a localized "None" entry with an empty key is also added.
        /// </summary>
        public static Dictionary<string, string> GetFranchiseMarkets(string provider, string dmsFranchiseCode)
        {
            var codeMarketToDisplay = new Dictionary<string, string>();
            List<(string code, string market)> codesMarkets = new List<(string code, string market)>();
            try
            {
                // Look the Manufacturer code in the XML for the given DMS Franchise code.
                if (provider == Arkona || provider == LanromexEurope)
                {
                    // Selects every data element under root whose franchise attribute equals the
                    // code. An element counts only if it has both code and market children.
                    var xPath = $"/root/data[@franchise='{dmsFranchiseCode}']";
                    var franchiseNodes = XmlManufacturerCodes.SelectNodes(xPath);
                    if (franchiseNodes != null)
                    {
                        foreach (XmlElement franchiseNode in franchiseNodes)
                        {
                            var codeNode = franchiseNode.SelectSingleNode("code");
                            var marketNode = franchiseNode.SelectSingleNode("market");
                            if (codeNode != null && marketNode != null)
                            {
                                codesMarkets.Add((codeNode.InnerText, marketNode.InnerText));
                            }
                        }
                    }
                }
                else
                {
                    // The catch below only logs this, so an unknown provider yields just the
                    // "None" entry.
                    throw new NotSupportedException();
                }
            }
            // If there is an exception getting the manufacturer codes then log an error but let the real service call go ahead and produce and error from there.
            catch (Exception ex)
            {
                Belrera.Common.Log.Error.Exception(ex.Message, ex);
            }
            // For example, zero matches give only "None", one match gives just that pair, and two
            // matches give "None" plus both pairs.
            if (codesMarkets.Count != 1)
            {
                codeMarketToDisplay.Add("", LexiconDescriptionAttribute.GetLexiconizedDescription(LexiconText.None));
            }
            foreach (var codeMarket in codesMarkets)
            {
                // Indexer assignment lets a later duplicate code overwrite the earlier market
                // instead of throwing.
                codeMarketToDisplay[codeMarket.code] = codeMarket.market;
            }
            return codeMarketToDisplay;
        }
        #endregion Public Methods
    }
}
