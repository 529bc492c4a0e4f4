using System;
using System.Text;
using System.Data;
using System.Xml;
using System.IO;

namespace MSReportingTest
{
    /// <summary>
    /// Builds an RDLC table report definition from the first table of a DataSet: a header row of
    /// column names and a details row of field values, bound by the DataSet's name.
    /// </summary>
    public class Rdlc
    {
        #region Fields
        private DataSet reportData;
        #endregion

        #region Misc. Methods
        public Rdlc(DataSet reportData)
        {
            this.reportData = reportData;
        }

        public MemoryStream GetRdlcStream()
        {
            // UTF-8 bytes with no byte order mark, matching the utf-8 declared in the XML header.
            Byte[] rdlcBytes = Encoding.UTF8.GetBytes(this.GetRdlcString());
            return new MemoryStream(rdlcBytes);
        }

        /// <summary>
        /// Returns the whole report definition as indented XML text.
        /// </summary>
        public string GetRdlcString()
        {
            StringBuilder sb = new StringBuilder();
            XmlTextWriter tw = new XmlTextWriter(new StringWriter(sb));

            // Only the first table is used. A DataSet with no tables throws here.
            DataTable dataSource = this.reportData.Tables[0];

            tw.Formatting = Formatting.Indented;
            tw.Indentation = 3;
            tw.Namespaces = true;

            try
            {
                tw.WriteProcessingInstruction("xml", "version=\"1.0\" encoding=\"utf-8\"");
                tw.WriteStartElement("", "Report", "http://schemas.microsoft.com/sqlserver/reporting/2005/01/reportdefinition");

                Chart.WriteDataSources(tw, dataSource);

                tw.WriteStartElement("", "Body", null);
                tw.WriteStartElement("", "ReportItems", null);
                tw.WriteStartElement("", "Table", null);
                tw.WriteAttributeString("Name", null, dataSource.DataSet.DataSetName + "_Table");
                tw.WriteElementString("DataSetName", dataSource.DataSet.DataSetName);

                tw.WriteStartElement("", "TableColumns", null);
                foreach (DataColumn column in dataSource.Columns)
                {
                    tw.WriteStartElement("", "TableColumn", null);
                    tw.WriteElementString("Width", "1.5in");
                    tw.WriteEndElement();
                }
                tw.WriteEndElement();

                tw.WriteStartElement("", "Header", null);
                this.WriteTableRow(tw, dataSource, "Header", false);
                tw.WriteEndElement();

                tw.WriteStartElement("", "Details", null);
                this.WriteTableRow(tw, dataSource, "Detail", true);
                tw.WriteEndElement();

                tw.WriteEndElement();
                tw.WriteEndElement();
                tw.WriteElementString("Height", "0.5in");
                tw.WriteEndElement();

                tw.WriteElementString("Width", "8.5in");
                tw.WriteEndElement();
                // The writer buffers output, so it is flushed before the builder is read.
                tw.Flush();
                return sb.ToString();
            }

            finally
            {
                tw.Close();
            }
        }

        /// <summary>
        /// Writes one TableRows block with a Textbox per column, named from prefix and the column
        /// index so that names stay unique in the report. A header row holds the column names, a
        /// details row the upper-cased field expressions.
        /// </summary>
        private void WriteTableRow(XmlTextWriter tw, DataTable dataSource, string prefix, bool details)
        {
            tw.WriteStartElement("", "TableRows", null);
            tw.WriteStartElement("", "TableRow", null);
            tw.WriteStartElement("", "TableCells", null);
            for (int intColumn = 0; intColumn < dataSource.Columns.Count; intColumn++)
            {
                string columnName = dataSource.Columns[intColumn].ColumnName;
                tw.WriteStartElement("", "TableCell", null);
                tw.WriteStartElement("", "ReportItems", null);
                tw.WriteStartElement("", "Textbox", null);
                tw.WriteAttributeString("Name", null, prefix + "Textbox" + intColumn);
                tw.WriteElementString("Value", details ? "=Fields!" + columnName.ToUpper() + ".Value" : columnName);
                tw.WriteEndElement();
                tw.WriteEndElement();
                tw.WriteEndElement();
            }
            tw.WriteEndElement();
            tw.WriteElementString("Height", "0.25in");
            tw.WriteEndElement();
            tw.WriteEndElement();
        }
        #endregion
    }
}
