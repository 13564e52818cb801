using System;
using System.Data;
using System.Threading.Tasks;
using Belrera.DMSIntegration.Data;
using Belrera.DMSIntegration.MMP;

namespace Belrera.DMSIntegration.WebServices
{
    public static class WebServiceExtensions
    {
        /// <summary>
        /// Runs Connect on a pool thread, so a caller on the UI thread is not blocked while the provider posts.
        /// </summary>
        public static Task<IntegrationResult> ConnectAsync(this IWebService service)
        {
            return Task.Run(() => service.Connect());
        }

        /// <summary>
        /// Adds a child table of the given result-table enum to the result table's DataSet (see MmpHelpers.BuildTableAndAddToDataSet).
        /// </summary>
        public static DataTable BuildTableAndAddToDataSet(this DataTable resultTable, Type type, bool addKeyColumn, bool addRelationColumn)
        {
            return MmpHelpers.BuildTableAndAddToDataSet(resultTable, type, addRelation: addRelationColumn, addChildIdCol: addKeyColumn);
        }
    }
}
