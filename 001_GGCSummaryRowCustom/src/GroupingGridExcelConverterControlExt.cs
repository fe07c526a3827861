using System.IO;
using System.Windows.Forms;
using NPOI.HSSF.UserModel;
using Syncfusion.GridExcelConverter;
using Syncfusion.Windows.Forms.Grid.Grouping;

namespace GroupingGrid
{
	/// <summary>
	/// Writes a grouping grid into an .xls workbook as it is shown: the column headers, then every shown row
	/// (captions, records and summary rows) with the text of each cell.
	/// </summary>
	public class GroupingGridExcelConverterControlExt
	{
		public void GroupingGridToExcel(GridGroupingControl grid, string fileName, ConverterOptions options)
		{
			HSSFWorkbook workbook = new HSSFWorkbook();
			var sheet = workbook.CreateSheet();
			var header = sheet.CreateRow(0);
			foreach (DataGridViewColumn column in grid.TableControl.Columns)
				header.CreateCell(column.Index).SetCellValue(column.HeaderText);
			foreach (DataGridViewRow row in grid.TableControl.Rows)
			{
				if (row.IsNewRow)
					continue;
				var sheetRow = sheet.CreateRow(row.Index + 1);
				foreach (DataGridViewCell cell in row.Cells)
					if (cell.FormattedValue != null)
						sheetRow.CreateCell(cell.ColumnIndex).SetCellValue(cell.FormattedValue.ToString());
			}
			using (FileStream file = File.Create(fileName))
				workbook.Write(file);
		}
	}
}
