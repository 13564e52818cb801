using Belrera.DMSIntegration.Core;

namespace Belrera.DMSIntegration.DMSiMessaging
{
    /// <summary>
    /// Processes DMSi messages of version 1.2.
    /// </summary>
    public class ProcessDmsIMessageV1_2 : ProcessDmsIMessageV1_1
    {
        public ProcessDmsIMessageV1_2(IDmsMessages dmsMessageHandler)
            : base(dmsMessageHandler)
        {
        }

        /// <summary>
        /// Only the reported version changes; all message handling is inherited unchanged from the
        /// 1.1 processor.
        /// </summary>
        public override decimal MessageVersion => 1.2m;
    }
}
