using System;
using System.Collections;
using System.Data;

namespace Belrera.DMSIntegration.Data
{
	/// <summary>
	/// A table of a typed DataSet (DmsConnection, the MMP emulator's DmsData) whose columns (names, types,
	/// defaults, order) and key come from the table of the same name in its schema.
	/// </summary>
	public abstract class TypedDataTable<TRow> : DataTable, IEnumerable where TRow : DataRow
	{
		protected TypedDataTable(string tableName, DataSet schema) : base(tableName)
		{
			DataTable source = schema.Tables[tableName];
			foreach (DataColumn column in source.Columns)
			{
				Columns.Add(new DataColumn(column.ColumnName, column.DataType) { DefaultValue = column.DefaultValue });
			}
			if (source.PrimaryKey.Length > 0)
			{
				PrimaryKey = Array.ConvertAll(source.PrimaryKey, column => Columns[column.ColumnName]);
			}
		}

		public int Count => Rows.Count;

		public TRow this[int index] => (TRow)Rows[index];

		public IEnumerator GetEnumerator()
		{
			return Rows.GetEnumerator();
		}

		protected override Type GetRowType()
		{
			return typeof(TRow);
		}

		protected TRow AddRow(params object[] values)
		{
			return (TRow)Rows.Add(values);
		}
	}
}
