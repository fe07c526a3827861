/*
 * Fills a grouping grid with a randomly generated main table whose integer LookUpCol holds keys
 * into a separate foreign table, and shows the matching foreign text beside each key through a
 * lookup relation. On load, GetMainDataTable builds the main rows and GetForeignTable builds one
 * row per key value. SetLookup then registers the foreign table with the grid engine and inserts
 * the related display column where the key column sat. Both builders read foreignKeyCount, so
 * every random key in the main table has a matching foreign row.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using System.Data;

namespace GGC_ForeignKeyReference
{
	/// <summary>
	/// Summary description for Form1.
	/// </summary>
	public class Form1 : System.Windows.Forms.Form
	{
		private Syncfusion.Windows.Forms.Grid.Grouping.GridGroupingControl gridGroupingControl1;
		private System.Windows.Forms.DataGrid dataGrid1;
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;

		/// <summary>
		/// Shared key range: main rows draw keys from 0 to foreignKeyCount-1, and the foreign table
		/// has exactly that many rows with idCol 0 to foreignKeyCount-1; with 5, keys run 0 to 4.
		/// </summary>
		private int foreignKeyCount = 5;
		public Form1()
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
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

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.gridGroupingControl1 = new Syncfusion.Windows.Forms.Grid.Grouping.GridGroupingControl();
			this.dataGrid1 = new System.Windows.Forms.DataGrid();
			((System.ComponentModel.ISupportInitialize)(this.gridGroupingControl1)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.dataGrid1)).BeginInit();
			this.SuspendLayout();
			// 
			// gridGroupingControl1
			// 
			this.gridGroupingControl1.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
				| System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right)));
			this.gridGroupingControl1.BackColor = System.Drawing.SystemColors.Window;
			this.gridGroupingControl1.Location = new System.Drawing.Point(32, 24);
			this.gridGroupingControl1.Name = "gridGroupingControl1";
			this.gridGroupingControl1.Size = new System.Drawing.Size(504, 192);
			this.gridGroupingControl1.TabIndex = 0;
			this.gridGroupingControl1.Text = "gridGroupingControl1";
			this.gridGroupingControl1.VersionInfo = "3.201.1.0";
			// 
			// dataGrid1
			// 
			this.dataGrid1.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right)));
			this.dataGrid1.DataMember = "";
			this.dataGrid1.HeaderForeColor = System.Drawing.SystemColors.ControlText;
			this.dataGrid1.Location = new System.Drawing.Point(32, 240);
			this.dataGrid1.Name = "dataGrid1";
			this.dataGrid1.Size = new System.Drawing.Size(504, 160);
			this.dataGrid1.TabIndex = 1;
			// 
			// Form1
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.ClientSize = new System.Drawing.Size(568, 414);
			this.Controls.Add(this.dataGrid1);
			this.Controls.Add(this.gridGroupingControl1);
			this.Name = "Form1";
			this.Text = "Form1";
			this.Load += new System.EventHandler(this.Form1_Load);
			((System.ComponentModel.ISupportInitialize)(this.gridGroupingControl1)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.dataGrid1)).EndInit();
			this.ResumeLayout(false);

		}
		#endregion

		/// <summary>
		/// The main entry point for the application.
		/// </summary>
		[STAThread]
		static void Main() 
		{
			Application.Run(new Form1());
		}

		private void Form1_Load(object sender, System.EventArgs e)
		{
			DataTable dt = GetMainDataTable();

			// Set Grid's data source
			this.gridGroupingControl1.DataSource = dt;

			// Always show group by area
			this.gridGroupingControl1.ShowGroupDropArea = true;

			DataTable dtLook = GetForeignTable();

			// These names must match the columns created in GetMainDataTable and GetForeignTable.
			SetLookup(dtLook, "LookUpCol", "DisplayCol", "idCol");
		}

		private void SetLookup(DataTable lookUpDataTable, string LookUpCol, string DisplayCol, string IdCol)
		{
		
			Syncfusion.Windows.Forms.Grid.Grouping.GridTableDescriptor ownerDesc = this.gridGroupingControl1.TableDescriptor;

			// display all columns
			ownerDesc.VisibleColumns.LoadDefault();

			// Taken before the relation is added so the display column can later go at the key
			// column's position; with the default visible columns LookUpCol follows Col0 and Col1.
			int visibleIndex = ownerDesc.VisibleColumns.IndexOf(LookUpCol);
			// keep old header in memory
			string headerText = ownerDesc.Columns[LookUpCol].HeaderText;

			// Registers the foreign table's view under its table name, which
			// relDesc.ChildTableName refers to below.
			this.gridGroupingControl1.Engine.SourceListSet.Add(lookUpDataTable.TableName, lookUpDataTable.DefaultView);
      
			Syncfusion.Windows.Forms.Grid.Grouping.GridRelationDescriptor relDesc = new Syncfusion.Windows.Forms.Grid.Grouping.GridRelationDescriptor();
			relDesc.Name = LookUpCol + "2Display";
			relDesc.RelationKind = Syncfusion.Grouping.RelationKind.LookupTable;
			relDesc.ChildTableName = lookUpDataTable.TableName;
			// Pairs the main table's LookUpCol with the foreign table's idCol; both are Int32
			// columns.
			relDesc.RelationKeys.Add(LookUpCol, IdCol);
			// display column "DisplayCol"
			relDesc.ChildTableDescriptor.VisibleColumns.Add(DisplayCol);
			// Sort by DisplayCol
			relDesc.ChildTableDescriptor.SortedColumns.Add(DisplayCol);
			// The looked-up rows are read-only in the child view.
			relDesc.ChildTableDescriptor.AllowEdit = false;
			relDesc.ChildTableDescriptor.AllowNew = false;
			relDesc.ChildTableDescriptor.Appearance.AlternateRecordFieldCell.BackColor = Color.Beige;
			// add relation to master table descriptor
			ownerDesc.Relations.Add(relDesc);

			// the new DisplayCol column is named 'underscore' style so lets insert it to the visible list
			string newDisplayColName = relDesc.Name +"_";
			// With the arguments from Form1_Load this yields "LookUpCol2Display_DisplayCol".
			string newDisplayCol = newDisplayColName + DisplayCol;
			// Inserting at the saved index puts the display column before the key column, which
			// shifts one place right, and the display column takes over the key's header text.
			ownerDesc.VisibleColumns.Insert(visibleIndex, newDisplayCol);
			ownerDesc.Columns[newDisplayCol].HeaderText = headerText;
			ownerDesc.Columns[newDisplayCol].Appearance.AnyCell.BackColor = Color.LightGoldenrodYellow;
    
		}

		#region Help methods
		private DataTable GetMainDataTable()
		{
			string tableName = @"MainTable";
			int colCount = 6;
			int rowCount = 10;


			DataTable dt = new DataTable(tableName);

			// Index 2 becomes the Int32 key column; the others are text columns Col0, Col1, Col3,
			// Col4 and Col5.
			for(int i=0;i<colCount;i++)
				if(i!=2)
					dt.Columns.Add(new DataColumn(string.Format("Col{0}", i)));
				else
					dt.Columns.Add(new DataColumn("LookUpCol", typeof(Int32)));

			/// Fill table
			Random r = new Random();
			for(int rowIndex=0;rowIndex<rowCount;rowIndex++)
			{
				DataRow row = dt.NewRow();
				// Every cell gets text except index 2, which gets a random key; Random.Next
				// excludes its upper bound, so keys stay within the foreign table's ids.
				for(int colIndex=0;colIndex<colCount;colIndex++)
					if(colIndex != 2)
						row[colIndex] = string.Format("row{0} col{1}", rowIndex, colIndex);
					else
						row[colIndex] = r.Next(this.foreignKeyCount);
				dt.Rows.Add(row);
			}
			return dt;
		}

		private DataTable GetForeignTable()
		{
			string tableName = "ForeignTable";
			int colCount = 6;
			// One row per key, so each id from 0 to foreignKeyCount-1 appears exactly once.
			int rowCount = this.foreignKeyCount;


			DataTable dt = new DataTable(tableName);

			for(int i=0;i<colCount;i++)
				switch(i)
				{
					case 0: 
						dt.Columns.Add(new DataColumn("idCol", typeof(Int32)));
						break;
					case 2: 
						dt.Columns.Add(new DataColumn("DisplayCol"));
						break;
					default:
						dt.Columns.Add(new DataColumn(string.Format("SomeCol{0}", i)));
						break;
				}
			

			/// Fill table
			Random r = new Random();
			for(int rowIndex=0;rowIndex<rowCount;rowIndex++)
			{
				DataRow row = dt.NewRow();
				for(int colIndex=0;colIndex<colCount;colIndex++)
					switch(colIndex)
					{
						// idCol equals the row index, and DisplayCol holds "display" plus that
						// index, so key 3 shows "display3".
						case 0: row[colIndex] = rowIndex;
							break;
						case 2: row[colIndex] = string.Format("display{0}", rowIndex);
							break;
						default:
							row[colIndex] = string.Format("row{0} col{1}", rowIndex, colIndex);
							break;

					}
			

				dt.Rows.Add(row);
			}
			return dt;
		}
		#endregion

	}
}
