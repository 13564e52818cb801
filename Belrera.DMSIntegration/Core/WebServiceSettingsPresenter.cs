/*
 * Moves web-service DMS settings between the first WebServiceSettings row of a DmsConnection and
 * an IWebServiceView. The constructor hooks the view's events, seeds an empty model with a default
 * provider row and one field row, then fills the view from row 0. Picking another provider refills
 * the view from a per-provider cached row, built detached with defaults on first use.
 * AcceptChanges copies the view back into row 0 only.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Belrera.DMSIntegration.Data;
using DmsConnection = Belrera.DMSIntegration.Data.DmsConnection;
using Belrera.Common.Languages;

namespace Belrera.DMSIntegration.Core
{
	public class WebServiceSettingsPresenter
	{
		private DmsConnection model;
		private IWebServiceView view;
		/// <summary>
		/// Keyed by provider name, this holds row 0 under its own provider and detached default
		/// rows for the others. Rows are never updated from the view, so edits made before a
		/// provider switch are not restored on switching back.
		/// </summary>
		Dictionary<string, DmsConnection.WebServiceSettingsRow> _providerSettingCache = new Dictionary<string, DmsConnection.WebServiceSettingsRow>();
		Dictionary<string, ProviderSettings> _defaultProviderSettingCache = new Dictionary<string, ProviderSettings>();

		public enum LexiconText
		{
			[LexiconDescription(167, "None")]
			None
		}

		/// <summary>
		/// Scanned for order-transfer targets; only keystroke types are offered.
		/// </summary>
		private List<DmsConnection> connections;
		private IReadOnlyList<DmsConnection> preconfiguredConnections;

		public WebServiceSettingsPresenter(DmsConnection model, IWebServiceView view, List<DmsConnection> connections, IReadOnlyList<DmsConnection> preconfiguredConnections)
		{
			this.model = model;
			this.view = view;
			this.connections = connections;
			this.preconfiguredConnections = preconfiguredConnections;

			this.view.AcceptChangesCalled += AcceptChangesCalled;
			this.view.ValidateViewCalled += ValidateViewCalled;
			this.view.ProviderChanged += View_ProviderChanged;

			if (model.WebServiceSettings.Count == 0)
				InitializeModel();

			InitializeView(model.WebServiceSettings[0]);
		}

		/// <summary>
		/// Ignores a null provider. An unseen provider gets a detached default row, cached so later
		/// switches return the same row.
		/// </summary>
		private void View_ProviderChanged(object sender, System.EventArgs e)
		{
			DmsConnection.WebServiceSettingsRow settings;

			if (view?.Provider == null)
				return;

			if (!_providerSettingCache.TryGetValue(view.Provider, out settings) || settings == null)
				_providerSettingCache[view.Provider] = settings = CreateDefaultWebServiceSettings(view.Provider);

			UpdateView(settings);
		}

		private void AcceptChangesCalled(object sender, EventArgs e)
		{
			UpdateModel();
		}

		/// <summary>
		/// Checks in order and stops at the first failure: the proxy port only when a proxy is
		/// used, then a non-empty provider (failing without setting an error), then a non-empty
		/// manufacturer code, which reports MarketEmpty.
		/// </summary>
		protected bool ValidateViewCalled()
		{
			if (view.UseProxyServer && !validateTcpPort(view.ProxyServerPort))
				return false;

			if (view.Provider == null || view.Provider.Length == 0)
				return false;

			if (view.ManufacturerCode == null || view.ManufacturerCode.Length == 0)
			{
				view.SetValidationError(WebServiceConnectionValidationErrors.MarketEmpty);
				return false;
			}

			return true;
		}

		/// <summary>
		/// Accepts whole numbers from 1 to 65535: "8080" passes, "0" and "70000" fail the range
		/// check, and "abc" fails when int.Parse throws.
		/// </summary>
		private bool validateTcpPort(string portString)
		{
			if ((portString == null) || (portString.Length == 0))
				return false;

			int port;

			try
			{
				port = int.Parse(portString);
			}
			catch
			{
				return false;
			}

			if ((port > 0) && (port <= 65535))
				return true;

			return false;
		}

		/// <summary>
		/// Picks FCSD-E if the franchise's provider list contains it, else the first listed
		/// provider, else DealerTrack when the list is empty.
		/// </summary>
		protected void InitializeModel()
		{
			var providerList = WebServices.Providers.GetProviderList(view.CurrentFranchiseCode);
			var defaultProviderName = providerList.Contains("FCSD-E") ? "FCSD-E" : (providerList.Count > 0 ? providerList[0] : "DealerTrack");

			DmsConnection.WebServiceSettingsRow providerSettings = CreateDefaultWebServiceSettings(defaultProviderName);
			model.WebServiceSettings.AddWebServiceSettingsRow(providerSettings);

			// Adds a single field row: an item-number field in the line-item group, with no
			// delimiter or case change, at sequence 0.
			DmsConnection.FieldRow fieldRow = model.Field.NewFieldRow();
			model.Field.AddFieldRow(fieldRow);
			fieldRow.FieldType = Belrera.DMSIntegration.Core.AddField.FieldType.ItemNumber.ToString();
			fieldRow.IsInquiry = false;
			fieldRow.IsFixedWidth = false;
			fieldRow.Group = FieldGroup.LineItem.ToString();
			fieldRow.IsFormatWith = false;
			fieldRow.FormatWithOption = Belrera.DMSIntegration.Core.AddField.FormatWith.NoDelimiter.ToString();
			fieldRow.IsChangeCase = false;
			fieldRow.SequenceNumber = 0;
		}

		/// <summary>
		/// Builds a row from the table's schema without adding it, so the model is unchanged until
		/// a caller adds it. ProviderSetting holds the provider's default settings in string form.
		/// </summary>
		private DmsConnection.WebServiceSettingsRow CreateDefaultWebServiceSettings(string providerName)
		{
			DmsConnection.WebServiceSettingsRow providerSettings = model.WebServiceSettings.NewWebServiceSettingsRow();
			providerSettings.DMSName = string.Empty;
			providerSettings.OrderTransferConnection = string.Empty;
			providerSettings.OrderTransferConnectionVisible = WebServices.Providers.OrderTransferConnectionVisible(providerName);
			providerSettings.Provider = string.Empty;
			providerSettings.ManufacturerCode = string.Empty;

			providerSettings.Provider = providerName;
			providerSettings.ProviderSetting = ProviderSettings.ToString(WebServices.Providers.GetDefaultProviderSettings(providerName));

			providerSettings.ProxyPassword = string.Empty;
			providerSettings.ProxyServerURI = string.Empty;
			providerSettings.ProxyServerPort = string.Empty;
			providerSettings.ProxyUser = string.Empty;
			providerSettings.UseProxyServer = false;

			return providerSettings;
		}

		/// <summary>
		/// Writes only row 0. The proxy password is stored encrypted, and the order-transfer choice
		/// is stored as the selected entry's GUID; UpdateOrderTransferConnections always sets a
		/// selection during construction.
		/// </summary>
		protected void UpdateModel()
		{
			model.WebServiceSettings[0].DMSName = view.DMSName;
			model.WebServiceSettings[0].OrderTransferConnection = view.OrderTransferConnection.GUID;
			model.WebServiceSettings[0].OrderTransferConnectionVisible = view.ShowOrderTransferConnection;
			model.WebServiceSettings[0].Provider = view.Provider;
			model.WebServiceSettings[0].ManufacturerCode = view.ManufacturerCode;
			model.WebServiceSettings[0].ProviderSetting = ProviderSettings.ToString(view.ProviderSettings);
			model.WebServiceSettings[0].ProxyPassword = PasswordSettingHelper.EncryptPassword(view.ProxyServerPassword);
			model.WebServiceSettings[0].ProxyServerURI = view.ProxyServerURI;
			model.WebServiceSettings[0].ProxyServerPort = view.ProxyServerPort;
			model.WebServiceSettings[0].ProxyUser = view.ProxyServerUsername;
			model.WebServiceSettings[0].UseProxyServer = view.UseProxyServer;
		}

		/// <summary>
		/// Providers are listed before UpdateView sets view.Provider. Row 0 is cached under its
		/// provider, so switching back to that provider shows the model's row.
		/// </summary>
		protected void InitializeView(DmsConnection.WebServiceSettingsRow settings)
		{
			view.Providers = WebServices.Providers.GetProviderList(view.CurrentFranchiseCode);

			InitializeProviderSettingsCache(settings);
			UpdateView(settings); // We also need to initialize the view with the cached values

			UpdateOrderTransferConnections();
		}

		private void InitializeProviderSettingsCache(Belrera.DMSIntegration.Data.DmsConnection.WebServiceSettingsRow settings)
		{
			string key = settings.Provider;
			_providerSettingCache[key] = settings;
		}

		private void UpdateOrderTransferConnections()
		{
			List<OrderTransferConnection> connections = new List<OrderTransferConnection>();
			OrderTransferConnection defaultConnection, connection;

			// A placeholder None entry heads the list and stays selected unless a keystroke
			// connection's UniqueId equals row 0's stored OrderTransferConnection.
			var noneValue = new Guid();
			defaultConnection = new OrderTransferConnection(noneValue.ToString(), LexiconDescriptionAttribute.GetLexiconizedDescription(LexiconText.None));
			connections.Add(defaultConnection);

			connection = defaultConnection;

			foreach (DmsConnection c in this.connections)
			{
				switch (c.GetConnectionType())
				{
					case DmsConnectionTypes.KeystrokeLineByLine:
					case DmsConnectionTypes.KeystrokeBatch:
						OrderTransferConnection connectionItem = new OrderTransferConnection(c.UniqueId, c.Name);

						if (c.UniqueId == model.WebServiceSettings[0].OrderTransferConnection)
							connection = connectionItem;

						connections.Add(connectionItem);
						break;
				}

			}

			view.OrderTransferConnections = connections;
			view.OrderTransferConnection = connection;
		}


		/// <summary>
		/// Fills every view field from a row. Settings parsed from the row are topped up with
		/// defaults for keys the row lacks, keeping the row's values where keys match. For example,
		/// with defaults A and B and a row holding only A, the view gets the row's A and the
		/// default B.
		/// </summary>
		protected void UpdateView(DmsConnection.WebServiceSettingsRow webServiceSettings)
		{
			view.ProviderSettings = ProviderSettings.FromString(webServiceSettings.ProviderSetting);

			ProviderSettings defaultProviderSettings;

			if (!_defaultProviderSettingCache.TryGetValue(webServiceSettings.Provider, out defaultProviderSettings) || defaultProviderSettings == null)
				_defaultProviderSettingCache[webServiceSettings.Provider] = defaultProviderSettings = WebServices.Providers.GetDefaultProviderSettings(webServiceSettings.Provider);

			if (defaultProviderSettings != null)
			{
				foreach (var defaultItem in defaultProviderSettings.Items)
				{
					// If we don't already have this key, use the default
					if (!view.ProviderSettings.Items.Exists(s => s.Key == defaultItem.Key))
						view.ProviderSettings.Items.Add(defaultItem);
				}
			}

			view.DMSName = webServiceSettings.DMSName;
			view.Provider = webServiceSettings.Provider;
			// Markets depend on the provider just set on the view, so this must follow that
			// assignment.
			view.Markets = WebServices.Providers.GetFranchiseMarkets(view.Provider, view.CurrentFranchiseCode);
			view.ManufacturerCode = webServiceSettings.ManufacturerCode;
			view.ShowOrderTransferConnection = webServiceSettings.OrderTransferConnectionVisible;
			view.ProxyServerPassword = PasswordSettingHelper.DecryptPassword(webServiceSettings.ProxyPassword);
			view.ProxyServerURI = webServiceSettings.ProxyServerURI;
			view.ProxyServerPort = webServiceSettings.ProxyServerPort;
			view.ProxyServerUsername = webServiceSettings.ProxyUser;
			view.UseProxyServer = webServiceSettings.UseProxyServer;
		}
	}
}
