// Stand-in for the third-party grouping grid library, which can't be had here: a small working replacement,
// written for this project from what its forms call. The control computes the rows to show (captions, records,
// summaries) from the bound DataTable and its descriptors, and shows them in a plain DataGridView.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using Syncfusion.Grouping;
using Syncfusion.Windows.Forms.Grid;

namespace Syncfusion.Windows.Forms.Grid.Grouping
{
	public class GridGroupingControl : UserControl, ISupportInitialize
	{
		readonly Label dropArea = new Label { Dock = DockStyle.Top, Height = 26, Visible = false, BorderStyle = BorderStyle.FixedSingle, TextAlign = ContentAlignment.MiddleLeft };
		DataTable dataSource;
		List<GridColumnDescriptor> shown = new List<GridColumnDescriptor>();
		bool pending, building;
		string draggedColumn;

		public GridGroupingControl()
		{
			TableDescriptor = new GridTableDescriptor(this);
			Table = new GridTable(this);
			TableControl = new DataGridView { Dock = DockStyle.Fill, AllowUserToDeleteRows = false, BackgroundColor = SystemColors.Window };
			Controls.Add(TableControl);
			// Under Mono, a BindingContext made later, when a combo cell first starts an edit, would end that edit.
			BindingContext = new BindingContext();
			Controls.Add(dropArea);
			TableDescriptor.GroupedColumns.ListChanged += (s, e) => Changed();
			TableControl.MouseDown += (s, e) =>
			{
				var hit = TableControl.HitTest(e.X, e.Y);
				draggedColumn = hit.Type == DataGridViewHitTestType.ColumnHeader ? TableControl.Columns[hit.ColumnIndex].Name : null;
			};
			TableControl.MouseUp += OnTableMouseUp;
			TableControl.CellClick += (s, e) =>
			{
				if (e.RowIndex >= 0 && TableControl.Rows[e.RowIndex].Tag is Group g)
				{
					if (!Table.Collapsed.Remove(g.Key))
						Table.Collapsed.Add(g.Key);
					Changed();
				}
			};
			TableControl.CellValueChanged += OnCellValueChanged;
			TableControl.CurrentCellChanged += (s, e) => BeginInvoke((Action)AddTypedRecord);
			TableControl.RowPostPaint += OnRowPostPaint;
		}

		public event GridTableCellStyleInfoEventHandler QueryCellStyleInfo;
		public event RecordChangedEventHandler SourceListRecordChanged;

		public GridTableDescriptor TableDescriptor { get; }
		public GridTable Table { get; }
		public GridEngine Engine { get; } = new GridEngine();
		public GridGroupOptions TopLevelGroupOptions { get; } = new GridGroupOptions();
		/// <summary>The DataGridView that shows the rows.</summary>
		public DataGridView TableControl { get; }
		public string VersionInfo { get; set; }

		public bool ShowGroupDropArea
		{
			get => dropArea.Visible;
			set => dropArea.Visible = value;
		}

		/// <summary>The DataTable shown; its DefaultView is the list the grid reads and adds records to.</summary>
		public object DataSource
		{
			get => dataSource;
			set
			{
				dataSource = (DataTable)value;
				TableDescriptor.Load(dataSource);
				dataSource.DefaultView.ListChanged += OnListChanged;
				Changed();
			}
		}

		void ISupportInitialize.BeginInit() { }
		void ISupportInitialize.EndInit() { }

		protected override void OnHandleCreated(EventArgs e)
		{
			base.OnHandleCreated(e);
			Changed();
		}

		/// <summary>Shows the rows anew once the current event is done.</summary>
		internal void Changed()
		{
			if (pending || !IsHandleCreated)
				return;
			pending = true;
			BeginInvoke((Action)Rebuild);
		}

		internal void Rebuild()
		{
			pending = false;
			if (dataSource == null)
				return;
			building = true;
			TableControl.Rows.Clear();
			TableControl.Columns.Clear();
			TableControl.AllowUserToAddRows = TableDescriptor.AllowNew;
			TableControl.ReadOnly = !TableDescriptor.AllowEdit;
			shown = TableDescriptor.VisibleColumns.Select(name => TableDescriptor.Columns[name]).ToList();
			foreach (var c in shown)
			{
				var style = c.Appearance.AnyRecordFieldCell;
				var column = style.CellType == GridCellTypeName.ComboBox
					? new DataGridViewComboBoxColumn
					{
						DisplayStyle = style.ShowButtons == GridShowButtons.Show ? DataGridViewComboBoxDisplayStyle.DropDownButton : DataGridViewComboBoxDisplayStyle.Nothing
					}
					: (DataGridViewColumn)new DataGridViewTextBoxColumn();
				(column as DataGridViewComboBoxColumn)?.Items.AddRange(((DataTable)style.DataSource).Rows.Cast<DataRow>().Select(r => r[style.DisplayMember]).ToArray());
				column.Name = c.Name;
				column.HeaderText = c.HeaderText;
				column.ReadOnly = c.ReadOnly;
				column.SortMode = DataGridViewColumnSortMode.NotSortable;
				column.DefaultCellStyle.BackColor = c.Appearance.AnyCell.BackColor;
				if (style.HorizontalAlignment == GridHorizontalAlignment.Left)
					column.DefaultCellStyle.Alignment = DataGridViewContentAlignment.MiddleLeft;
				TableControl.Columns.Add(column);
			}
			dropArea.Text = TableDescriptor.GroupedColumns.Count == 0 ? "Drag a column header here to group by that column."
				: "Grouped by: " + string.Join(" > ", TableDescriptor.GroupedColumns.Select(name => TableDescriptor.Columns[name].HeaderText));
			AddGroup(new Group(dataSource.TableName, null, "", 0), dataSource.DefaultView.Cast<DataRowView>().ToList());
			building = false;
		}

		/// <summary>Adds a group's rows: its caption, then its subgroups or records, then its summary rows.</summary>
		void AddGroup(Group group, List<DataRowView> records)
		{
			if (group.Level > 0 || TopLevelGroupOptions.ShowCaption)
			{
				var style = new GridTableCellStyleInfo
				{
					Text = (group.Level == 0 ? group.Name : TableDescriptor.Columns[group.Name].HeaderText + ": " + group.Category) + " - " + records.Count + " Items",
					TableCellIdentity = new GridTableCellStyleInfoIdentity { TableCellType = GridTableCellType.CaptionText, DisplayElement = new GridCaptionRow(group) }
				};
				QueryCellStyleInfo?.Invoke(this, new GridTableCellStyleInfoEventArgs(style));
				AddRow(group, false, style.Text);
				if (Table.Collapsed.Contains(group.Key))
					return;
			}
			if (group.Level < TableDescriptor.GroupedColumns.Count)
			{
				var by = TableDescriptor.Columns[TableDescriptor.GroupedColumns[group.Level]];
				foreach (var g in records.GroupBy(by.GetValue).OrderBy(g => g.Key.ToString()))
					AddGroup(new Group(by.Name, g.Key, group.Key + "/" + g.Key, group.Level + 1), g.ToList());
			}
			else
				foreach (var r in records)
					AddRow(new Record(r), true, shown.Select(c => Map(c, c.GetValue(r), true)).ToArray());
			foreach (var summaryRow in TableDescriptor.SummaryRows)
			{
				var values = new object[shown.Count];
				values[0] = summaryRow.Title;
				foreach (var c in summaryRow.SummaryColumns)
					values[shown.FindIndex(s => s.Name == c.DataMember)] = TableDescriptor.SummaryRows.SelectMany(s => s.SummaryColumns).First(s => s.Name == c.Name).GetText(records);
				AddRow(summaryRow, false, values).DefaultCellStyle.BackColor = Color.Lavender;
			}
		}

		/// <summary>A record row has the cells of its columns; other rows have text cells that can't be edited.</summary>
		DataGridViewRow AddRow(object tag, bool record, params object[] values)
		{
			var row = new DataGridViewRow { Tag = tag };
			Array.Resize(ref values, shown.Count);
			if (record)
				row.CreateCells(TableControl, values);
			else
				row.Cells.AddRange(values.Select(v => new DataGridViewTextBoxCell { Value = v }).ToArray());
			row.ReadOnly = !record;
			TableControl.Rows.Add(row);
			return row;
		}

		/// <summary>A combo box column stores the ValueMember of its list and shows the DisplayMember.</summary>
		static object Map(GridColumnDescriptor column, object value, bool toDisplay)
		{
			var style = column.Appearance.AnyRecordFieldCell;
			if (style.CellType != GridCellTypeName.ComboBox)
				return value;
			var from = toDisplay ? style.ValueMember : style.DisplayMember;
			var match = ((DataTable)style.DataSource).Rows.Cast<DataRow>().FirstOrDefault(r => Equals(r[from], value));
			return match == null ? value : match[toDisplay ? style.DisplayMember : style.ValueMember];
		}

		/// <summary>A column header released over the drop area groups the records by that column.</summary>
		void OnTableMouseUp(object sender, MouseEventArgs e)
		{
			var name = draggedColumn;
			draggedColumn = null;
			if (name != null && dropArea.Visible && dropArea.ClientRectangle.Contains(dropArea.PointToClient(TableControl.PointToScreen(e.Location)))
				&& !TableDescriptor.GroupedColumns.Contains(name))
				TableDescriptor.GroupedColumns.Add(name);
		}

		/// <summary>An edited record cell is written into its DataRow.</summary>
		void OnCellValueChanged(object sender, DataGridViewCellEventArgs e)
		{
			if (building || e.RowIndex < 0 || !(TableControl.Rows[e.RowIndex].Tag is Record record))
				return;
			var row = ((DataRowView)record.GetData()).Row;
			var name = TableControl.Columns[e.ColumnIndex].Name;
			var value = Map(TableDescriptor.Columns[name], TableControl[e.ColumnIndex, e.RowIndex].Value ?? DBNull.Value, false);
			if (!Equals(row[name], value))
				row[name] = value;
		}

		/// <summary>A row typed into the new-record row becomes a record of the DataView once the user has left it
		/// (checked after the move is done, as Mono's grid passes through the next row on its way).</summary>
		void AddTypedRecord()
		{
			var row = TableControl.Rows.Cast<DataGridViewRow>().FirstOrDefault(r => r.Tag == null && !r.IsNewRow && r.Index != TableControl.CurrentCellAddress.Y);
			if (building || row == null)
				return;
			var added = dataSource.DefaultView.AddNew();
			row.Tag = new Record(added);
			foreach (DataGridViewCell cell in row.Cells)
				if (!cell.OwningColumn.ReadOnly && cell.Value != null)
					added[cell.OwningColumn.Name] = Map(TableDescriptor.Columns[cell.OwningColumn.Name], cell.Value, false);
			added.EndEdit();
		}

		void OnListChanged(object sender, ListChangedEventArgs e)
		{
			if (e.ListChangedType == ListChangedType.ItemAdded && dataSource.DefaultView[e.NewIndex].IsNew)
				SourceListRecordChanged?.Invoke(this, new RecordChangedEventArgs(RecordChangedType.AddNew, new Record(dataSource.DefaultView[e.NewIndex])));
			Changed();
		}

		/// <summary>A caption is drawn across its row, indented by its level, with + when collapsed and - when expanded.</summary>
		void OnRowPostPaint(object sender, DataGridViewRowPostPaintEventArgs e)
		{
			var row = TableControl.Rows[e.RowIndex];
			if (!(row.Tag is Group g))
				return;
			var x = e.RowBounds.X + (TableControl.RowHeadersVisible ? TableControl.RowHeadersWidth : 0);
			var bounds = new Rectangle(x, e.RowBounds.Y, e.RowBounds.Right - x, e.RowBounds.Height - 1);
			e.Graphics.FillRectangle(SystemBrushes.Control, bounds);
			TextRenderer.DrawText(e.Graphics, (Table.Collapsed.Contains(g.Key) ? "+ " : "- ") + row.Cells[0].Value, TableControl.Font,
				new Point(bounds.X + 2 + 16 * g.Level, bounds.Y + 4), SystemColors.ControlText);
		}
	}
}
