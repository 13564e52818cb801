using Belrera.DMSIntegration.Core;

namespace Belrera.DMSIntegration.DMSiMessaging
{
    /// <summary>
    /// Processes DMSi messages of version 1.3. Activate and the capabilities messages come with 1.4.
    /// </summary>
    public class ProcessDmsIMessageV1_3 : ProcessDmsIMessageV1_2
    {
        public ProcessDmsIMessageV1_3(IDmsMessages dmsMessageHandler)
            : base(dmsMessageHandler)
        {
        }

        public override decimal MessageVersion => 1.3m;
    }
}
