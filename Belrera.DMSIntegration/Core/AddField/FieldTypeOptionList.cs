namespace Belrera.DMSIntegration.Core.AddField
{
   /// <summary>
   /// Values are explicit, so reordering members keeps their numbers. Each transfer style pairs a
   /// header/footer type with one or more line item types.
   /// </summary>
   public enum FieldTypeOptionList
   {
        KeystrokeLineByLineHeaderFooter = 0,
        KeystrokeLineByLineLineItem = 1,
        KeystrokeBatchHeaderFooter = 2,
        KeystrokeBatchLineItem  = 3,
        BatchFileFixedHeaderFooter = 4,
        BatchFileFixedLineItem = 5,
        BatchFileDelimitedHeaderFooter = 6,
        BatchFileDelimitedLineItem = 7,
        SsmKeystrokeHeaderFooter = 8,
        SsmKeystrokeOperationLineItem = 9,
        SsmKeystrokeJobLineItem = 10,
        SsmKeystrokePartLineItem = 11,
        SsmKeystrokeSundryLineItem = 12,
        SsmKeystrokeSubletLineItem = 13,
        SsmKeystrokeSymptomLineItem = 14,
        SsmKeystrokeNoteLineItem = 15,
   }
}
