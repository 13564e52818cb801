/*
 * Lists Lanromex response kinds, with explicit values 0 to 6.
 */
using System.Xml.Serialization;
using System.Xml.XPath;

namespace Belrera.DMSIntegration.WebServices.LanromexEurope
{
    public enum ResponseType
    {
        connectReturn = 0,

        getCustomerDataReturn = 1,

        /// <summary>
        /// The Alias attribute ties this member to the connectReturn name.
        /// </summary>
        [Alias("connectReturn")]
        disconnectReturn = 2,

        getCurrentDMSSessionDataReturn = 3,

        logoutReturn = 4,

        loginReturn = 5,

        getItemsDataReturn = 6,

        /// <summary>
        /// Without an explicit value this member gets 7, one more than getItemsDataReturn.
        /// </summary>
        transferOrderReturn,
    }
}
