/*
 * Formats dates and turns a table into XML text for the pages.
 */
using System;
using System.Data;

namespace Converter
{
    /// <summary>
    /// Date formats and table conversions the pages share.
    /// </summary>
    public class Converter
    {
        /// <summary>
        /// The kind argument is not read, so every caller gets the same day-month-year pattern.
        /// </summary>
        public string GetDateFormat(string kind)
        {
            return "dd-MM-yyyy";
        }

        public string ArrangeDate2(string date)
        {
            return Convert.ToDateTime(date).ToString("dd MMM yyyy");
        }

        public string ConvertDataTableToXML(DataTable table)
        {
            // A DataTable can belong to only one DataSet, so a copy is added and the caller's
            // table stays unattached.
            DataSet ds = new DataSet();
            ds.Tables.Add(table.Copy());
            return ds.GetXml();
        }
    }
}
