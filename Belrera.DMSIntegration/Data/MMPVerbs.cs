/*
 * Holds short uppercase verb codes for messaging prompts, user logon and logoff, part, customer
 * and vehicle enquiries, order transfer and finalisation, user requests and header receipt. Part
 * and customer enquiries each have a base code and variants, and the variant tied to an account
 * ends in "ACC".
 */
namespace Belrera.DMSIntegration.Data
{
    public class MMPVerbs
    {
        // Messaging
        public const string MESSAGING_AVAILABLE = "MSG_AVAIL";
        public const string MESSAGING_PROMPT = "MSG_PROMPT";
        public const string USER_LOGON = "USR_LOGON";
        public const string USER_LOGOFF = "USR_LOGOFF";

        public const string PARTENQUIRY = "PART_ENQ"; // Part Enquiry With DUP
        public const string PARTENQUIRY_GENERAL = "PARTENQ_GEN";
        public const string PARTENQUIRY_WITHACCOUNT = "PARTENQ_ACC";
        public const string CUSTOMER_ENQUIRY = "CUSTOMER_ENQ";
        public const string CUSTOMER_Name_ENQUIRY = "CUSTENQ_PAR";
        public const string CUSTOMER_Account_ENQUIRY = "CUSTENQ_ACC";
        public const string VEHICLE_ENQUIRY = "VEHICLE_ENQ";
        public const string ORDER_TRANSFER = "ORDER_TRA"; // Order Transfer With DUP
        public const string FINALISE_ORDER = "ORDER_FIN";
        public const string USER_REQUEST = "USER_REQUEST";
        public const string HEADER_RECEIVE = "HEADER_REC";
    }
}
