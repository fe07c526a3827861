/*
 * Shows a grouping grid bound to an in-memory table of states with country codes, population and
 * expense. On load, the Country column becomes a combo box that stores codes and shows
 * descriptions from a lookup table, and four summary rows are added. When the grid is grouped, the
 * caption handler passes each group caption through ReplaceCodeWithDesc, so a grouped combo column
 * shows descriptions instead of codes. The source-list handler clears the ID of any record being
 * added, briefly lifting the column's read-only flag. The button expands all groups, exports the
 * grid to an .xls file and can open it.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using System.Data;
using System.Collections;
using GroupingGrid;
using Syncfusion.Windows.Forms.Grid.Grouping;
using Syncfusion.Windows.Forms.Grid;
using System.Drawing.Printing;
using Syncfusion.Grouping;

namespace GGC_SummaryRow_Custom
{
	public class Form1 : System.Windows.Forms.Form
	{
		private Syncfusion.Windows.Forms.Grid.Grouping.GridGroupingControl gridGroupingControl1;
		private System.Windows.Forms.Button button1;
		private System.ComponentModel.Container components = null;
		private System.Collections.Hashtable NewAddedRecordID = new System.Collections.Hashtable() ;

		public Form1()
		{
			InitializeComponent();
		}
		
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if (components != null) 
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		private void InitializeComponent()
		{
			this.gridGroupingControl1 = new Syncfusion.Windows.Forms.Grid.Grouping.GridGroupingControl();
			this.button1 = new System.Windows.Forms.Button();
			((System.ComponentModel.ISupportInitialize)(this.gridGroupingControl1)).BeginInit();
			this.SuspendLayout();
			// 
			// gridGroupingControl1
			// 
			this.gridGroupingControl1.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
				| System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right)));
			this.gridGroupingControl1.BackColor = System.Drawing.SystemColors.Window;
			this.gridGroupingControl1.Location = new System.Drawing.Point(0, 32);
			this.gridGroupingControl1.Name = "gridGroupingControl1";
			this.gridGroupingControl1.Size = new System.Drawing.Size(584, 352);
			this.gridGroupingControl1.TabIndex = 0;
			this.gridGroupingControl1.Text = "gridGroupingControl1";
			this.gridGroupingControl1.TopLevelGroupOptions.ShowCaption = true;
			this.gridGroupingControl1.VersionInfo = "4.201.0.37";
			this.gridGroupingControl1.QueryCellStyleInfo += new Syncfusion.Windows.Forms.Grid.Grouping.GridTableCellStyleInfoEventHandler(this.gridGroupingControl1_QueryCellStyleInfo);
			this.gridGroupingControl1.SourceListRecordChanged += new Syncfusion.Grouping.RecordChangedEventHandler(this.gridGroupingControl1_SourceListRecordChanged);
			// 
			// button1
			// 
			this.button1.Anchor = (System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right);
			this.button1.Location = new System.Drawing.Point(456, 392);
			this.button1.Name = "button1";
			this.button1.Size = new System.Drawing.Size(112, 24);
			this.button1.TabIndex = 1;
			this.button1.Text = "Export to Excel";
			this.button1.Click += new System.EventHandler(this.button1_Click);
			// 
			// Form1
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.ClientSize = new System.Drawing.Size(584, 422);
			this.Controls.Add(this.button1);
			this.Controls.Add(this.gridGroupingControl1);
			this.Name = "Form1";
			this.Text = "GGC_SummaryRow_Custom...";
			this.Load += new System.EventHandler(this.Form1_Load);
			((System.ComponentModel.ISupportInitialize)(this.gridGroupingControl1)).EndInit();
			this.ResumeLayout(false);

		}
		
		[STAThread]
		static void Main()
		{
			Application.Run(new Form1());
		}

		private void Form1_Load(object sender, System.EventArgs e)
		{		
			// The data source is bound first because the table descriptor's columns, looked up
			// below by index and by name, come from the bound table's schema.
			this.gridGroupingControl1.DataSource = GetTable();
			this.gridGroupingControl1.ShowGroupDropArea = true;

			// Index 0 is the auto-increment ID column, since GetTable adds it first.
			this.gridGroupingControl1.TableDescriptor.Columns[0].HeaderText = "Identity";

			DataTable dtCountry = GetCountryTable();
			// Set a Combobox for Country column.

			string ColumnName = "Country";

			GridTableDescriptor tableDescriptor = this.gridGroupingControl1.TableDescriptor;
			tableDescriptor.Columns[ColumnName].HeaderText = "Contry Name";
			// Each record cell stores a code from the lookup table's "code" column and shows the
			// matching "description". The Exclusive drop-down style limits input to the listed
			// entries.
			tableDescriptor.Columns[ColumnName].Appearance.AnyRecordFieldCell.CellType = GridCellTypeName.ComboBox;
			tableDescriptor.Columns[ColumnName].Appearance.AnyRecordFieldCell.DataSource = dtCountry;
			tableDescriptor.Columns[ColumnName].Appearance.AnyRecordFieldCell.DisplayMember = "description";
			tableDescriptor.Columns[ColumnName].Appearance.AnyRecordFieldCell.ValueMember = "code";
			tableDescriptor.Columns[ColumnName].Appearance.AnyRecordFieldCell.ShowButtons = GridShowButtons.Show;
			tableDescriptor.Columns[ColumnName].Appearance.AnyRecordFieldCell.HorizontalAlignment = GridHorizontalAlignment.Left;
			tableDescriptor.Columns[ColumnName].Appearance.AnyRecordFieldCell.DropDownStyle = GridDropDownStyle.Exclusive;

			// Each summary row holds one summary column, giving four separate rows shown in the
			// order they are added. For the seeded rows the Population sum is 18004 and the
			// average is 18004 / 17, about 1059.06.
			GridSummaryColumnDescriptor cd = new GridSummaryColumnDescriptor("PopulationSummary", SummaryType.DoubleAggregate, "Population", "{Sum:##.##}");
			GridSummaryRowDescriptor  rd = new GridSummaryRowDescriptor("PopulationRow1");
			rd.Title = "Sum";
			rd.SummaryColumns.Add(cd);
			this.gridGroupingControl1.TableDescriptor.SummaryRows.Add(rd);

			cd = new GridSummaryColumnDescriptor("PopulationAverage", SummaryType.DoubleAggregate, "Population", "{Average:##.##}");
			rd  = new GridSummaryRowDescriptor("PopulationRow2");
			rd.Title = "Average";
			rd.SummaryColumns.Add(cd);
			this.gridGroupingControl1.TableDescriptor.SummaryRows.Add(rd);


			cd = new GridSummaryColumnDescriptor("ExpenseSummary", SummaryType.DoubleAggregate, "Expense", "{Sum:##.##}");
			rd  = new GridSummaryRowDescriptor("ExpenseRow1");
			rd.Title = "Sum";
			rd.SummaryColumns.Add(cd);
			this.gridGroupingControl1.TableDescriptor.SummaryRows.Add(rd);

			cd = new GridSummaryColumnDescriptor("ExpenseAverage", SummaryType.DoubleAggregate, "Expense", "{Average:##.##}");
			rd = new GridSummaryRowDescriptor("ExpenseRow2");
			rd.Title = "Average";
			rd.SummaryColumns.Add(cd);
			this.gridGroupingControl1.TableDescriptor.SummaryRows.Add(rd);
			
			
		}

		private System.Data.DataTable GetTable()
		{
			DataTable dt = new DataTable("MyTable");
			// ID counts up from 1 in steps of 1 and cannot be edited. The seeded rows below supply
			// IDs 1 to 17 directly.
			DataColumn dtColumn = new DataColumn("ID", typeof(Int32));
			dtColumn.AutoIncrement  = true;
			dtColumn.AutoIncrementSeed = 1;
			dtColumn.AutoIncrementStep = 1;
			dtColumn.ReadOnly = true;
			dt.Columns.Add(dtColumn);
			// Columns added by name alone are string columns, so Population and Expense hold their
			// numbers as text.
			dt.Columns.Add("State");
			dt.Columns.Add("Country");
			dt.Columns.Add("Population");
			dt.Columns.Add("Expense");

            
            dt.Rows.Add(new object[] { 1, "NewJessy", "USA", 1234, 582740 });
			dt.Rows.Add(new object[] { 2, "NewYork", "USA", 1224, 582210 });
			dt.Rows.Add(new object[] { 3, "NC", "USA", 1123, 51120 });
			dt.Rows.Add(new object[] { 4, "ABG", "USA", 856, 122740 });
			dt.Rows.Add(new object[] { 5, "Ike", "USA", 256, 6740 });
			
			dt.Rows.Add(new object[] { 6, "Delhi", "IND", 1234, 582740 });
			dt.Rows.Add(new object[] { 7, "Mumbai", "IND", 1224, 582210 });
			dt.Rows.Add(new object[] { 8, "Calcutta", "IND", 1123, 51120 });
			dt.Rows.Add(new object[] { 9, "Chennai", "IND", 856, 122740 });
			
			dt.Rows.Add(new object[] { 10, "Toronto", "CAN", 1234, 582740 });
			dt.Rows.Add(new object[] { 11, "Waterloo", "CAN", 1224, 582210 });
			dt.Rows.Add(new object[] { 12, "Cambridge", "CAN", 1123, 51120 });
			dt.Rows.Add(new object[] { 13, "Kitchener", "CAN", 856, 122740 });

			
			dt.Rows.Add(new object[] { 14, "Shanghai", "CHN", 1234, 582740 });
			dt.Rows.Add(new object[] { 15, "Nanjing", "CHN", 1224, 582210 });
			dt.Rows.Add(new object[] { 16, "Suzhou", "CHN", 1123, 51120 });
			dt.Rows.Add(new object[] { 17, "Xian", "CHN", 856, 122740 });

			return dt;
		}

		private System.Data.DataTable GetCountryTable()
		{
			DataTable dt = new DataTable("country");
			dt.Columns.Add("code");
			dt.Columns.Add("description");
			dt.Rows.Add(new object[] {"USA","The United States"});
			dt.Rows.Add(new object[] {"IND","India"});
			dt.Rows.Add(new object[] {"CAN","Canada"});
			dt.Rows.Add(new object[] {"CHN","The People's Republic of China"});

			// Marks the lookup rows as unchanged so the table holds no pending changes.
			dt.AcceptChanges();

			return dt;
		}
		private void button1_Click(object sender, System.EventArgs e)
		{
			GroupingGridExcelConverterControlExt exportToExcelControl = 
									new GroupingGridExcelConverterControlExt();

			System.Windows.Forms.SaveFileDialog saveFileDialog1 = new System.Windows.Forms.SaveFileDialog();
			saveFileDialog1.Filter = "Files(*.xls)|*.xls";
			saveFileDialog1.DefaultExt = ".xls";

			// Nothing is exported when the dialog is cancelled.
			if(saveFileDialog1.ShowDialog() == System.Windows.Forms.DialogResult.OK) 
			{	
				// Expand all groups for full level export.
				this.gridGroupingControl1.Table.ExpandAllGroups();

				// The default converter options are passed to the export call.
				exportToExcelControl.GroupingGridToExcel(this.gridGroupingControl1,
														saveFileDialog1.FileName,
														Syncfusion.GridExcelConverter.ConverterOptions.Default);

				if ( MessageBox.Show("Do you wish to open the xls file now?", "Export to Excel", 
					System.Windows.Forms.MessageBoxButtons.YesNo, System.Windows.Forms.MessageBoxIcon.Question) == System.Windows.Forms.DialogResult.Yes)
				{
					// Open the file as normal file to see result.
					System.Diagnostics.Process myProcess = new System.Diagnostics.Process();
					// Starting a process with the file path opens the file in whatever program the
					// system associates with .xls.
					myProcess.StartInfo.FileName = saveFileDialog1.FileName;
					myProcess.Start();
				}
			}
		}

		private void gridGroupingControl1_SourceListRecordChanged(object sender, Syncfusion.Grouping.RecordChangedEventArgs e)
		{
			// Only additions are handled; edits and deletes pass through untouched.
			if(e.Action == RecordChangedType.AddNew)
			{
				DataTable dt = (gridGroupingControl1.DataSource as DataTable);
				// The read-only flag has to be lifted first, because writing to a read-only column
				// throws. It is set back right after the write.
				dt.Columns["ID"].ReadOnly = false ;
				DataRowView drv = (e.Record.GetData() as DataRowView);
				// Column 0 is ID; the value is set to DBNull.
				drv.Row[0] = System.DBNull.Value;
				dt.Columns["ID"].ReadOnly = true ;
			}
		}
		
		private void gridGroupingControl1_QueryCellStyleInfo(object sender, Syncfusion.Windows.Forms.Grid.Grouping.GridTableCellStyleInfoEventArgs e)
		{
			// Only caption cells are rewritten; record and summary cells keep the style the grid
			// produces.
			if(e.Style.TableCellIdentity.TableCellType == GridTableCellType.CaptionText )
			{
				GridCaptionRow r = e.Style.TableCellIdentity.DisplayElement as GridCaptionRow;
				Syncfusion.Grouping.Group g = r.ParentGroup ;
				
				// Captions whose row has no parent group, or whose group has no category value,
				// are left as they are.
				if(g != null && g.Category != null)
				{
					string text		 = e.Style.Text ;
					// The group's Name is used as the column name, and its category value (for
					// example "USA") is taken as the code to replace.
					string ColumnName = g.Name ;
					string CodeValue  = g.Category.ToString(); 
					e.Style.Text = ReplaceCodeWithDesc(text, ColumnName, CodeValue);
				}
			}
		}

		private string ReplaceCodeWithDesc(string Text, string ColumnName, string CodeValue) 
		{
			GridTableDescriptor tableDescriptor = this.gridGroupingControl1.TableDescriptor;
			// Text for columns that are not combo boxes, such as State, comes back unchanged.
			if(tableDescriptor.Columns[ColumnName].Appearance.AnyRecordFieldCell.CellType != GridCellTypeName.ComboBox )
				return Text ;
			
			DataTable comboTable = tableDescriptor.Columns[ColumnName].Appearance.AnyRecordFieldCell.DataSource as DataTable;
			string valueMember = tableDescriptor.Columns[ColumnName].Appearance.AnyRecordFieldCell.ValueMember;
			string displayMember = tableDescriptor.Columns[ColumnName].Appearance.AnyRecordFieldCell.DisplayMember;
			// Builds a filter such as code='USA', doubling any single quote in the code so the
			// expression stays valid.
			DataRow[] rows = comboTable.Select( string.Format("{0}='{1}'",valueMember, CodeValue.Replace("'", "''")));
			if(rows.Length > 0)
			{
				string val = rows[0][displayMember].ToString();
				// The first matching description replaces every occurrence of the code in the
				// caption. For example, "USA" becomes "The United States" when grouping by
				// Country.
				return Text.Replace(CodeValue, val) ;
			}
			// If no lookup row matches, the caption keeps the raw code.
			return Text ;
		}
	}
}
