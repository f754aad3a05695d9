// Stand-in for the Infragistics grid control (stubs/Infragistics): a small working replacement on DataGridView, written from the calls in src/.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data;
using System.Windows.Forms;
using Infragistics.Shared;

namespace Infragistics.Win.UltraWinGrid
{
	public enum AllowAddNew
	{
		Default, Yes, No
	}

	public enum RowSizing
	{
		Default, Fixed, Free, AutoFixed, AutoFree
	}

	public enum Activation
	{
		AllowEdit, ActivateOnly, NoEdit, Disabled
	}

	public enum CellClickAction
	{
		Default, Edit, RowSelect, CellSelect
	}

	public delegate void InitializeLayoutEventHandler(object sender, InitializeLayoutEventArgs e);

	public class InitializeLayoutEventArgs : EventArgs
	{
		public InitializeLayoutEventArgs(UltraGridLayout layout)
		{
			Layout = layout;
		}

		public UltraGridLayout Layout { get; private set; }
	}

	/// <summary>
	/// Shows band 0 of its DataSource (a DataTable, or a DataSet's first table) in a DataGridView
	/// docked as its first child. Rows, cells and values live in the stand-in's own objects and the
	/// bound DataRows, so they can be read from any thread; the DataGridView only shows them.
	/// </summary>
	public class UltraGrid : Control
	{
		private readonly GridView view = new GridView();
		private object dataSource;
		private bool pushing;

		public UltraGrid()
		{
			DisplayLayout = new UltraGridLayout(this);
			Rows = new List<UltraGridRow>().AsReadOnly();
			Selected = new UltraGridSelected(this);
			view.Dock = DockStyle.Fill;
			view.AllowUserToAddRows = false;
			view.AllowUserToDeleteRows = false;
			view.CurrentCellDirtyStateChanged += OnViewTick;
			view.CellContentClick += OnViewTick;
			view.CellValueChanged += OnViewValueChanged;
			Controls.Add(view);
		}

		public event InitializeLayoutEventHandler InitializeLayout;

		public UltraGridLayout DisplayLayout { get; private set; }

		/// <summary>The rows of the last bind; a new list each bind, so it can be enumerated from any thread.</summary>
		public ReadOnlyCollection<UltraGridRow> Rows { get; private set; }

		public UltraGridSelected Selected { get; private set; }

		/// <summary>Setting it binds, every time, even to the same object.</summary>
		public object DataSource
		{
			get { return dataSource; }
			set { dataSource = value; DataBind(); }
		}

		/// <summary>Builds band 0 afresh from the table, raises InitializeLayout, then shows the rows.</summary>
		public void DataBind()
		{
			DataTable table = dataSource as DataTable;
			DataSet set = dataSource as DataSet;
			if (table == null && set != null && set.Tables.Count > 0)
			{
				table = set.Tables[0];
			}
			pushing = true;
			view.EndEdit();
			// Mono throws clearing the columns while rows and a current cell remain.
			view.CurrentCell = null;
			view.Rows.Clear();
			view.Columns.Clear();
			pushing = false;
			UltraGridBand band = DisplayLayout.Bands[0];
			band.Groups.Clear();
			band.Columns.List.Clear();
			List<UltraGridRow> rows = new List<UltraGridRow>();
			if (table != null)
			{
				foreach (DataColumn dc in table.Columns)
				{
					band.Columns.List.Add(new UltraGridColumn(band, dc.ColumnName, dc));
				}
				foreach (DataRow dr in table.Rows)
				{
					if (dr.RowState != DataRowState.Deleted)
					{
						rows.Add(new UltraGridRow(this, dr, rows.Count));
					}
				}
			}
			Rows = rows.AsReadOnly();
			InitializeLayout?.Invoke(this, new InitializeLayoutEventArgs(DisplayLayout));
			pushing = true;
			try
			{
				foreach (UltraGridColumn col in band.DisplayOrder())
				{
					DataGridViewColumn vc = col.DataType == typeof(bool) ? (DataGridViewColumn)new DataGridViewCheckBoxColumn() : new DataGridViewTextBoxColumn();
					vc.Name = col.Key;
					vc.Tag = col;
					vc.ValueType = col.DataType;
					vc.SortMode = DataGridViewColumnSortMode.NotSortable;
					view.Columns.Add(vc);
					col.ViewColumn = vc;
					col.Apply();
				}
				foreach (UltraGridRow row in rows)
				{
					object[] values = new object[view.Columns.Count];
					for (int i = 0; i < values.Length; i++)
					{
						values[i] = ToView(row.GetValue((UltraGridColumn)view.Columns[i].Tag));
					}
					view.Rows.Add(values);
				}
				ApplyLayout();
				view.ClearSelection();
			}
			finally
			{
				pushing = false;
			}
		}

		private void ApplyLayout()
		{
			UltraGridLayout layout = DisplayLayout;
			UltraGridOverride o = layout.Override;
			view.AutoSizeColumnsMode = layout.AutoFitColumns ? DataGridViewAutoSizeColumnsMode.Fill : DataGridViewAutoSizeColumnsMode.None;
			if (!layout.Appearance.BackColor.IsEmpty)
			{
				view.BackgroundColor = layout.Appearance.BackColor;
			}
			if (!o.RowAlternateAppearance.BackColor.IsEmpty)
			{
				view.AlternatingRowsDefaultCellStyle.BackColor = o.RowAlternateAppearance.BackColor;
			}
			view.CellBorderStyle = o.BorderStyleCell != UIElementBorderStyle.None ? DataGridViewCellBorderStyle.Single
				: o.BorderStyleRow == UIElementBorderStyle.None ? DataGridViewCellBorderStyle.None : DataGridViewCellBorderStyle.SingleHorizontal;
			view.RowHeadersBorderStyle = o.BorderStyleRowSelector == UIElementBorderStyle.None ? DataGridViewHeaderBorderStyle.None : DataGridViewHeaderBorderStyle.Raised;
			view.AllowUserToResizeRows = o.RowSizing != RowSizing.Fixed && o.RowSizing != RowSizing.AutoFixed;
			view.AutoSizeRowsMode = o.RowSizing == RowSizing.AutoFixed || o.RowSizing == RowSizing.AutoFree ? DataGridViewAutoSizeRowsMode.AllCells : DataGridViewAutoSizeRowsMode.None;
			view.RowHeadersVisible = o.RowSelectors != DefaultableBoolean.False;
			view.SelectionMode = o.CellClickAction == CellClickAction.CellSelect ? DataGridViewSelectionMode.CellSelect : DataGridViewSelectionMode.FullRowSelect;
			view.EditMode = o.CellClickAction == CellClickAction.Edit ? DataGridViewEditMode.EditOnEnter : DataGridViewEditMode.EditOnKeystrokeOrF2;
		}

		/// <summary>Runs the action on the view's thread: at once there, posted from elsewhere.</summary>
		internal void OnViewThread(Action action)
		{
			if (!view.InvokeRequired)
			{
				action();
			}
			else if (view.IsHandleCreated)
			{
				view.BeginInvoke(action);
			}
		}

		/// <summary>Shows in the view a value written by code.</summary>
		internal void ShowValue(UltraGridRow row, UltraGridColumn col)
		{
			OnViewThread(() =>
			{
				DataGridViewColumn vc = col.ViewColumn;
				if (vc == null || vc.DataGridView != view || row.Index >= Rows.Count || Rows[row.Index] != row)
				{
					return;
				}
				pushing = true;
				try
				{
					DataGridViewCell cell = view.Rows[row.Index].Cells[vc.Index];
					if (cell == view.CurrentCell && view.IsCurrentCellInEditMode)
					{
						// Ends the edit first, or leaving the cell would later commit the old value.
						view.EndEdit();
					}
					cell.Value = ToView(row.GetValue(col));
				}
				finally
				{
					pushing = false;
				}
			});
		}

		internal ReadOnlyCollection<UltraGridRow> SelectedRows()
		{
			List<UltraGridRow> list = new List<UltraGridRow>();
			foreach (DataGridViewRow r in view.SelectedRows)
			{
				if (r.Index >= 0 && r.Index < Rows.Count)
				{
					list.Add(Rows[r.Index]);
				}
			}
			list.Sort((a, b) => a.Index - b.Index);
			return list.AsReadOnly();
		}

		private static object ToView(object value)
		{
			return value == DBNull.Value ? null : value;
		}

		private void OnViewTick(object sender, EventArgs e)
		{
			// A tick is committed at once, so Value sees it without the user leaving the cell. Mono
			// toggles a check box cell on click or space without marking it dirty; it raises
			// CellContentClick for both, so that is watched as well as the dirty state.
			if (view.IsCurrentCellInEditMode && view.CurrentCell is DataGridViewCheckBoxCell)
			{
				view.CommitEdit(DataGridViewDataErrorContexts.Commit);
			}
		}

		private void OnViewValueChanged(object sender, DataGridViewCellEventArgs e)
		{
			UltraGridColumn col = e.ColumnIndex >= 0 ? view.Columns[e.ColumnIndex].Tag as UltraGridColumn : null;
			if (!pushing && col != null && e.RowIndex >= 0 && e.RowIndex < Rows.Count)
			{
				Rows[e.RowIndex].SetValue(col, view.Rows[e.RowIndex].Cells[e.ColumnIndex].Value);
			}
		}

		/// <summary>A DataGridView that drops the selection it makes by itself when it is shown or entered.</summary>
		private class GridView : DataGridView
		{
			protected override void OnVisibleChanged(EventArgs e)
			{
				base.OnVisibleChanged(e);
				ClearSelection();
			}

			protected override void OnEnter(EventArgs e)
			{
				base.OnEnter(e);
				ClearSelection();
			}
		}
	}

	public class UltraGridLayout
	{
		internal UltraGridLayout(UltraGrid grid)
		{
			Grid = grid;
			Bands = new List<UltraGridBand> { new UltraGridBand(this) }.AsReadOnly();
		}

		internal UltraGrid Grid { get; private set; }

		/// <summary>Band 0 only.</summary>
		public ReadOnlyCollection<UltraGridBand> Bands { get; private set; }
		public bool AutoFitColumns { get; set; }
		public Appearance Appearance { get; } = new Appearance();
		public UltraGridOverride Override { get; } = new UltraGridOverride();
	}

	/// <summary>Settings for the whole grid, applied on each bind where DataGridView has the like.</summary>
	public class UltraGridOverride
	{
		public UIElementBorderStyle BorderStyleRow { get; set; }
		public UIElementBorderStyle BorderStyleCell { get; set; }
		public UIElementBorderStyle BorderStyleRowSelector { get; set; }
		public Appearance RowAlternateAppearance { get; } = new Appearance();

		/// <summary>Kept only: the user can never add rows.</summary>
		public AllowAddNew AllowAddNew { get; set; }

		/// <summary>Kept only: the user can never delete rows.</summary>
		public DefaultableBoolean AllowDelete { get; set; }

		public RowSizing RowSizing { get; set; }
		public DefaultableBoolean RowSelectors { get; set; }
		public CellClickAction CellClickAction { get; set; }
	}

	public class UltraGridBand
	{
		internal UltraGridBand(UltraGridLayout layout)
		{
			Layout = layout;
			Columns = new ColumnsCollection(this);
		}

		internal UltraGridLayout Layout { get; private set; }

		public ColumnsCollection Columns { get; private set; }
		public GroupsCollection Groups { get; } = new GroupsCollection();

		/// <summary>Columns in the order of their groups, then those in no group.</summary>
		internal List<UltraGridColumn> DisplayOrder()
		{
			List<UltraGridColumn> order = new List<UltraGridColumn>();
			foreach (UltraGridGroup g in Groups)
			{
				order.AddRange(g.Columns.FindAll(c => Columns.List.Contains(c) && !order.Contains(c)));
			}
			order.AddRange(Columns.List.FindAll(c => !order.Contains(c)));
			return order;
		}
	}

	public class ColumnsCollection : KeyedItemCollection<UltraGridColumn>
	{
		internal ColumnsCollection(UltraGridBand band)
		{
			Band = band;
		}

		public UltraGridBand Band { get; private set; }
		public bool Contains(string key) => Exists(key);

		/// <summary>Adds an unbound column, whose values each row keeps itself.</summary>
		public UltraGridColumn Insert(int index, string key)
		{
			UltraGridColumn col = new UltraGridColumn(Band, key, null);
			List.Insert(index, col);
			return col;
		}

		public void ClearUnbound()
		{
			List.RemoveAll(c => c.DataColumn == null);
		}
	}

	public class UltraGridHeader
	{
		private string caption;
		private readonly Action changed;

		internal UltraGridHeader(string caption, Action changed)
		{
			this.caption = caption;
			this.changed = changed;
		}

		public string Caption
		{
			get { return caption; }
			set { caption = value; changed?.Invoke(); }
		}
	}

	public class UltraGridColumn : KeyedItem
	{
		private bool hidden;
		private int width;
		private string format;
		private Activation cellActivation;

		internal UltraGridColumn(UltraGridBand band, string key, DataColumn dataColumn)
		{
			Band = band;
			Key = key;
			DataColumn = dataColumn;
			DataType = dataColumn != null ? dataColumn.DataType : typeof(string);
			Header = new UltraGridHeader(key, Apply);
			CellAppearance.Changed = Apply;
		}

		internal UltraGridBand Band { get; private set; }

		internal DataColumn DataColumn { get; private set; }

		internal DataGridViewColumn ViewColumn { get; set; }

		public UltraGridHeader Header { get; private set; }
		public Appearance CellAppearance { get; } = new Appearance();

		/// <summary>Read when the grid shows the band: bool makes a checkbox column.</summary>
		public Type DataType { get; set; }

		/// <summary>The value an unbound cell has until it is written.</summary>
		public object DefaultCellValue { get; set; }

		public bool Hidden
		{
			get { return hidden; }
			set { hidden = value; Apply(); }
		}

		public int Width
		{
			get { return width; }
			set { width = value; Apply(); }
		}

		public string Format
		{
			get { return format; }
			set { format = value; Apply(); }
		}

		public Activation CellActivation
		{
			get { return cellActivation; }
			set { cellActivation = value; Apply(); }
		}

		/// <summary>Puts the settings on the DataGridView column, once the column is shown.</summary>
		internal void Apply()
		{
			DataGridViewColumn vc = ViewColumn;
			if (vc == null)
			{
				return;
			}
			Band.Layout.Grid.OnViewThread(() =>
			{
				vc.Visible = !hidden;
				vc.HeaderText = Header.Caption;
				if (width > 0)
				{
					vc.Width = width;
					vc.FillWeight = width;
				}
				vc.DefaultCellStyle.Format = format ?? "";
				HAlign a = CellAppearance.TextHAlign;
				vc.DefaultCellStyle.Alignment = a == HAlign.Left ? DataGridViewContentAlignment.MiddleLeft
					: a == HAlign.Center ? DataGridViewContentAlignment.MiddleCenter
					: a == HAlign.Right ? DataGridViewContentAlignment.MiddleRight : DataGridViewContentAlignment.NotSet;
				vc.ReadOnly = cellActivation != Activation.AllowEdit;
			});
		}
	}

	public class GroupsCollection : KeyedItemCollection<UltraGridGroup>
	{
		public UltraGridGroup Add(string key)
		{
			UltraGridGroup g = new UltraGridGroup(key);
			List.Add(g);
			return g;
		}

		public void Clear()
		{
			List.Clear();
		}
	}

	/// <summary>Orders the columns it holds; its caption is kept but not shown.</summary>
	public class UltraGridGroup : KeyedItem
	{
		internal UltraGridGroup(string key)
		{
			Key = key;
			Header = new UltraGridHeader(key, null);
		}

		public UltraGridHeader Header { get; private set; }
		public List<UltraGridColumn> Columns { get; } = new List<UltraGridColumn>();
	}

	public class UltraGridRow
	{
		private readonly UltraGrid grid;
		private readonly DataRow dataRow;
		private readonly Dictionary<UltraGridColumn, object> unbound = new Dictionary<UltraGridColumn, object>();

		internal UltraGridRow(UltraGrid grid, DataRow dataRow, int index)
		{
			this.grid = grid;
			this.dataRow = dataRow;
			Index = index;
		}

		public int Index { get; private set; }

		/// <summary>One cell per column of the band, in the band's column order.</summary>
		public CellsCollection Cells => new CellsCollection(this, grid.DisplayLayout.Bands[0].Columns.List.ToArray());

		internal object GetValue(UltraGridColumn col)
		{
			if (col.DataColumn != null)
			{
				return dataRow[col.DataColumn];
			}
			lock (unbound)
			{
				object value;
				return unbound.TryGetValue(col, out value) ? value : col.DefaultCellValue;
			}
		}

		internal void SetValue(UltraGridColumn col, object value)
		{
			if (col.DataColumn != null)
			{
				dataRow[col.DataColumn] = value ?? DBNull.Value;
				return;
			}
			lock (unbound)
			{
				unbound[col] = value;
			}
		}

		internal void WriteValue(UltraGridColumn col, object value)
		{
			SetValue(col, value);
			grid.ShowValue(this, col);
		}
	}

	public class CellsCollection : KeyedItemCollection<UltraGridCell>
	{
		internal CellsCollection(UltraGridRow row, UltraGridColumn[] columns)
		{
			List.AddRange(Array.ConvertAll(columns, c => new UltraGridCell(row, c)));
		}
	}

	public class UltraGridCell : KeyedItem
	{
		internal UltraGridCell(UltraGridRow row, UltraGridColumn column)
		{
			Row = row;
			Column = column;
			Key = column.Key;
		}

		public UltraGridRow Row { get; private set; }
		public UltraGridColumn Column { get; private set; }

		/// <summary>The bound field, or the row's own value for an unbound column.</summary>
		public object Value
		{
			get { return Row.GetValue(Column); }
			set { Row.WriteValue(Column, value); }
		}

		/// <summary>The value as shown: the column's Format applied; "" for null.</summary>
		public string Text
		{
			get
			{
				object v = Value;
				IFormattable f = v as IFormattable;
				return v == null || v == DBNull.Value ? "" : f != null && !string.IsNullOrEmpty(Column.Format) ? f.ToString(Column.Format, null) : v.ToString();
			}
		}
	}

	public class UltraGridSelected
	{
		private readonly UltraGrid grid;

		internal UltraGridSelected(UltraGrid grid)
		{
			this.grid = grid;
		}

		/// <summary>The rows selected in the DataGridView, in row order.</summary>
		public ReadOnlyCollection<UltraGridRow> Rows => grid.SelectedRows();
	}
}
