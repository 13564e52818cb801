using Belrera.Common.Languages;
using Belrera.DMSIntegration.Core;
using Belrera.DMSIntegration.Data;

namespace Belrera.DMSIntegration.UI
{
	/// <summary>
	/// SSM keystroke connection details with one sequence per SSM field group.
	/// </summary>
	public class SsmKeystrokeSettingsControl : KeystrokeSettingsControlBase
	{
		/// <summary>
		/// Each member labels one transfer sequence row.
		/// </summary>
		private enum LexiconText
		{
			[LexiconDescription(-1, "Header")]
			Header,
			[LexiconDescription(-1, "Operation")]
			OperationItem,
			[LexiconDescription(-1, "Job")]
			JobItem,
			[LexiconDescription(-1, "Part")]
			PartItem,
			[LexiconDescription(-1, "Sundry")]
			SundryItem,
			[LexiconDescription(-1, "Sublet")]
			SubletItem,
			[LexiconDescription(-1, "Symptom")]
			SymptomItem,
			[LexiconDescription(-1, "Note")]
			NoteItem,
			[LexiconDescription(-1, "Footer")]
			Footer,
		}

		/// <summary>
		/// The public constructor fixes the line-by-line keystroke type. Subclasses pass their own
		/// type through the protected constructor and still get the same nine sequences.
		/// </summary>
		public SsmKeystrokeSettingsControl()
			: this(DmsConnectionTypes.SsmKeystrokeLineByLine)
		{
		}

		protected SsmKeystrokeSettingsControl(DmsConnectionTypes connectionType)
			: base(connectionType)
		{
			// There is one sequence per field group. The Part row is bound to FieldGroup.LineItem,
			// so changing that group changes what the Part sequence carries.
			TransferHeaderSequenceControl = addSequence(LexiconText.Header, FieldGroup.Header, false);
			TransferOperationItemSequenceControl = addSequence(LexiconText.OperationItem, FieldGroup.OperationLineItem, false);
			TransferJobItemSequenceControl = addSequence(LexiconText.JobItem, FieldGroup.JobLineItem, false);
			TransferPartItemSequenceControl = addSequence(LexiconText.PartItem, FieldGroup.LineItem, false);
			TransferSundryItemSequenceControl = addSequence(LexiconText.SundryItem, FieldGroup.SundryLineItem, false);
			TransferSubletItemSequenceControl = addSequence(LexiconText.SubletItem, FieldGroup.SubletLineItem, false);
			TransferSymptomItemSequenceControl = addSequence(LexiconText.SymptomItem, FieldGroup.SymptomLineItem, false);
			TransferNoteItemSequenceControl = addSequence(LexiconText.NoteItem, FieldGroup.NoteLineItem, false);
			TransferFooterSequenceControl = addSequence(LexiconText.Footer, FieldGroup.Footer, false);
		}

		/// <summary>
		/// These are get-only and assigned once in the constructor, so each sequence view stays the
		/// same for the life of the control.
		/// </summary>
		public ITransferSequenceView TransferHeaderSequenceControl { get; }
		public ITransferSequenceView TransferOperationItemSequenceControl { get; }
		public ITransferSequenceView TransferJobItemSequenceControl { get; }
		public ITransferSequenceView TransferPartItemSequenceControl { get; }
		public ITransferSequenceView TransferSundryItemSequenceControl { get; }
		public ITransferSequenceView TransferSubletItemSequenceControl { get; }
		public ITransferSequenceView TransferSymptomItemSequenceControl { get; }
		public ITransferSequenceView TransferNoteItemSequenceControl { get; }
		public ITransferSequenceView TransferFooterSequenceControl { get; }
	}
}
