using Belrera.Common.Languages;
using Belrera.DMSIntegration.Core;
using Belrera.DMSIntegration.Data;

namespace Belrera.DMSIntegration.UI
{
	/// <summary>
	/// Keystroke (line by line or batch) connection details with the inquiry, header, line item
	/// and footer sequences.
	/// </summary>
	public class KeystrokeBatchSettingsControl : KeystrokeSettingsControlBase
	{
		private enum LexiconText
		{
			[LexiconDescription(-1, "Inquiry")]
			Inquiry,
			[LexiconDescription(-1, "Header")]
			Header,
			[LexiconDescription(-1, "Line Item")]
			LineItem,
			[LexiconDescription(-1, "Footer")]
			Footer,
		}

		/// <summary>
		/// Only the inquiry sequence passes true, and it draws on the line item fields rather than
		/// a group of its own.
		/// </summary>
		public KeystrokeBatchSettingsControl(DmsConnectionTypes connectionType)
			: base(connectionType)
		{
			// These run after the base constructor, so the sequence editors are added after every
			// shared keystroke row.
			InquirySequenceControl = addSequence(LexiconText.Inquiry, FieldGroup.LineItem, true);
			TransferHeaderSequenceControl = addSequence(LexiconText.Header, FieldGroup.Header, false);
			TransferLineItemSequenceControl = addSequence(LexiconText.LineItem, FieldGroup.LineItem, false);
			TransferFooterSequenceControl = addSequence(LexiconText.Footer, FieldGroup.Footer, false);
		}

		/// <summary>
		/// Each editor is created once in the constructor and never replaced.
		/// </summary>
		public ITransferSequenceView InquirySequenceControl { get; }
		public ITransferSequenceView TransferHeaderSequenceControl { get; }
		public ITransferSequenceView TransferLineItemSequenceControl { get; }
		public ITransferSequenceView TransferFooterSequenceControl { get; }
	}
}
