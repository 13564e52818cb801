using Belrera.Common;
using Belrera.DMSIntegration;
using Belrera.DMSIntegration.Data;

namespace Belrera.DMSIntegration.Data {
    public static class ConnectionTypeExtension {
        /// <summary>
        /// Reads only the first settings row; defaultType is passed to EnumHelper as the fallback.
        /// </summary>
        public static DmsConnectionTypes GetConnectionType(this DmsConnection connectionSettings, DmsConnectionTypes defaultType = DmsConnectionTypes.KeystrokeLineByLine)
            => EnumHelper.StringToEnum<DmsConnectionTypes>(connectionSettings.ConnectionSettings[0].ConnectionType, defaultType);
    }
}
