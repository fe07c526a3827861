/*
 * Drives the two forms through the grouping grid: each test shows a form, lets the queued rebuilds
 * run, then reads the DataGridView rows, their Tags and the bound DataTable. The grid rebuilds its
 * rows only through BeginInvoke, so every change is followed by Settle before rows are checked.
 * The assembly attribute runs the tests one at a time, as each shows a form and pumps the message
 * loop.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using NPOI.HSSF.UserModel;
using Syncfusion.Grouping;
using Syncfusion.Windows.Forms.Grid.Grouping;
using Xunit;
using Record = Syncfusion.Grouping.Record;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class FormTests
{
	/// <summary>Shows the form as Main does and lets the grid show its rows.</summary>
	static GridGroupingControl Start(Form form)
	{
		form.Show();
		// Setting DataSource and creating the handle only queue Rebuild, so no rows exist until
		// messages are pumped.
		Settle();
		return form.Controls.OfType<GridGroupingControl>().Single();
	}

	static void Settle()
	{
		// A queued step can queue another: AddTypedRecord calls AddNew, whose ListChanged queues a
		// rebuild, so one pass is not enough.
		for (int i = 0; i < 5; i++)
			Application.DoEvents();
	}

	/// <summary>
	/// Drops the empty new-record row, so indexes count only captions, records and summary rows.
	/// </summary>
	static List<DataGridViewRow> Rows(GridGroupingControl grid) => grid.TableControl.Rows.Cast<DataGridViewRow>().Where(r => !r.IsNewRow).ToList();

	static string Text(DataGridViewRow row, int column) => row.Cells[column].FormattedValue?.ToString();

	/// <summary>
	/// Caption rows carry their Group as Tag and hold the caption text in cell 0.
	/// </summary>
	static List<string> Captions(GridGroupingControl grid) => Rows(grid).Where(r => r.Tag is Group).Select(r => Text(r, 0)).ToList();

	static void GroupBy(GridGroupingControl grid, params string[] columns)
	{
		foreach (var column in columns)
			grid.TableDescriptor.GroupedColumns.Add(column);
		Settle();
	}

	/// <summary>Types text into a cell through its editing control, as a user does.</summary>
	static void Type(DataGridView view, int column, int row, string text)
	{
		view.CurrentCell = view[column, row];
		view.BeginEdit(true);
		// Ending the edit raises CellValueChanged, which maps the text back and writes it into the
		// DataRow.
		view.EditingControl.Text = text;
		view.EndEdit();
	}

	[Fact]
	public void SummaryRowCustomStartsWithItsRecords()
	{
		var grid = Start(new GGC_SummaryRow_Custom.Form1());
		var view = grid.TableControl;
		Assert.Equal(17, Rows(grid).Count(r => r.Tag is Record));
		Assert.Equal("Identity", view.Columns[0].HeaderText);
		Assert.Equal("Contry Name", view.Columns["Country"].HeaderText);
		Assert.Equal("MyTable - 17 Items", Text(Rows(grid)[0], 0));
		Assert.Equal(new[] { "1", "NewJessy", "The United States", "1234", "582740" }, Rows(grid)[1].Cells.Cast<DataGridViewCell>().Select(c => c.FormattedValue.ToString()));
	}

	[Fact]
	public void GroupedByCountryShowsDescriptionsAndSummaries()
	{
		var grid = Start(new GGC_SummaryRow_Custom.Form1());
		GroupBy(grid, "Country");
		var rows = Rows(grid);
		Assert.Equal("MyTable - 17 Items", Text(rows[0], 0));
		int usa = rows.FindIndex(r => Text(r, 0) == "Contry Name: The United States - 5 Items");
		// The US caption is followed by its five records, so its summary rows start six rows
		// later; each puts its value in column 3 or 4, and joining both picks it up, e.g. 4693 / 5
		// = 938.6.
		Assert.Equal(new[] { "Sum", "4693", "Average", "938.6", "Sum", "1345550", "Average", "269110" },
			rows.Skip(usa + 6).Take(4).SelectMany(r => new[] { Text(r, 0), Text(r, 3) + Text(r, 4) }));
		// The last four rows summarise all 17 records at table level: 18004 / 17 gives 1059.06.
		Assert.Equal(new[] { "18004", "1059.06", "5361980", "315410.59" }, rows.Skip(rows.Count - 4).Select(r => Text(r, 3) + Text(r, 4)));
	}

	[Fact]
	public void NestedStateGroupsKeepTheirCaptions()
	{
		var grid = Start(new GGC_SummaryRow_Custom.Form1());
		GroupBy(grid, "Country", "State");
		var captions = Captions(grid);
		Assert.Contains("State: NC - 1 Items", captions);
		// One table caption, four country captions and seventeen state captions.
		Assert.Equal(1 + 4 + 17, captions.Count);
		// Subgroups are ordered by the text of their key, so Canada's first state caption comes
		// straight after it.
		Assert.Equal(captions.IndexOf("Contry Name: Canada - 4 Items") + 1, captions.IndexOf("State: Cambridge - 1 Items"));
	}

	[Fact]
	public void CellEditsReachTheTableAndTheSummaries()
	{
		var grid = Start(new GGC_SummaryRow_Custom.Form1());
		var view = grid.TableControl;
		var table = (DataTable)grid.DataSource;
		view.CurrentCell = view[2, 1];
		view.BeginEdit(true);
		((ComboBox)view.EditingControl).SelectedIndex = 2;
		view.EndEdit();
		Type(view, 3, 2, "2224");
		Settle();
		Assert.Equal("CAN", table.Rows[0]["Country"]);
		Assert.Equal("Canada", Text(Rows(grid)[1], 2));
		// The sum goes from 18004 to 19004, so the typed 2224 is 1000 above the old value.
		Assert.Equal("19004", Text(Rows(grid)[Rows(grid).Count - 4], 3));
	}

	[Fact]
	public void NewRecordRowAddsARecordWhoseIdTheHandlerClears()
	{
		var grid = Start(new GGC_SummaryRow_Custom.Form1());
		var view = grid.TableControl;
		var table = (DataTable)grid.DataSource;
		int newRow = view.NewRowIndex;
		Type(view, 1, newRow, "Boston");
		Type(view, 3, newRow, "100");
		// Leaving the typed row lets AddTypedRecord, queued by CurrentCellChanged, add it to the
		// DataView.
		view.CurrentCell = view[1, 1];
		Settle();
		var added = table.Rows[17];
		Assert.Equal(18, table.Rows.Count);
		Assert.Equal(new object[] { DBNull.Value, "Boston", DBNull.Value, "100", DBNull.Value }, added.ItemArray);
		Assert.True(table.Columns["ID"].ReadOnly);
		// The new 100 raises the sum from 18004 to 18104.
		Assert.Equal("18104", Text(Rows(grid)[Rows(grid).Count - 4], 3));
	}

	[Fact]
	public void ExportWritesTheExpandedGridAsShown()
	{
		var form = new GGC_SummaryRow_Custom.Form1();
		var grid = Start(form);
		GroupBy(grid, "Country");
		int usa = Rows(grid).FindIndex(r => Text(r, 0).Contains("The United States"));
		// Raising CellClick on the caption toggles its group key in Collapsed; the five US records
		// are hidden, leaving 17 - 5 = 12.
		typeof(DataGridView).GetMethod("OnCellClick", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(grid.TableControl, new object[] { new DataGridViewCellEventArgs(0, usa) });
		Settle();
		Assert.Equal(12, Rows(grid).Count(r => r.Tag is Record));

		string file = Path.GetTempFileName();
		// ExpandAllGroups rebuilds at once rather than queueing, so the export sees every row
		// without Settle.
		grid.Table.ExpandAllGroups();
		new GroupingGrid.GroupingGridExcelConverterControlExt().GroupingGridToExcel(grid, file, Syncfusion.GridExcelConverter.ConverterOptions.Default);
		var sheet = new HSSFWorkbook(File.OpenRead(file)).GetSheetAt(0);
		File.Delete(file);
		Assert.Equal("Contry Name", sheet.GetRow(0).GetCell(2).StringCellValue);
		// Sheet rows are grid row indexes plus one, as row 0 holds the headers.
		int caption = Enumerable.Range(1, sheet.LastRowNum).First(i => sheet.GetRow(i).GetCell(0).StringCellValue.Contains("The United States"));
		Assert.Equal(new[] { "NewJessy", "NewYork", "NC", "ABG", "Ike" }, Enumerable.Range(caption + 1, 5).Select(i => sheet.GetRow(i).GetCell(1).StringCellValue));
		Assert.Equal("The United States", sheet.GetRow(caption + 1).GetCell(2).StringCellValue);
		Assert.Equal("Sum", sheet.GetRow(caption + 6).GetCell(0).StringCellValue);
		Assert.Equal("4693", sheet.GetRow(caption + 6).GetCell(3).StringCellValue);
	}

	[Fact]
	public void ForeignKeyReferenceShowsTheLookupColumn()
	{
		var form = new GGC_ForeignKeyReference.Form1();
		var grid = Start(form);
		var view = grid.TableControl;
		Assert.Equal(10, Rows(grid).Count(r => r.Tag is Record));
		Assert.Equal(new[] { "Col0", "Col1", "LookUpCol2Display_DisplayCol", "LookUpCol", "Col3", "Col4", "Col5" }, view.Columns.Cast<DataGridViewColumn>().Select(c => c.Name));
		Assert.Equal("LookUpCol", view.Columns[2].HeaderText);
		Assert.Equal(Color.LightGoldenrodYellow, view.Columns[2].DefaultCellStyle.BackColor);
		// The lookup column shows the child row's display value for the record's LookUpCol key.
		Assert.All(Rows(grid), r => Assert.Equal("display" + Text(r, 3), Text(r, 2)));

		// Types a value other than the current one, so the lookup must change.
		Type(view, 3, 0, Text(Rows(grid)[0], 3) == "4" ? "1" : "4");
		Settle();
		Assert.Equal("display" + ((DataTable)grid.DataSource).Rows[0]["LookUpCol"], Text(Rows(grid)[0], 2));

		GroupBy(grid, "LookUpCol2Display_DisplayCol");
		var keys = ((DataTable)grid.DataSource).Rows.Cast<DataRow>().Select(r => "display" + r["LookUpCol"]).Distinct();
		// Captions of a lookup grouping use its header text and the looked-up values, sorted as
		// text.
		Assert.Equal(keys.OrderBy(k => k).Select(k => "LookUpCol: " + k), Captions(grid).Select(c => c.Substring(0, c.IndexOf(" - "))));
	}
}
