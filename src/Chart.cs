/*
 * Builds an RDLC report definition that draws one chart over the first table of a DataSet,
 * returned as XML text or as a UTF-8 memory stream. The constructors store the chart type,
 * subtype, title and two column names, upper-casing the column names. GetRdlcString sorts the rows
 * by the series column to size the chart, writes the Report element, and calls WriteDataSources to
 * emit the data source, the data set and one field per column ahead of the chart body. The series
 * column drives the chart's grouping and labels, and the data column is summed to give each
 * group's value.
 */
using System;
using System.Text;
using System.Data;
using System.Globalization;
using System.Xml;
using System.IO;

namespace MSReportingTest
{
    /// <summary>
    /// Its settings are fixed at construction; each property only returns the field the constructor
    /// set.
    /// </summary>
    public class Chart : IDisposable
    {
        #region Fields
        /// <summary>
        /// Only Tables[0] of this set is charted, and its DataSetName names the data source, the
        /// data set and the chart in the output.
        /// </summary>
        private DataSet reportData;

        /// <summary>
        /// Stored upper-case; summed per series group to give each data point's value and label.
        /// </summary>
        private string dataColumn;

        /// <summary>
        /// Stored upper-case; used to sort the rows, to count series for the height, and as the
        /// group expression and label.
        /// </summary>
        private string seriesColumn;

        private string title;

        private ChartType chartType;

        private ChartSubType chartSubType;
        #endregion

        #region Properties
        public System.Data.DataSet ReportData
        {
            get { return this.reportData; }
        }

        public string SeriesColumn
        {
            get { return this.seriesColumn; }
        }

        public string DataColumn
        {
            get { return this.dataColumn; }
        }

        public string Title
        {
            get { return this.title; }
        }

        public ChartType ChartType
        {
            get { return this.chartType; }
        }

        public ChartSubType ChartSubType
        {
            get { return this.chartSubType; }
        }
        #endregion

        #region Misc. Methods


        /// <summary>
        /// Constructs a chart with the plain subtype.
        /// </summary>
        /// <param name="type"></param>
        /// <param name="reportData"></param>
        /// <param name="title"></param>
        /// <param name="seriesColumn"></param>
        /// <param name="dataColumn"></param>
        public Chart(
              ChartType type,
              DataSet reportData
            , string title
            , string seriesColumn
            , string dataColumn
            )
            : this(type, ChartSubType.Plain, reportData, title, seriesColumn, dataColumn)
        {
        }



        /// <summary>
        /// Both column names are upper-cased so they match the Field names WriteDataSources writes,
        /// which are the table's column names upper-cased; a null column name makes ToUpper throw.
        /// </summary>
        public Chart(
            ChartType type,
            ChartSubType subType,
              DataSet reportData
            , string title
            , string seriesColumn
            , string dataColumn)
        {
            this.chartType = type;
            this.chartSubType = subType;
            this.reportData = reportData;
            this.seriesColumn = seriesColumn.ToUpper();
            this.dataColumn = dataColumn.ToUpper();
            this.title = title;

        }

        /// <summary>
        /// Encodes the text as UTF-8 to match the encoding named in its XML declaration; GetBytes
        /// adds no byte order mark, and the new stream starts at position 0, so it can be read
        /// straight away.
        /// </summary>
        public MemoryStream GetRdlcStream()
        {
            Byte[] rdlcBytes = ASCIIEncoding.UTF8.GetBytes(this.GetRdlcString());
            return new MemoryStream(rdlcBytes);
        }

        /// <summary>
        /// Writes the whole definition through an XmlTextWriter into a StringBuilder and returns
        /// the text; only field names and expressions are written, never the rows themselves.
        /// </summary>
        public string GetRdlcString()
        {
            System.Text.StringBuilder sb = new System.Text.StringBuilder();
            StringWriter textWriter = new StringWriter(sb);

            XmlTextWriter tw = new XmlTextWriter(textWriter);

            // Only the first table is used; a DataSet with no tables makes this index throw.
            DataTable dataSource = 
                this.reportData.Tables[0];

            // The empty filter keeps every row, and the sort expression orders the rows by the
            // series column, so rows with equal series values sit next to each other for the count
            // below.
            DataRow[] sortedRows = dataSource.Select("", this.SeriesColumn);

            // SeriesType holds the previous row's series value, so ChartHeight grows by 0.08 inch
            // each time the value changes, ignoring case.
            string SeriesType = "";
            double ChartHeight = 0;
            foreach (DataRow row in sortedRows)
            {
                if (String.Compare(SeriesType, row[SeriesColumn].ToString(), true) != 0)
                {
                    ChartHeight = ChartHeight + .08;
                    SeriesType = row[SeriesColumn].ToString();
                }
            }

            // Three distinct series values give 0.24, which is raised to the 5 inch minimum; the
            // height passes 5 only after 63 changes, at about 5.04. A first value equal to the
            // empty string adds nothing, because SeriesType starts empty.
            if (ChartHeight < 5)
            {
                ChartHeight = 5;
            }
            tw.Formatting = Formatting.Indented;
            tw.Indentation = 3;

            tw.Namespaces = true;

            try
            {
                // The declaration is written as a processing instruction so that it names utf-8,
                // matching GetRdlcStream's encoding, although the underlying StringWriter reports
                // UTF-16.
                tw.WriteProcessingInstruction("xml", "version=\"1.0\" encoding=\"utf-8\"");
                // The Report element declares the 2005 report definition namespace as its default;
                // later elements pass a null namespace, so they stay in that namespace without
                // repeating the declaration.
                tw.WriteStartElement("", "Report", "http://schemas.microsoft.com/sqlserver/reporting/2005/01/reportdefinition");

                tw.WriteStartElement("", "BottomMargin", null);
                tw.WriteString("0.5in");
                tw.WriteEndElement();

                tw.WriteStartElement("", "RightMargin", null);
                tw.WriteString("0.5in");
                tw.WriteEndElement();

                tw.WriteStartElement("", "InteractiveWidth", null);
                tw.WriteString("8.5in");
                tw.WriteEndElement();

                // Data sources, data sets and fields are written before Body; the chart's field
                // expressions refer to the names written there.
                WriteDataSources(tw, dataSource);

                tw.WriteStartElement("", "Body", null);
                tw.WriteStartElement("", "ReportItems", null);
                tw.WriteStartElement("", "Chart", null);
                // The chart name comes from the data set name, so CustomerData gives
                // CustomerData_Chart.
                tw.WriteAttributeString("Name", null, dataSource.DataSet.DataSetName + "_Chart");

                tw.WriteStartElement("", "Legend", null);
                tw.WriteStartElement("", "Visible", null);
                tw.WriteString("true");
                tw.WriteEndElement();
                tw.WriteStartElement("", "Style", null);
                tw.WriteStartElement("", "BorderStyle", null);
                tw.WriteStartElement("", "Default", null);
                tw.WriteString("Solid");
                tw.WriteEndElement();
                tw.WriteEndElement();
                tw.WriteEndElement();
                tw.WriteStartElement("", "Position", null);
                tw.WriteString("LeftCenter");
                tw.WriteEndElement();
                tw.WriteEndElement();


                tw.WriteStartElement("", "Subtype", null);
                // Subtype, and Type further down, are written as the strings StringEnumerator
                // returns for the enum values.
                tw.WriteString(StringEnumerator.GetStringValue(this.ChartSubType));
                tw.WriteEndElement();


                tw.WriteStartElement("", "Title", null);
                tw.WriteStartElement("", "Caption", null);
                tw.WriteString(this.Title);
                tw.WriteEndElement();
                tw.WriteEndElement();

                tw.WriteStartElement("", "Height", null);
                // The number is formatted with the invariant culture, so the decimal mark is a point.
                // The Body height below uses the same value, so the body is as tall as the chart.
                tw.WriteString(ChartHeight.ToString(CultureInfo.InvariantCulture) + " in");
                tw.WriteEndElement();
                tw.WriteStartElement("", "PointWidth", null);
                tw.WriteString("0");
                tw.WriteEndElement();
                tw.WriteStartElement("", "Left", null);
                tw.WriteString("0.1 in");
                tw.WriteEndElement();
                tw.WriteStartElement("", "ThreeDProperties", null);
                tw.WriteStartElement("", "Enabled", null);
                tw.WriteString("true");
                tw.WriteEndElement();
                tw.WriteStartElement("", "Rotation", null);
                tw.WriteString("30");
                tw.WriteEndElement();
                tw.WriteStartElement("", "Inclination", null);
                tw.WriteString("30");
                tw.WriteEndElement();
                tw.WriteStartElement("", "Shading", null);
                tw.WriteString("Real");
                tw.WriteEndElement();
                tw.WriteStartElement("", "WallThickness", null);
                tw.WriteString("50");
                tw.WriteEndElement();
                tw.WriteEndElement();
                // The dynamic series grouping makes one series for each distinct series column
                // value, labelled with that value; the expressions use the upper-case Field names.
                tw.WriteStartElement("", "SeriesGroupings", null);
                tw.WriteStartElement("", "SeriesGrouping", null);
                tw.WriteStartElement("", "DynamicSeries", null);
                tw.WriteStartElement("", "Grouping", null);
                tw.WriteAttributeString("Name", null, "SeriesGrouping");
                tw.WriteStartElement("", "GroupExpressions", null);
                tw.WriteStartElement("", "GroupExpression", null);
                tw.WriteString("=Fields!" + this.SeriesColumn + ".Value");
                tw.WriteEndElement();
                tw.WriteEndElement();
                tw.WriteEndElement();
                tw.WriteStartElement("", "Label", null);
                tw.WriteString("=Fields!" + this.SeriesColumn + ".Value");
                tw.WriteEndElement();
                tw.WriteEndElement();
                tw.WriteEndElement();
                tw.WriteEndElement();
                tw.WriteStartElement("", "Top", null);
                tw.WriteString("0.1 in");
                tw.WriteEndElement();
                tw.WriteStartElement("", "PlotArea", null);
                tw.WriteStartElement("", "Style", null);
                tw.WriteStartElement("", "BorderStyle", null);
                tw.WriteStartElement("", "Default", null);
                tw.WriteString("Solid");
                tw.WriteEndElement();
                tw.WriteEndElement();
                tw.WriteStartElement("", "BackgroundColor", null);
                tw.WriteString("White");
                tw.WriteEndElement();
                tw.WriteEndElement();
                tw.WriteEndElement();
                tw.WriteStartElement("", "ZIndex", null);
                tw.WriteString("1");
                tw.WriteEndElement();
                tw.WriteStartElement("", "Type", null);
                tw.WriteString(StringEnumerator.GetStringValue(this.ChartType));
                tw.WriteEndElement();
                tw.WriteStartElement("", "Width", null);
                tw.WriteString("8.5 in");
                tw.WriteEndElement();
                tw.WriteStartElement("", "Palette", null);
                tw.WriteString("Excel");
                tw.WriteEndElement();
                tw.WriteStartElement("", "ChartData", null);
                tw.WriteStartElement("", "ChartSeries", null);
                tw.WriteStartElement("", "DataPoints", null);
                tw.WriteStartElement("", "DataPoint", null);
                tw.WriteStartElement("", "DataValues", null);
                tw.WriteStartElement("", "DataValue", null);
                tw.WriteStartElement("", "Value", null);
                // Each data point's value is the sum of the data column over the rows of its
                // series group, and the same sum is shown as the visible data label.
                tw.WriteString("=Sum(Fields!" + this.DataColumn + ".Value)");
                tw.WriteEndElement();
                tw.WriteEndElement();
                tw.WriteEndElement();
                tw.WriteStartElement("", "DataLabel", null);
                tw.WriteStartElement("", "Value", null);
                tw.WriteString("=Sum(Fields!" + this.DataColumn + ".Value)");
                tw.WriteEndElement();
                tw.WriteStartElement("", "Visible", null);
                tw.WriteString("true");
                tw.WriteEndElement();
                tw.WriteEndElement();
                tw.WriteStartElement("", "Marker", null);
                tw.WriteStartElement("", "Size", null);
                tw.WriteString("6pt");
                tw.WriteEndElement();
                tw.WriteEndElement();
                tw.WriteEndElement();
                tw.WriteEndElement();
                tw.WriteEndElement();
                tw.WriteEndElement();
                tw.WriteStartElement("", "Style", null);
                tw.WriteStartElement("", "BackgroundColor", null);
                tw.WriteString("White");
                tw.WriteEndElement();
                tw.WriteEndElement();
                tw.WriteEndElement();
                tw.WriteEndElement();
                tw.WriteStartElement("", "Height", null);
                tw.WriteString(ChartHeight.ToString(CultureInfo.InvariantCulture) + " in");
                tw.WriteEndElement();
                tw.WriteEndElement();
                tw.WriteStartElement("", "LeftMargin", null);
                tw.WriteString("0.5in");
                tw.WriteEndElement();
                tw.WriteStartElement("", "Width", null);
                tw.WriteString("8.66667in");
                tw.WriteEndElement();
                tw.WriteStartElement("", "InteractiveHeight", null);
                tw.WriteString("11in");
                tw.WriteEndElement();
                tw.WriteStartElement("", "Language", null);
                tw.WriteString("en-US");
                tw.WriteEndElement();
                tw.WriteStartElement("", "TopMargin", null);
                tw.WriteString("0.5in");
                tw.WriteEndElement();
                tw.WriteEndElement();
                // Flush pushes buffered output into the StringWriter so sb holds the whole
                // document before it is read; Close in finally releases the writer even when
                // writing throws.
                tw.Flush();
                return sb.ToString();
            }

            catch
            {
                throw;
            }

            finally
            {
                tw.Close();
            }
        }

        /// <summary>
        /// Writes the DataSources and DataSets blocks, with one Field per column of dataSource.
        /// </summary>
        internal static void WriteDataSources(XmlTextWriter tw, DataTable dataSource)
        {
            int intFieldCount = dataSource.Columns.Count;

            tw.WriteStartElement("DataSources");
            tw.WriteStartElement("DataSource");
            tw.WriteAttributeString("Name", null, dataSource.DataSet.DataSetName);
            tw.WriteStartElement("ConnectionProperties");
            // The connection properties and query text are fixed values; a locally processed
            // report takes its rows from the data source handed to the viewer, not from this
            // query.
            tw.WriteElementString("DataProvider", "Oracle");
            tw.WriteElementString("ConnectString", "ItsaSecret");
            tw.WriteElementString("IntegratedSecurity", "true");
            tw.WriteEndElement();
            tw.WriteEndElement();
            tw.WriteEndElement();

            tw.WriteStartElement("DataSets");
            tw.WriteStartElement("DataSet");
            // The data set, its DataSourceName reference and the data source all use the
            // DataSetName, which ties the query to the data source above.
            tw.WriteAttributeString("Name", null, dataSource.DataSet.DataSetName);
            tw.WriteStartElement("Query");
            tw.WriteElementString("DataSourceName", dataSource.DataSet.DataSetName);
            tw.WriteElementString("CommandType", "Text");
            tw.WriteElementString("CommandText", "wouldntyouliketoknow");
            tw.WriteElementString("Timeout", "30");
            tw.WriteEndElement();

            tw.WriteStartElement("Fields");
            // Each field's Name and DataField are the column name upper-cased, so FirstName
            // becomes FIRSTNAME, the form that the constructor's upper-cased column names and the
            // chart expressions use.
            for (int intReportField = 0; intReportField < intFieldCount; intReportField++)
            {
                tw.WriteStartElement("Field");
                tw.WriteAttributeString("Name", null, dataSource.Columns[intReportField].ColumnName.ToUpper());
                tw.WriteElementString("DataField", null, dataSource.Columns[intReportField].ColumnName.ToUpper());
                tw.WriteEndElement();
            }
            tw.WriteEndElement();
            tw.WriteEndElement();
            tw.WriteEndElement();
        }
        #endregion

        #region IDisposable Members

        /// <summary>
        /// Dispose(true) goes to the virtual overload, which does nothing here; a subclass can
        /// override it to release its own resources.
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
        }
        protected virtual void Dispose(bool disposing)
        {
        }
        #endregion
    }
}
