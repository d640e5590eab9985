/*
 * Builds a workbook from a DataTable, writes it to a file in the given folder and then streams
 * that file to the browser. Rows go in order: optional title lines, one header row of column
 * names, the data rows, then optional footer lines, all in one sheet. The types and widths arrays
 * are read by column position. The download step ends the response, so nothing after this call
 * runs.
 */
using System;
using System.Data;
using System.IO;
using System.Web;
using NPOI.HSSF.UserModel;
using NPOI.SS.UserModel;
using NPOI.XSSF.UserModel;

/// <summary>
/// Writes a table as a workbook (titles, a header row, then the rows; "N" columns as numbers) into a folder and sends it.
/// </summary>
public class GenericExcelExport
{
    public void ExportToExcel(string[] types, string[] lengths, string[] widths, DataTable table, string folder, string version, string fileName, string[] titles, string[] footer)
    {
        // "2007" selects the xlsx format; any other value gives the older xls format, and the file
        // extension follows the same choice.
        IWorkbook book = version == "2007" ? (IWorkbook)new XSSFWorkbook() : new HSSFWorkbook();
        ISheet sheet = book.CreateSheet("Sheet1");
        int r = 0;
        foreach (string title in titles ?? new string[0])
            sheet.CreateRow(r++).CreateCell(0).SetCellValue(title);
        IRow header = sheet.CreateRow(r++);
        for (int c = 0; c < table.Columns.Count; c++)
        {
            header.CreateCell(c).SetCellValue(table.Columns[c].ColumnName);
            // Widths are in character units; the sheet takes 1/256 of a character, so a width of
            // 12 becomes 3072. widths needs one entry for each column.
            sheet.SetColumnWidth(c, Convert.ToInt32(widths[c]) * 256);
        }
        foreach (DataRow row in table.Rows)
        {
            IRow line = sheet.CreateRow(r++);
            for (int c = 0; c < table.Columns.Count; c++)
            {
                double number;
                // A column typed "N" is written as a number only when its text parses as one;
                // otherwise, and for every other type, the cell holds text.
                if (types[c] == "N" && double.TryParse(row[c].ToString(), out number))
                    line.CreateCell(c).SetCellValue(number);
                else
                    line.CreateCell(c).SetCellValue(row[c].ToString());
            }
        }
        foreach (string text in footer ?? new string[0])
            sheet.CreateRow(r++).CreateCell(0).SetCellValue(text);
        // CreateDirectory does nothing when the folder already exists.
        Directory.CreateDirectory(folder);
        string path = Path.Combine(folder, fileName + (version == "2007" ? ".xlsx" : ".xls"));
        // FileMode.Create replaces any earlier file of the same name.
        using (FileStream stream = new FileStream(path, FileMode.Create))
            book.Write(stream);
        new GenericCsvExport().DownloadFile(path, Path.GetFileName(path));
    }
}
