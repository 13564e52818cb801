/*
 * Holds the lowercase keys for seven message delimiter settings, covering message start and end
 * plus the field, structured-field, record and repeating delimiters.
 */
namespace Belrera.DMSIntegration.Data
{
    public class MMPDelimiters
    {
        public const string Start = "messagestart";
        public const string Field = "fielddelimiter";
        public const string StructuredField = "structuredfielddelimiter";
        public const string Record = "recorddelimiter";
        public const string RepeatingField = "repeatingfielddelimiter";
        public const string RepeatingRecord = "repeatingrecorddelimiter";
        public const string End = "messageend";
    }
}
