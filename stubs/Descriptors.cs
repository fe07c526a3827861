// Stand-in for the third-party grouping grid library, which can't be had here: a small working replacement,
// written for this project from what its forms call. This file holds the descriptors and event types.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Linq;
using Syncfusion.Grouping;
using Syncfusion.Windows.Forms.Grid;

namespace Syncfusion.Grouping
{
	public enum SummaryType { DoubleAggregate }
	public enum RecordChangedType { AddNew }
	public enum RelationKind { LookupTable }

	public delegate void RecordChangedEventHandler(object sender, RecordChangedEventArgs e);

	public class RecordChangedEventArgs : EventArgs
	{
		public RecordChangedEventArgs(RecordChangedType action, Record record) { Action = action; Record = record; }
		public RecordChangedType Action { get; }
		public Record Record { get; }
	}

	/// <summary>A record of the bound list; GetData gives its DataRowView.</summary>
	public class Record
	{
		readonly DataRowView data;
		internal Record(DataRowView data) { this.data = data; }
		public object GetData() => data;
	}

	/// <summary>The table (Category null) or a group of its records that share Category in column Name.</summary>
	public class Group
	{
		internal Group(string name, object category, string key, int level) { Name = name; Category = category; Key = key; Level = level; }
		public string Name { get; }
		public object Category { get; }
		internal string Key { get; }
		internal int Level { get; }
	}
}

namespace Syncfusion.GridExcelConverter
{
	public enum ConverterOptions { Default }
}

namespace Syncfusion.Windows.Forms.Grid
{
	public static class GridCellTypeName { public const string ComboBox = "ComboBox"; }
	public enum GridShowButtons { Show = 1 }
	public enum GridHorizontalAlignment { Left = 1 }
	/// <summary>Exclusive: only the entries of the list can be chosen, as in a DataGridViewComboBoxColumn.</summary>
	public enum GridDropDownStyle { Exclusive = 1 }

	public class GridStyleInfo
	{
		public string CellType { get; set; }
		public object DataSource { get; set; }
		public string DisplayMember { get; set; }
		public string ValueMember { get; set; }
		public GridShowButtons ShowButtons { get; set; }
		public GridHorizontalAlignment HorizontalAlignment { get; set; }
		public GridDropDownStyle DropDownStyle { get; set; }
		public Color BackColor { get; set; }
	}
}

namespace Syncfusion.Windows.Forms.Grid.Grouping
{
	public class GridTableCellAppearance
	{
		public GridStyleInfo AnyCell { get; } = new GridStyleInfo();
		public GridStyleInfo AnyRecordFieldCell { get; } = new GridStyleInfo();
		public GridStyleInfo AlternateRecordFieldCell { get; } = new GridStyleInfo();
	}

	public class GridGroupOptions
	{
		public bool ShowCaption { get; set; }
	}

	public class GridEngine
	{
		/// <summary>Lists by name; a relation's ChildTableName looks its table up here.</summary>
		public Dictionary<string, object> SourceListSet { get; } = new Dictionary<string, object>();
	}

	public class GridTableDescriptor
	{
		internal readonly GridGroupingControl Grid;

		internal GridTableDescriptor(GridGroupingControl grid = null)
		{
			Grid = grid;
			VisibleColumns = new GridVisibleColumnDescriptorCollection(this);
			Relations = new GridRelationDescriptorCollection(this);
		}

		public GridColumnDescriptorCollection Columns { get; } = new GridColumnDescriptorCollection();
		/// <summary>The names of the columns the grid shows, in order.</summary>
		public GridVisibleColumnDescriptorCollection VisibleColumns { get; }
		public List<GridSummaryRowDescriptor> SummaryRows { get; } = new List<GridSummaryRowDescriptor>();
		public GridRelationDescriptorCollection Relations { get; }
		/// <summary>The columns the records are grouped by, outermost first; a header dropped on the drop area is added.</summary>
		public BindingList<string> GroupedColumns { get; } = new BindingList<string>();
		public List<string> SortedColumns { get; } = new List<string>();
		public bool AllowEdit { get; set; } = true;
		public bool AllowNew { get; set; } = true;
		public GridTableCellAppearance Appearance { get; } = new GridTableCellAppearance();

		internal void Load(DataTable table)
		{
			Columns.Clear();
			foreach (DataColumn c in table.Columns)
				Columns.Add(new GridColumnDescriptor(c.ColumnName) { ReadOnly = c.ReadOnly });
			VisibleColumns.LoadDefault();
		}
	}

	public class GridColumnDescriptor
	{
		internal bool ReadOnly;
		/// <summary>Set on a lookup column: gives the value it shows for a record.</summary>
		internal Func<DataRowView, object> Lookup;

		internal GridColumnDescriptor(string name) { Name = name; HeaderText = name; }
		public string Name { get; }
		public string HeaderText { get; set; }
		public GridTableCellAppearance Appearance { get; } = new GridTableCellAppearance();

		internal object GetValue(DataRowView record) => Lookup != null ? Lookup(record) : record[Name];
	}

	public class GridColumnDescriptorCollection : KeyedCollection<string, GridColumnDescriptor>
	{
		protected override string GetKeyForItem(GridColumnDescriptor column) => column.Name;
	}

	public class GridVisibleColumnDescriptorCollection : List<string>
	{
		readonly GridTableDescriptor owner;
		internal GridVisibleColumnDescriptorCollection(GridTableDescriptor owner) { this.owner = owner; }

		/// <summary>Shows every column of the table descriptor.</summary>
		public void LoadDefault()
		{
			Clear();
			AddRange(owner.Columns.Select(c => c.Name));
		}
	}

	public class GridSummaryRowDescriptor
	{
		public GridSummaryRowDescriptor(string name) { }
		public string Title { get; set; }
		public List<GridSummaryColumnDescriptor> SummaryColumns { get; } = new List<GridSummaryColumnDescriptor>();
	}

	public class GridSummaryColumnDescriptor
	{
		/// <summary>DoubleAggregate, the one summary type: values parsed as numbers.</summary>
		public GridSummaryColumnDescriptor(string name, SummaryType summaryType, string dataMember, string format)
		{
			Name = name; DataMember = dataMember; Format = format;
		}
		/// <summary>Summaries are resolved by name: the first summary column with a name computes it for every row.</summary>
		internal string Name { get; }
		public string DataMember { get; }
		/// <summary>Each "{Sum:fmt}" or "{Average:fmt}" is replaced by that value, formatted by fmt.</summary>
		public string Format { get; }

		internal string GetText(IEnumerable<DataRowView> records)
		{
			var numbers = records.Select(r => double.TryParse(r[DataMember].ToString(), out var d) ? (double?)d : null).Where(d => d != null).ToList();
			var values = new Dictionary<string, double?> { { "Sum", numbers.Sum() }, { "Average", numbers.Average() } };
			return System.Text.RegularExpressions.Regex.Replace(Format, @"\{(\w+)(:[^}]*)?\}", m => string.Format("{0" + m.Groups[2].Value + "}", values[m.Groups[1].Value]));
		}
	}

	public class GridRelationDescriptor
	{
		public string Name { get; set; }
		public RelationKind RelationKind { get; set; }
		public string ChildTableName { get; set; }
		/// <summary>Parent column name to child column name.</summary>
		public Dictionary<string, string> RelationKeys { get; } = new Dictionary<string, string>();
		public GridTableDescriptor ChildTableDescriptor { get; } = new GridTableDescriptor();
	}

	public class GridRelationDescriptorCollection : Collection<GridRelationDescriptor>
	{
		readonly GridTableDescriptor owner;
		internal GridRelationDescriptorCollection(GridTableDescriptor owner) { this.owner = owner; }

		/// <summary>A lookup relation adds the column "relation_child" for each visible child column: it shows
		/// that column of the child row whose keys equal the record's.</summary>
		protected override void InsertItem(int index, GridRelationDescriptor relation)
		{
			base.InsertItem(index, relation);
			if (relation.RelationKind != RelationKind.LookupTable)
				return;
			foreach (string childColumn in relation.ChildTableDescriptor.VisibleColumns)
				owner.Columns.Add(new GridColumnDescriptor(relation.Name + "_" + childColumn)
				{
					ReadOnly = true,
					Lookup = record =>
					{
						var child = ((DataView)owner.Grid.Engine.SourceListSet[relation.ChildTableName]).Cast<DataRowView>()
							.FirstOrDefault(c => relation.RelationKeys.All(k => Equals(record[k.Key], c[k.Value])));
						return child == null ? DBNull.Value : child[childColumn];
					}
				});
		}
	}

	public enum GridTableCellType { CaptionText }

	public class GridCaptionRow
	{
		internal GridCaptionRow(Group parentGroup) { ParentGroup = parentGroup; }
		public Group ParentGroup { get; }
	}

	public class GridTableCellStyleInfoIdentity
	{
		public GridTableCellType TableCellType { get; internal set; }
		public object DisplayElement { get; internal set; }
	}

	public class GridTableCellStyleInfo
	{
		public string Text { get; set; }
		public GridTableCellStyleInfoIdentity TableCellIdentity { get; internal set; }
	}

	public delegate void GridTableCellStyleInfoEventHandler(object sender, GridTableCellStyleInfoEventArgs e);

	public class GridTableCellStyleInfoEventArgs : EventArgs
	{
		internal GridTableCellStyleInfoEventArgs(GridTableCellStyleInfo style) { Style = style; }
		public GridTableCellStyleInfo Style { get; }
	}

	public class GridTable
	{
		readonly GridGroupingControl grid;
		internal readonly HashSet<string> Collapsed = new HashSet<string>();
		internal GridTable(GridGroupingControl grid) { this.grid = grid; }

		public void ExpandAllGroups()
		{
			Collapsed.Clear();
			grid.Rebuild();
		}
	}
}
