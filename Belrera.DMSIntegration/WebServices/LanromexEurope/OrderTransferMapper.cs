/*
 * Maps order transfer results by registering one field, the common error code element, against the
 * ErrorCode column.
 */
using Belrera.DMSIntegration.Data;
using static Belrera.DMSIntegration.Data.OrderTransferResultTableColumns;

namespace Belrera.DMSIntegration.WebServices.LanromexEurope
{
    public class OrderTransferMapper : LanromexXmlMapper<OrderTransferResultTableColumns>
    {
        public OrderTransferMapper()
        {
            RegisterField(CommonElementNames.ErrorCode, ErrorCode, null);

        }    
    }
 }
