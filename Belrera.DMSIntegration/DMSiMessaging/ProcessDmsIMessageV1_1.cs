using Belrera.DMSIntegration.Core;

namespace Belrera.DMSIntegration.DMSiMessaging
{
    /// <summary>
    /// Processes DMSi messages of version 1.1 and below.
    /// </summary>
    public class ProcessDmsIMessageV1_1 : ProcessDmsIMessage
    {
        public ProcessDmsIMessageV1_1(IDmsMessages dmsMessageHandler)
            : base(dmsMessageHandler)
        {
        }

        public override decimal MessageVersion => 1.1m;
    }
}
