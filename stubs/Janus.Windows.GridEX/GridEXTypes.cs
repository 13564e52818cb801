// Stand-in for the third-party Janus.Windows.GridEX library, written for this project from its
// callers (UI TransferListForm, CustomizeMMPVersionForm; MMPTest DmsDataForm). Only what they use.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using System.Xml;

namespace Janus.Windows.GridEX
{
	/// <summary>
	/// The grid's column layout. LayoutString is this stand-in's own small XML format:
	/// <code>
	/// &lt;GridEXLayout&gt;
	///   &lt;Column Key="Item" DataMember="Number" Caption="Item" Width="100" Visible="True" /&gt;
	/// &lt;/GridEXLayout&gt;
	/// </code>
	/// DataMember and Caption default to Key, Width to 100, Visible to True. An empty layout lets
	/// the grid take its columns from the data source.
	/// </summary>
	public class GridEXLayout
	{
		public string LayoutString { get; set; }

		internal IEnumerable<XmlElement> GetColumns()
		{
			if (string.IsNullOrWhiteSpace(LayoutString))
				yield break;

			XmlDocument document = new XmlDocument();
			document.LoadXml(LayoutString);
			foreach (XmlElement column in document.DocumentElement.GetElementsByTagName("Column"))
				yield return column;
		}
	}

	public class GridEXFormatStyle
	{
		private Color backColor = Color.Empty;
		private Color foreColor = Color.Empty;

		internal event EventHandler Changed;

		public Color BackColor
		{
			get { return backColor; }
			set { backColor = value; Changed?.Invoke(this, EventArgs.Empty); }
		}

		public Color ForeColor
		{
			get { return foreColor; }
			set { foreColor = value; Changed?.Invoke(this, EventArgs.Empty); }
		}
	}

	public class GridEXEditorsControlStyle
	{
		public ButtonAppearance ButtonAppearance { get; set; }
	}

	/// <summary>
	/// One grid column: Key names it, DataMember is the property of the list item it shows.
	/// </summary>
	public class GridEXColumn
	{
		private readonly GridEX grid;
		private string dataMember;

		internal readonly DataGridViewTextBoxColumn Column;

		internal GridEXColumn(GridEX grid, string key)
		{
			this.grid = grid;
			Column = new DataGridViewTextBoxColumn();
			Column.Name = key;
			Column.HeaderText = key;
			Column.MinimumWidth = 2;
			Column.SortMode = DataGridViewColumnSortMode.NotSortable;
			dataMember = key;
		}

		public string Key
		{
			get { return Column.Name; }
		}

		public string Caption
		{
			get { return Column.HeaderText; }
			set { Column.HeaderText = value; }
		}

		public string DataMember
		{
			get { return dataMember; }
			set { dataMember = value; }
		}

		/// <summary>
		/// Widths below the smallest the grid can draw are kept at that smallest width.
		/// </summary>
		public int Width
		{
			get { return Column.Width; }
			set { Column.Width = Math.Max(Column.MinimumWidth, value); }
		}

		public bool Visible
		{
			get { return Column.Visible; }
			set { Column.Visible = value; }
		}

		public GridEX GridEX
		{
			get { return grid; }
		}
	}

	public class GridEXColumnCollection : IEnumerable<GridEXColumn>
	{
		private readonly List<GridEXColumn> columns = new List<GridEXColumn>();

		/// <summary>
		/// The column with this key, or null when there is none.
		/// </summary>
		public GridEXColumn this[string key]
		{
			get { return columns.FirstOrDefault(c => string.Equals(c.Key, key, StringComparison.OrdinalIgnoreCase)); }
		}

		public GridEXColumn this[int index]
		{
			get { return columns[index]; }
		}

		public int Count
		{
			get { return columns.Count; }
		}

		public bool Contains(string key)
		{
			return this[key] != null;
		}

		internal void Add(GridEXColumn column)
		{
			columns.Add(column);
		}

		internal void Clear()
		{
			columns.Clear();
		}

		public IEnumerator<GridEXColumn> GetEnumerator()
		{
			return columns.GetEnumerator();
		}

		IEnumerator IEnumerable.GetEnumerator()
		{
			return GetEnumerator();
		}
	}

	/// <summary>
	/// The grid's table: its columns and the filter that decides which list items are shown.
	/// </summary>
	public class GridEXTable
	{
		private readonly GridEX grid;
		private GridEXFilterCondition filterCondition;

		internal GridEXTable(GridEX grid)
		{
			this.grid = grid;
			Columns = new GridEXColumnCollection();
		}

		public GridEXColumnCollection Columns { get; private set; }

		/// <summary>
		/// Replaces the filter and shows again only the items that meet it; null shows all.
		/// </summary>
		public GridEXFilterCondition FilterCondition
		{
			get { return filterCondition; }
			set
			{
				filterCondition = value;
				grid.Refresh();
			}
		}
	}

	public class GridEXFilterCondition
	{
		public GridEXFilterCondition(GridEXColumn column, ConditionOperator conditionOperator, object value1)
		{
			Column = column;
			ConditionOperator = conditionOperator;
			Value1 = value1;
		}

		public GridEXColumn Column { get; set; }

		public ConditionOperator ConditionOperator { get; set; }

		public object Value1 { get; set; }

		/// <summary>
		/// Compares as text, so a DBNull or null value equals the empty string.
		/// </summary>
		internal bool Matches(object item)
		{
			if (Column == null)
				return true;

			object value = GridEX.GetItemValue(item, Column.DataMember);
			string text = value == null || value == DBNull.Value ? string.Empty : value.ToString();
			string wanted = Value1 == null || Value1 == DBNull.Value ? string.Empty : Value1.ToString();
			return text == wanted;
		}
	}

	public class GridEXCell
	{
		private readonly object item;

		internal GridEXCell(GridEXColumn column, object item)
		{
			Column = column;
			this.item = item;
		}

		public GridEXColumn Column { get; private set; }

		/// <summary>
		/// The value of the column's data member on the row's list item.
		/// </summary>
		public object Value
		{
			get { return GridEX.GetItemValue(item, Column.DataMember); }
		}
	}

	public class GridEXCellCollection
	{
		private readonly GridEXRow row;

		internal GridEXCellCollection(GridEXRow row)
		{
			this.row = row;
		}

		/// <summary>
		/// The cell of the column with this key, or null when the grid has no such column.
		/// </summary>
		public GridEXCell this[string key]
		{
			get
			{
				GridEXColumn column = row.Table.Columns[key];
				return column == null ? null : new GridEXCell(column, row.DataRow);
			}
		}
	}

	public class GridEXRow
	{
		internal GridEXRow(GridEXTable table, int position, object dataRow)
		{
			Table = table;
			Position = position;
			DataRow = dataRow;
			Cells = new GridEXCellCollection(this);
		}

		public GridEXTable Table { get; private set; }

		public int Position { get; private set; }

		/// <summary>
		/// The list item shown in this row (a DataRowView for a DataTable source).
		/// </summary>
		public object DataRow { get; private set; }

		public GridEXCellCollection Cells { get; private set; }
	}

	public class GridEXSelectedItem
	{
		internal GridEXSelectedItem(int position)
		{
			Position = position;
		}

		public int Position { get; private set; }
	}

	/// <summary>
	/// The selected rows, in row order.
	/// </summary>
	public class GridEXSelectedItemCollection : IEnumerable<GridEXSelectedItem>
	{
		private readonly DataGridView view;

		internal GridEXSelectedItemCollection(DataGridView view)
		{
			this.view = view;
		}

		private IEnumerable<int> positions()
		{
			return view.SelectedCells.Cast<DataGridViewCell>()
				.Select(cell => cell.RowIndex)
				.Concat(view.SelectedRows.Cast<DataGridViewRow>().Select(row => row.Index))
				.Distinct()
				.OrderBy(index => index);
		}

		public int Count
		{
			get { return positions().Count(); }
		}

		public void Clear()
		{
			view.ClearSelection();
		}

		/// <summary>
		/// Adds the row at this position to the selection; positions outside the rows are ignored.
		/// </summary>
		public void Add(int position)
		{
			if (position >= 0 && position < view.Rows.Count)
				view.Rows[position].Selected = true;
		}

		public IEnumerator<GridEXSelectedItem> GetEnumerator()
		{
			return positions().Select(position => new GridEXSelectedItem(position)).ToList().GetEnumerator();
		}

		IEnumerator IEnumerable.GetEnumerator()
		{
			return GetEnumerator();
		}
	}

	public class RowActionEventArgs : EventArgs
	{
		public RowActionEventArgs(GridEXRow row)
		{
			Row = row;
		}

		public GridEXRow Row { get; private set; }
	}

	public delegate void RowActionEventHandler(object sender, RowActionEventArgs e);

	public class ColumnActionEventArgs : EventArgs
	{
		public ColumnActionEventArgs(GridEXColumn column)
		{
			Column = column;
		}

		public GridEXColumn Column { get; private set; }
	}

	public delegate void ColumnActionEventHandler(object sender, ColumnActionEventArgs e);
}
