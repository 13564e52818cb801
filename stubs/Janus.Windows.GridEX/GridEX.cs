// Stand-in for the third-party Janus.Windows.GridEX library, written for this project from its
// callers (UI TransferListForm, CustomizeMMPVersionForm; MMPTest DmsDataForm). Only what they use.
// The grid is a WinForms DataGridView hosted in a UserControl; rows are filled from the data
// source's items, and edits are written back to the items' properties.
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Globalization;
using System.Linq;
using System.Windows.Forms;

namespace Janus.Windows.GridEX
{
	public class GridEX : UserControl, ISupportInitialize
	{
		private readonly DataGridView view;
		private readonly List<object> rowItems = new List<object>();
		private object dataSource;
		private IList list;
		private IBindingList bindingList;
		private GridEXLayout designTimeLayout;
		private bool alternatingColors;
		private InheritableBoolean allowDelete;
		private InheritableBoolean rowHeaders;
		private SelectionMode selectionMode;
		private ScrollBars scrollBars = ScrollBars.Both;
		// Set while the grid fills its rows or writes to the source, so that its own changes are
		// not taken for user edits or outside list changes.
		private bool filling;
		private bool writing;
		// The column of the cell edit that reached the source; CellEdited follows when the edit ends.
		private GridEXColumn editedColumn;

		public event EventHandler SelectionChanged;
		public event RowActionEventHandler RowDoubleClick;
		public event ColumnActionEventHandler CellEdited;

		public GridEX()
		{
			AutoScaleMode = AutoScaleMode.None;

			view = new DataGridView();
			view.Dock = DockStyle.Fill;
			view.AllowUserToAddRows = false;
			view.AllowUserToDeleteRows = false;
			view.AllowUserToResizeRows = false;
			view.RowHeadersVisible = false;
			view.SelectionMode = DataGridViewSelectionMode.FullRowSelect;
			view.MultiSelect = false;
			view.BackgroundColor = SystemColors.Window;
			view.CellValueChanged += view_CellValueChanged;
			view.CellEndEdit += view_CellEndEdit;
			view.CellDoubleClick += view_CellDoubleClick;
			view.SelectionChanged += view_SelectionChanged;
			view.UserDeletingRow += view_UserDeletingRow;
			view.DataError += view_DataError;
			view.Enter += (sender, e) => applyStyles();
			view.Leave += (sender, e) => applyStyles();
			Controls.Add(view);

			RootTable = new GridEXTable(this);
			SelectedItems = new GridEXSelectedItemCollection(view);
			AlternatingRowFormatStyle = new GridEXFormatStyle();
			AlternatingRowFormatStyle.Changed += (sender, e) => applyStyles();
			SelectedInactiveFormatStyle = new GridEXFormatStyle();
			SelectedInactiveFormatStyle.Changed += (sender, e) => applyStyles();
			EditorsControlStyle = new GridEXEditorsControlStyle();
		}

		#region Layout and appearance
		public GridEXTable RootTable { get; private set; }

		/// <summary>
		/// Replaces the columns with those of the layout (see GridEXLayout for its format).
		/// </summary>
		public GridEXLayout DesignTimeLayout
		{
			get { return designTimeLayout; }
			set
			{
				designTimeLayout = value;
				clearColumns();
				if (value == null)
					return;

				foreach (var element in value.GetColumns())
				{
					GridEXColumn column = addColumn(element.GetAttribute("Key"));
					if (element.HasAttribute("DataMember"))
						column.DataMember = element.GetAttribute("DataMember");
					if (element.HasAttribute("Caption"))
						column.Caption = element.GetAttribute("Caption");
					column.Width = element.HasAttribute("Width") ? int.Parse(element.GetAttribute("Width"), CultureInfo.InvariantCulture) : 100;
					if (element.HasAttribute("Visible"))
						column.Visible = bool.Parse(element.GetAttribute("Visible"));
				}
				fill();
			}
		}

		public bool AlternatingColors
		{
			get { return alternatingColors; }
			set { alternatingColors = value; applyStyles(); }
		}

		public GridEXFormatStyle AlternatingRowFormatStyle { get; private set; }

		public GridEXFormatStyle SelectedInactiveFormatStyle { get; private set; }

		public GridEXEditorsControlStyle EditorsControlStyle { get; private set; }

		public HideSelection HideSelection { get; set; }

		public bool GroupByBoxVisible { get; set; }

		public bool AllowCardSizing { get; set; }

		public CellSelectionMode CellSelectionMode { get; set; }

		public bool AllowColumnDrag
		{
			get { return view.AllowUserToOrderColumns; }
			set { view.AllowUserToOrderColumns = value; }
		}

		public InheritableBoolean AllowDelete
		{
			get { return allowDelete; }
			set
			{
				allowDelete = value;
				view.AllowUserToDeleteRows = value == InheritableBoolean.True;
			}
		}

		public InheritableBoolean RowHeaders
		{
			get { return rowHeaders; }
			set
			{
				rowHeaders = value;
				view.RowHeadersVisible = value == InheritableBoolean.True;
			}
		}

		public SelectionMode SelectionMode
		{
			get { return selectionMode; }
			set
			{
				selectionMode = value;
				view.MultiSelect = value == SelectionMode.MultipleSelection;
			}
		}

		public ScrollBars ScrollBars
		{
			get { return scrollBars; }
			set
			{
				scrollBars = value;
				view.ScrollBars = (System.Windows.Forms.ScrollBars)Enum.Parse(typeof(System.Windows.Forms.ScrollBars), value.ToString());
			}
		}

		/// <summary>
		/// Sizes the columns to their contents, then shares any width left over among the visible
		/// columns so that together they fill the grid.
		/// </summary>
		public void AutoSizeColumns()
		{
			view.AutoResizeColumns(DataGridViewAutoSizeColumnsMode.AllCells);

			List<DataGridViewColumn> visible = view.Columns.Cast<DataGridViewColumn>().Where(c => c.Visible).ToList();
			int spare = view.ClientSize.Width - 3 - visible.Sum(c => c.Width)
				- (view.RowHeadersVisible ? view.RowHeadersWidth : 0)
				- (view.Controls.OfType<VScrollBar>().Any(bar => bar.Visible) ? SystemInformation.VerticalScrollBarWidth : 0);
			if (spare > 0 && visible.Count > 0)
			{
				foreach (DataGridViewColumn column in visible)
					column.Width += spare / visible.Count;
			}
		}

		private void applyStyles()
		{
			Color alternate = AlternatingRowFormatStyle.BackColor.IsEmpty ? SystemColors.ControlLight : AlternatingRowFormatStyle.BackColor;
			view.AlternatingRowsDefaultCellStyle.BackColor = alternatingColors ? alternate : Color.Empty;

			// While the grid has no focus its selection keeps the inactive colours.
			bool inactive = !view.ContainsFocus;
			Color back = SelectedInactiveFormatStyle.BackColor;
			Color fore = SelectedInactiveFormatStyle.ForeColor;
			view.DefaultCellStyle.SelectionBackColor = inactive && !back.IsEmpty ? back : SystemColors.Highlight;
			view.DefaultCellStyle.SelectionForeColor = inactive && !fore.IsEmpty ? fore : SystemColors.HighlightText;
		}

		private GridEXColumn addColumn(string key)
		{
			GridEXColumn column = new GridEXColumn(this, key);
			RootTable.Columns.Add(column);
			view.Columns.Add(column.Column);
			return column;
		}

		private void clearColumns()
		{
			view.Rows.Clear();
			view.Columns.Clear();
			RootTable.Columns.Clear();
			rowItems.Clear();
		}
		#endregion

		#region Data
		/// <summary>
		/// A list, or a list source such as a DataTable. Without layout columns, the grid makes a
		/// column for each property of the list's items.
		/// </summary>
		public object DataSource
		{
			get { return dataSource; }
			set
			{
				if (bindingList != null)
					bindingList.ListChanged -= list_ListChanged;

				dataSource = value;
				list = value == null ? null : ListBindingHelper.GetList(value) as IList;
				bindingList = list as IBindingList;

				if (bindingList != null)
					bindingList.ListChanged += list_ListChanged;

				if (RootTable.Columns.Count == 0 && list != null)
				{
					foreach (PropertyDescriptor property in ListBindingHelper.GetListItemProperties(value))
					{
						// Child lists (DataTable relations) get no column.
						if (typeof(IList).IsAssignableFrom(property.PropertyType))
							continue;
						addColumn(property.Name).Caption = property.DisplayName;
					}
				}

				fill();
			}
		}

		/// <summary>
		/// Fills the rows again from the data source, then repaints.
		/// </summary>
		public override void Refresh()
		{
			fill();
			base.Refresh();
		}

		/// <summary>
		/// Ends the cell edit in progress, so its value reaches the data source.
		/// </summary>
		public void UpdateData()
		{
			view.EndEdit();
		}

		public EditMode EditMode
		{
			get { return view.IsCurrentCellInEditMode ? EditMode.On : EditMode.Off; }
			set
			{
				if (value == EditMode.Off)
					view.EndEdit();
				else
					view.BeginEdit(true);
			}
		}

		internal static PropertyDescriptor GetItemProperty(object item, string member)
		{
			if (item == null || string.IsNullOrEmpty(member))
				return null;
			return TypeDescriptor.GetProperties(item).Find(member, true);
		}

		/// <summary>
		/// The value of the item's property of that name; null when the item has no such property.
		/// </summary>
		internal static object GetItemValue(object item, string member)
		{
			PropertyDescriptor property = GetItemProperty(item, member);
			return property == null ? null : property.GetValue(item);
		}

		private void fill()
		{
			object current = GetRow()?.DataRow;

			filling = true;
			try
			{
				view.Rows.Clear();
				rowItems.Clear();
				if (list == null || view.Columns.Count == 0)
					return;

				foreach (object item in list)
				{
					if (RootTable.FilterCondition == null || RootTable.FilterCondition.Matches(item))
						rowItems.Add(item);
				}
				if (rowItems.Count == 0)
					return;

				foreach (GridEXColumn column in RootTable.Columns)
				{
					PropertyDescriptor property = GetItemProperty(rowItems[0], column.DataMember);
					column.Column.ValueType = property == null ? typeof(object) : Nullable.GetUnderlyingType(property.PropertyType) ?? property.PropertyType;
				}

				view.Rows.Add(rowItems.Count);
				for (int index = 0; index < rowItems.Count; index++)
				{
					foreach (GridEXColumn column in RootTable.Columns)
					{
						DataGridViewCell cell = view.Rows[index].Cells[column.Column.Index];
						PropertyDescriptor property = GetItemProperty(rowItems[index], column.DataMember);
						cell.Value = property == null ? null : property.GetValue(rowItems[index]);
						cell.ReadOnly = property == null || property.IsReadOnly;
					}
				}
			}
			finally
			{
				filling = false;
			}

			int position = current == null ? -1 : rowItems.IndexOf(current);
			if (position >= 0)
				MoveToRowIndex(position);
		}

		private void list_ListChanged(object sender, ListChangedEventArgs e)
		{
			if (!writing && !filling)
				fill();
		}

		/// <summary>
		/// Writes an edited cell to its item's property. A value the property does not take puts
		/// the item's value back in the cell.
		/// </summary>
		private void view_CellValueChanged(object sender, DataGridViewCellEventArgs e)
		{
			if (filling || e.RowIndex < 0 || e.RowIndex >= rowItems.Count)
				return;

			GridEXColumn column = RootTable.Columns.First(c => c.Column.Index == e.ColumnIndex);
			object item = rowItems[e.RowIndex];
			PropertyDescriptor property = GetItemProperty(item, column.DataMember);
			if (property == null || property.IsReadOnly)
				return;

			DataGridViewCell cell = view.Rows[e.RowIndex].Cells[e.ColumnIndex];
			writing = true;
			try
			{
				object value = cell.Value;
				if (value == null || value == DBNull.Value)
				{
					value = item is DataRowView ? DBNull.Value : null;
				}
				else
				{
					Type type = Nullable.GetUnderlyingType(property.PropertyType) ?? property.PropertyType;
					if (!type.IsInstanceOfType(value))
						value = Convert.ChangeType(value, type, CultureInfo.CurrentCulture);
				}
				property.SetValue(item, value);
			}
			catch (Exception)
			{
				filling = true;
				cell.Value = property.GetValue(item);
				filling = false;
				return;
			}
			finally
			{
				writing = false;
			}

			editedColumn = column;
		}

		private void view_CellEndEdit(object sender, DataGridViewCellEventArgs e)
		{
			GridEXColumn column = editedColumn;
			editedColumn = null;
			if (column != null)
				CellEdited?.Invoke(this, new ColumnActionEventArgs(column));
		}

		/// <summary>
		/// A row the user deletes is removed from the data source too; if the source refuses, the
		/// row stays.
		/// </summary>
		private void view_UserDeletingRow(object sender, DataGridViewRowCancelEventArgs e)
		{
			int index = e.Row.Index;
			if (index < 0 || index >= rowItems.Count)
				return;

			writing = true;
			try
			{
				object item = rowItems[index];
				if (item is DataRowView rowView)
					rowView.Delete();
				else
					list.Remove(item);
				rowItems.RemoveAt(index);
			}
			catch (Exception)
			{
				e.Cancel = true;
			}
			finally
			{
				writing = false;
			}
		}

		private void view_DataError(object sender, DataGridViewDataErrorEventArgs e)
		{
			// Text that does not parse to the column's type stays in the editor for correction.
			e.ThrowException = false;
		}
		#endregion

		#region Rows and selection
		/// <summary>
		/// Position of the current row; -1 when there is none.
		/// </summary>
		public int Row
		{
			get
			{
				int position = view.CurrentCellAddress.Y;
				return position >= 0 && position < rowItems.Count ? position : -1;
			}
		}

		public int RowCount
		{
			get { return rowItems.Count; }
		}

		/// <summary>
		/// The current row, or null when there is none.
		/// </summary>
		public GridEXRow GetRow()
		{
			int position = Row;
			return position < 0 ? null : new GridEXRow(RootTable, position, rowItems[position]);
		}

		public GridEXSelectedItemCollection SelectedItems { get; private set; }

		/// <summary>
		/// Makes the row at this position the current and only selected row.
		/// </summary>
		public bool MoveToRowIndex(int position)
		{
			DataGridViewColumn column = view.Columns.Cast<DataGridViewColumn>().Where(c => c.Visible).OrderBy(c => c.DisplayIndex).FirstOrDefault();
			if (position < 0 || position >= rowItems.Count || column == null)
				return false;

			view.CurrentCell = view.Rows[position].Cells[column.Index];
			view.ClearSelection();
			view.Rows[position].Selected = true;
			return true;
		}

		private void view_SelectionChanged(object sender, EventArgs e)
		{
			SelectionChanged?.Invoke(this, e);
		}

		private void view_CellDoubleClick(object sender, DataGridViewCellEventArgs e)
		{
			if (e.RowIndex >= 0 && e.RowIndex < rowItems.Count)
				RowDoubleClick?.Invoke(this, new RowActionEventArgs(new GridEXRow(RootTable, e.RowIndex, rowItems[e.RowIndex])));
		}
		#endregion

		#region ISupportInitialize
		public void BeginInit()
		{
		}

		public void EndInit()
		{
			applyStyles();
		}
		#endregion
	}
}
