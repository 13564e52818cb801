using System.Collections.Generic;
using System.Data;
using System.Linq;
using Belrera.DMSIntegration.Data;

namespace Belrera.DMSIntegration.Core
{
	/// <summary>
	/// Reads and writes the field rows of one group and inquiry flag of a connection, the unit the
	/// transfer sequence editor works on.
	/// </summary>
	public class FieldSequencer
	{
		private DmsConnection model;

		public FieldSequencer(DmsConnection model)
		{
			this.model = model;
		}

		/// <summary>
		/// Returns a new FieldDataTable with copies of the matching rows, in SequenceNumber order.
		/// Rows with equal numbers keep their order in the model, which is the order the transfer
		/// sends them in.
		/// </summary>
		public DataTable GetSequence(FieldGroup fieldGroup, bool isInquiry)
		{
			DmsConnection.FieldDataTable sequence = new DmsConnection.FieldDataTable();
			foreach (DmsConnection.FieldRow row in getRows(fieldGroup, isInquiry).OrderBy(row => row.SequenceNumber))
			{
				DmsConnection.FieldRow newRow = sequence.NewFieldRow();
				newRow.ItemArray = row.ItemArray;
				sequence.AddFieldRow(newRow);
			}
			return sequence;
		}

		/// <summary>
		/// Replaces the model's rows of the group and inquiry flag with copies of the given rows,
		/// numbered 0, 1, 2... in the order given. The group and flag are set on each copy.
		/// </summary>
		public void WriteSequence(FieldGroup fieldGroup, bool isInquiry, DmsConnection.FieldDataTable sequence)
		{
			foreach (DmsConnection.FieldRow row in getRows(fieldGroup, isInquiry))
			{
				model.Field.Rows.Remove(row);
			}

			int sequenceNumber = 0;
			foreach (DmsConnection.FieldRow row in sequence)
			{
				DmsConnection.FieldRow newRow = model.Field.NewFieldRow();
				newRow.ItemArray = row.ItemArray;
				newRow.Group = fieldGroup.ToString();
				newRow.IsInquiry = isInquiry;
				newRow.SequenceNumber = sequenceNumber++;
				model.Field.AddFieldRow(newRow);
			}
		}

		private List<DmsConnection.FieldRow> getRows(FieldGroup fieldGroup, bool isInquiry)
		{
			return model.Field.Rows.Cast<DmsConnection.FieldRow>()
				.Where(row => row.RowState != DataRowState.Deleted && row.Group == fieldGroup.ToString() && row.IsInquiry == isInquiry)
				.ToList();
		}
	}
}
