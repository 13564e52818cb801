using System;
using System.Collections;
using System.Data;
using Belrera.Common;
using Belrera.DMSIntegration.BOM;
using Belrera.DMSIntegration.Common;
using Belrera.DMSIntegration.Data;
using Belrera.DMSIntegration.MMP;

namespace Belrera.DMSIntegration.Core
{
    /// <summary>
    /// Connects to a DMS through the Microcat Messaging Protocol (MMP), over TCP/IP (connecting
    /// to the DMS or listening for it) or over exchange files.
    /// </summary>
    public class MmpConnection : BaseDmsConnection
    {
        #region Events
        /// <summary>
        /// Asks whether a new order may be started for the header the DMS sent.
        /// </summary>
        public delegate bool AskUserToStartNewOrderEvent(object sender, MessageHandledEventArgs e);
        public event AskUserToStartNewOrderEvent AskUserToStartNewOrder;

        /// <summary>
        /// Starts the new order for the header the DMS sent, once it has been accepted.
        /// </summary>
        public delegate void StartNewOrderEvent(object sender, StartNewOrderEventArgs e);
        public event StartNewOrderEvent StartNewOrderRequest;

        /// <summary>
        /// Puts the question the DMS sent to the user and returns the answer.
        /// </summary>
        public delegate string UserRequestEvent(UserRequestEventArgs e);
        public event UserRequestEvent UserRequest;
        #endregion

        #region Private members
        DmsState state;
        MicrocatMessagingProtocol protocol;
        #endregion

        #region Constructor
        public MmpConnection(DmsConnection settings, IIntegrationView integrationView)
            : base(settings, integrationView)
        {
            state = new DmsState(settings, null);

            // The user name must be the one ConnectionSettings pools the listening servers with,
            // or a second server is made for the same port.
            protocol = new MicrocatMessagingProtocol(settings, MMPDirections.Microcat, TemporaryStaticClass.Instance.CurrentUserName);
        }
        #endregion

        #region Properties
        public override IDmsState State
        {
            get { return state; }
        }

        /// <summary>
        /// Version of the MMP specification in use.
        /// </summary>
        public string MMPSpecVersion
        {
            get { return protocol.Specification.Version; }
        }

        public override bool HasTransfer
        {
            get { return protocol.HasOrderTransfer(); }
        }

        public override bool HasFinalise
        {
            get { return protocol.HasFinaliseOrder(); }
        }

        public override bool HasCustomerInquiry
        {
            get { return protocol.HasCustomerInquiry(); }
        }

        public override bool HasPartInquiry
        {
            get { return protocol.HasPartInquiry(); }
        }

        public override bool HasVehicleInquiry
        {
            get { return protocol.HasVehicleInquiry(); }
        }

        public override bool IsLoggedOn
        {
            get { return protocol.IsLoggedOn; }
        }

        public override DmsOrderTypeCollection DmsOrderTypes
        {
            get { return protocol.GetAvailableDMSOrderTypes(); }
        }

        public override bool AutomaticPartInquiry
        {
            get { return settings.MmpSettings[0].AutomaticPartInquiry; }
        }

        public override bool IntegratedDmsPricing
        {
            get { return settings.MmpSettings[0].IntegrateDMSPricingInOrderList; }
        }
        #endregion

        #region Activation-Deactivation Methods
        /// <summary>
        /// Activate the connection if it is deactivated: the protocol starts (a listening
        /// connection listens) and the DMS messages are passed to the events of this connection.
        /// </summary>
        public override void Activate()
        {
            if (state.IsActive)
            {
                return;
            }

            protocol.Activate(connectionStatusChanged, startNewOrder, userRequest);
            state.IsActive = true;

            // A pooled listening connection may have its DMS connected already.
            state.IsConnected = protocol.Protocol.IsConnected;
        }

        public override void Deactivate()
        {
            state.IsActive = false;
            protocol.Deactivate();
        }
        #endregion

        #region Connect - Disconnect
        public override IntegrationResult Connect()
        {
            return protocol.Connect();
        }

        public override IntegrationResult Disconnect()
        {
            return protocol.Disconnect();
        }

        public override IntegrationResult LogOn(string username, string password)
        {
            Hashtable parameters = MmpHelpers.BuildParameterList(typeof(LogOnFields));
            parameters[LogOnFields.UserName] = username;
            parameters[LogOnFields.Password] = password;

            DmsConnection.MmpUserSettingsRow userSettings = currentUserSettings();
            if (userSettings != null)
            {
                parameters[LogOnFields.SalesId] = userSettings.SalesmanId;
                parameters[LogOnFields.HostName] = userSettings.HostName;
            }

            return protocol.LogOn(parameters);
        }

        public override IntegrationResult LogOff(string sessionId, string username, string password)
        {
            return protocol.LogOff();
        }
        #endregion

        #region IDmsConnection Methods
        public override IntegrationResult CustomerInquiry(string sessionId, string searchAccountNumber, string searchName, string searchFirstName, string searchLastName, string searchVIN, string searchRegistrationNumber = "")
        {
            DataTable returnTable = MmpHelpers.BuildReturnTable(typeof(CustomerResultTableColumns));
            Hashtable parameters = new Hashtable();

            // MMP searches by one value: the account number, else the name.
            string name = string.IsNullOrEmpty(searchName) ? string.Format("{0} {1}", searchFirstName, searchLastName).Trim() : searchName;
            if (!string.IsNullOrEmpty(searchAccountNumber))
            {
                parameters[CustomerSearchFields.AccountNumber] = searchAccountNumber;
            }
            else if (name.Length > 0)
            {
                parameters[CustomerSearchFields.Name] = name;
            }

            return protocol.CustomerInquiry(returnTable, parameters);
        }

        public override IntegrationResult PartInquiry(string sessionId, string accountNumber, string franchiseKey, PartItems parts)
        {
            DataTable returnTable = MmpHelpers.BuildReturnTable(typeof(PartResultTableColumns));
            IntegrationResult result = new IntegrationResult(returnTable);

            // One MMP message per part; the rows are added to the same table.
            foreach (PartItem part in parts.Items)
            {
                Hashtable parameters = new Hashtable();
                parameters[PartSearchFields.AccountNumber] = accountNumber;
                parameters[Constants.PartNumberField] = part.Number;
                parameters[Constants.CustomerAccountNumberField] = accountNumber ?? string.Empty;
                if (!string.IsNullOrEmpty(franchiseKey))
                {
                    parameters[Constants.FranchiseField] = franchiseKey;
                }

                result = protocol.PartInquiry(returnTable, parameters);
                if (result.Code != IntegrationReturnCodes.OK)
                {
                    break;
                }
            }

            return result;
        }

        public override IntegrationResult VehicleInquiry(string searchRegoNumber, string searchVIN, string searchChassis, string searchSIDO)
        {
            DataTable returnTable = MmpHelpers.BuildReturnTable(typeof(VehicleResultTableColumns));
            Hashtable parameters = new Hashtable();
            parameters["registrationnumber"] = searchRegoNumber;
            parameters["vin"] = searchVIN;
            parameters["chassisnumber"] = searchChassis;
            parameters["sido"] = searchSIDO;

            return protocol.VehicleInquiry(returnTable, parameters);
        }

        public override IntegrationResult Transfer(Order order)
        {
            // Section items are sent as the items they hold.
            order = order.UngroupSectionItems();

            DataTable returnTable = MmpHelpers.BuildReturnTable(typeof(OrderTransferResultTableColumns));
            DmsOrderType orderType = order.DmsOrderType ?? protocol.GetAvailableDMSOrderTypes().Default;
            string franchise = order.Vehicle != null && !string.IsNullOrEmpty(order.Vehicle.FranchiseKey) ? order.Vehicle.FranchiseKey : integrationView.FranchiseCode;
            DmsConnection.MmpUserSettingsRow userSettings = currentUserSettings();

            // The DMS reference number is the DMS order number and the DMS number its picking
            // slip, as in the header the DMS sends.
            Hashtable startFields = new Hashtable();
            startFields[Constants.CustomerAccountNumberField] = order.Customer != null ? order.Customer.AccountNumber : null;
            startFields[Constants.CustomerNameField] = order.Customer != null ? order.Customer.Name : null;
            startFields[Constants.OrderNumber] = order.DmsReferenceNumber;
            startFields[Constants.PickingSlipNumber] = order.DmsNumber;
            startFields[Constants.OrderType] = orderType != null ? (object)orderType.Value : null;
            startFields[Constants.SalesmanID] = userSettings != null ? userSettings.SalesmanId : null;
            startFields[Constants.FranchiseField] = franchise;

            ArrayList items = new ArrayList();
            foreach (OrderItem orderItem in order.OrderItems)
            {
                Hashtable item = new Hashtable();
                item[OrderTransferItemFields.PartNumber] = orderItem.Number;
                item[OrderTransferItemFields.Quantity] = orderItem.QuantityToOrder;
                item[OrderTransferItemFields.Type] = orderItem.ItemType.ToString();
                item[OrderTransferItemFields.Description] = orderItem.Description;
                item[OrderTransferItemFields.Price] = orderItem.PriceValue;
                item[OrderTransferItemFields.AdjustmentPercentage] = orderItem.AdjustmentValue;
                item[OrderTransferItemFields.TaxPercentage] = orderItem.TaxValue;
                items.Add(item);
            }

            return protocol.OrderTransfer(returnTable, startFields, items, new Hashtable());
        }

        public override IntegrationResult Finalise(bool finalise)
        {
            // MMP finalise action: 0 cancels the order, 1 confirms it.
            Hashtable parameters = MmpHelpers.BuildParameterList(typeof(FinaliseOrderSearchFields));
            parameters[FinaliseOrderSearchFields.Finalise] = finalise ? 1 : 0;

            return protocol.FinaliseOrder(MmpHelpers.BuildReturnTable(typeof(FinaliseOrderResultTableColumns)), parameters);
        }
        #endregion

        #region Private
        /// <summary>
        /// The MMP settings (salesman id, host name) of the current Microcat user, or null.
        /// </summary>
        private DmsConnection.MmpUserSettingsRow currentUserSettings()
        {
            string user = TemporaryStaticClass.Instance.CurrentUserName;
            foreach (DmsConnection.MmpUserSettingsRow row in settings.MmpUserSettings)
            {
                if (row.User == user)
                {
                    return row;
                }
            }

            return null;
        }

        private void connectionStatusChanged(CurrentConnectionStatus status, MmpMessages message, string searchText)
        {
            switch (status)
            {
                case CurrentConnectionStatus.Connected:
                    state.IsConnected = true;
                    break;
                case CurrentConnectionStatus.Disconnected:
                    state.IsConnected = false;
                    break;
                case CurrentConnectionStatus.LoggedIn:
                    state.IsLoggedOn = true;
                    break;
                case CurrentConnectionStatus.LoggedOut:
                    state.IsLoggedOn = false;
                    break;
            }
        }

        /// <summary>
        /// HEADER_REC from the DMS: asks whether to start a new order and starts it. The message
        /// is marked handled, so the DMS is always answered (DealCaption when not accepted).
        /// </summary>
        private IntegrationResult startNewOrder(DataTable customer, OrderActionData actionData, MessageHandledEventArgs handledEventArgs)
        {
            try
            {
                Customer newOrderCustomer = IntegrationHelpers.ToCustomer(customer.Rows[0]);

                bool accepted = AskUserToStartNewOrder != null && AskUserToStartNewOrder(this, handledEventArgs);
                if (accepted)
                {
                    StartNewOrderEventArgs startNewOrderArgs = new StartNewOrderEventArgs(newOrderCustomer, actionData);
                    startNewOrderArgs.UserAccepted = true;
                    StartNewOrderRequest?.Invoke(this, startNewOrderArgs);
                }

                return new IntegrationResult(accepted ? IntegrationReturnCodes.Successful : IntegrationReturnCodes.Failed);
            }
            catch (Exception ex)
            {
                Log.Error.Exception(ex);
                return new IntegrationResult(IntegrationReturnCodes.Failed, ex.Message, null);
            }
            finally
            {
                handledEventArgs.Handled = true;
            }
        }

        /// <summary>
        /// USER_REQUEST from the DMS: the answer of the user goes back as the user response.
        /// </summary>
        private IntegrationResult userRequest(UserRequestEventArgs userRequestArgs)
        {
            string answer = UserRequest != null ? UserRequest(userRequestArgs) : null;
            userRequestArgs.Handled = true;

            return new IntegrationResult(IntegrationReturnCodes.Successful, answer, null);
        }
        #endregion
    }
}
