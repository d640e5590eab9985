// Stand-in for DevExpress ASP.NET controls, written for this application: the grid exporter.
// It writes the grid's visible columns and its shown rows (filtered and sorted as on screen) as a download:
// CSV and RTF as text, XLS through NPOI, PDF as one or more pages of plain text lines.
using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Web;
using System.Web.UI;
using NPOI.HSSF.UserModel;
using NPOI.SS.UserModel;

namespace DevExpress.Web.ASPxGridView.Export
{
    public class ASPxGridViewExporter : Control
    {
        public string GridViewID
        {
            get { return (string)ViewState["GridViewID"] ?? ""; }
            set { ViewState["GridViewID"] = value; }
        }

        public void WriteCsvToResponse()
        {
            StringBuilder text = new StringBuilder();
            foreach (object[] line in Lines())
            {
                string[] cells = new string[line.Length];
                for (int i = 0; i < line.Length; i++)
                {
                    string cell = Text(line[i]);
                    cells[i] = cell.IndexOfAny(new[] { ',', '"', '\r', '\n' }) >= 0 ? "\"" + cell.Replace("\"", "\"\"") + "\"" : cell;
                }
                text.Append(string.Join(",", cells)).Append("\r\n");
            }
            Send(Encoding.UTF8.GetPreamble().Concat(Encoding.UTF8.GetBytes(text.ToString())).ToArray(), "text/csv", ".csv");
        }

        public void WriteRtfToResponse()
        {
            List<object[]> lines = Lines();
            StringBuilder rtf = new StringBuilder(@"{\rtf1\ansi\deff0{\fonttbl{\f0 Arial;}}\fs18 ");
            int width = lines[0].Length == 0 ? 9000 : Math.Max(1000, 9000 / lines[0].Length);
            for (int r = 0; r < lines.Count; r++)
            {
                rtf.Append(@"\trowd\trgaph60");
                for (int i = 0; i < lines[r].Length; i++)
                    rtf.Append(@"\clbrdrt\brdrs\clbrdrl\brdrs\clbrdrb\brdrs\clbrdrr\brdrs\cellx").Append((i + 1) * width);
                foreach (object cell in lines[r])
                    rtf.Append(@"\pard\intbl").Append(r == 0 ? @"\b " : " ").Append(RtfText(Text(cell))).Append(r == 0 ? @"\b0\cell" : @"\cell");
                rtf.Append(@"\row ");
            }
            rtf.Append("}");
            Send(Encoding.ASCII.GetBytes(rtf.ToString()), "application/rtf", ".rtf");
        }

        public void WriteXlsToResponse()
        {
            HSSFWorkbook book = new HSSFWorkbook();
            ISheet sheet = book.CreateSheet(GridViewID.Length > 0 ? GridViewID : "Sheet1");
            List<object[]> lines = Lines();
            for (int r = 0; r < lines.Count; r++)
            {
                IRow row = sheet.CreateRow(r);
                for (int i = 0; i < lines[r].Length; i++)
                {
                    object value = lines[r][i];
                    ICell cell = row.CreateCell(i);
                    if (value is int || value is long || value is short || value is decimal || value is double || value is float)
                        cell.SetCellValue(Convert.ToDouble(value, CultureInfo.InvariantCulture));
                    else
                        cell.SetCellValue(Text(value));
                }
            }
            using (MemoryStream stream = new MemoryStream())
            {
                book.Write(stream);
                Send(stream.ToArray(), "application/vnd.ms-excel", ".xls");
            }
        }

        /// <summary>
        /// Cells are cut to 40 characters and written as plain Courier text lines, unlike
        /// DevExpress, whose PDF export lays the grid out as a table.
        /// </summary>
        public void WritePdfToResponse()
        {
            List<object[]> lines = Lines();
            int[] widths = new int[lines[0].Length];
            foreach (object[] line in lines)
            {
                for (int i = 0; i < line.Length; i++)
                    widths[i] = Math.Min(40, Math.Max(widths[i], Text(line[i]).Length));
            }
            List<string> textLines = new List<string>();
            foreach (object[] line in lines)
            {
                StringBuilder text = new StringBuilder();
                for (int i = 0; i < line.Length; i++)
                {
                    string cell = Text(line[i]);
                    text.Append((cell.Length > widths[i] ? cell.Substring(0, widths[i]) : cell).PadRight(widths[i] + 2));
                }
                textLines.Add(text.ToString().TrimEnd());
            }
            Send(Pdf(textLines), "application/pdf", ".pdf");
        }

        /// <summary>The header captions, then one array of cell values a shown row.</summary>
        List<object[]> Lines()
        {
            ASPxGridView grid = (NamingContainer.FindControl(GridViewID) ?? Page.FindControl(GridViewID)) as ASPxGridView;
            if (grid == null)
                throw new InvalidOperationException("No grid named '" + GridViewID + "' to export.");
            List<GridViewDataTextColumn> columns = grid.DataColumns();
            List<object[]> lines = new List<object[]>();
            object[] header = new object[columns.Count];
            for (int i = 0; i < columns.Count; i++)
                header[i] = columns[i].Caption;
            lines.Add(header);
            DataView rows = grid.ShownRows();
            if (rows == null)
                return lines;
            foreach (DataRowView row in rows)
            {
                object[] line = new object[columns.Count];
                for (int i = 0; i < columns.Count; i++)
                    line[i] = row.Row.Table.Columns.Contains(columns[i].FieldName) ? row[columns[i].FieldName] : null;
                lines.Add(line);
            }
            return lines;
        }

        static string Text(object value)
        {
            return value == null || value is DBNull ? "" : Convert.ToString(value, CultureInfo.CurrentCulture);
        }

        static string RtfText(string text)
        {
            StringBuilder rtf = new StringBuilder();
            foreach (char c in text)
            {
                if (c == '\\' || c == '{' || c == '}')
                    rtf.Append('\\').Append(c);
                else if (c == '\n')
                    rtf.Append(@"\line ");
                else if (c > 127)
                    rtf.Append(@"\u").Append((int)(short)c).Append('?');
                else if (c != '\r')
                    rtf.Append(c);
            }
            return rtf.ToString();
        }

        /// <summary>A PDF of landscape A4 pages, the lines in 8-point Courier, 52 lines a page.</summary>
        static byte[] Pdf(List<string> lines)
        {
            const int perPage = 52;
            int pages = Math.Max(1, (lines.Count + perPage - 1) / perPage);
            List<string> objects = new List<string>();
            StringBuilder kids = new StringBuilder();
            for (int p = 0; p < pages; p++)
                kids.Append(4 + 2 * p).Append(" 0 R ");
            objects.Add("<< /Type /Catalog /Pages 2 0 R >>");
            objects.Add("<< /Type /Pages /Kids [" + kids + "] /Count " + pages + " >>");
            objects.Add("<< /Type /Font /Subtype /Type1 /BaseFont /Courier /Encoding /WinAnsiEncoding >>");
            for (int p = 0; p < pages; p++)
            {
                StringBuilder content = new StringBuilder("BT /F1 8 Tf 10 TL 36 569 Td");
                for (int i = p * perPage; i < Math.Min(lines.Count, (p + 1) * perPage); i++)
                    content.Append(" (").Append(lines[i].Replace("\\", "\\\\").Replace("(", "\\(").Replace(")", "\\)")).Append(") '");
                content.Append(" ET");
                objects.Add("<< /Type /Page /Parent 2 0 R /MediaBox [0 0 842 595] /Resources << /Font << /F1 3 0 R >> >> /Contents " + (5 + 2 * p) + " 0 R >>");
                objects.Add("<< /Length " + content.Length + " >>\nstream\n" + content + "\nendstream");
            }
            Encoding latin1 = Encoding.GetEncoding(28591);
            StringBuilder pdf = new StringBuilder("%PDF-1.4\n");
            List<int> offsets = new List<int>();
            for (int i = 0; i < objects.Count; i++)
            {
                offsets.Add(pdf.Length);
                pdf.Append(i + 1).Append(" 0 obj\n").Append(objects[i]).Append("\nendobj\n");
            }
            int xref = pdf.Length;
            pdf.Append("xref\n0 ").Append(objects.Count + 1).Append("\n0000000000 65535 f \n");
            foreach (int offset in offsets)
                pdf.Append(offset.ToString("D10", CultureInfo.InvariantCulture)).Append(" 00000 n \n");
            pdf.Append("trailer\n<< /Size ").Append(objects.Count + 1).Append(" /Root 1 0 R >>\nstartxref\n").Append(xref).Append("\n%%EOF\n");
            return latin1.GetBytes(pdf.ToString());
        }

        void Send(byte[] body, string contentType, string extension)
        {
            HttpResponse response = Page.Response;
            response.Clear();
            response.ContentType = contentType;
            // The file is always named after GridViewID, or "export" when that is empty, since
            // this stub has no FileName property; DevExpress takes the name from the exporter's
            // FileName.
            response.AddHeader("Content-Disposition", "attachment; filename=" + (GridViewID.Length > 0 ? GridViewID : "export") + extension);
            response.BinaryWrite(body);
            response.End();
        }
    }
}
