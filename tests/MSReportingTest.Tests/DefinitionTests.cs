/*
 * Checks Rdlc and Chart by parsing the streams they return as XML and querying them by XPath, with
 * the RDL 2005 namespace bound to the prefix r. Sales builds the shared input: a DataSet named
 * SalesData holding one table with a Region column and a double Amount column. The tests cover the
 * table layout and its binding, chart type names and aggregate expressions, the chart height rule
 * and its independence from culture, and the exceptions that bad input raises.
 */
using System;
using System.Data;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading;
using System.Xml;
using Xunit;

namespace MSReportingTest.Tests
{
    public class DefinitionTests
    {
        private const string RdlNamespace = "http://schemas.microsoft.com/sqlserver/reporting/2005/01/reportdefinition";

        /// <summary>
        /// Every row gets Amount 1.0, so calls differ only in the number and spelling of regions;
        /// with no regions the table has its columns but no rows.
        /// </summary>
        private static DataSet Sales(params string[] regions)
        {
            DataSet ds = new DataSet("SalesData");
            DataTable dt = ds.Tables.Add("Sales");
            dt.Columns.Add("Region");
            dt.Columns.Add("Amount", typeof(double));
            foreach (string region in regions)
            {
                dt.Rows.Add(region, 1.0);
            }
            return ds;
        }

        private static XmlDocument Read(MemoryStream stream, out XmlNamespaceManager ns)
        {
            // If anything, such as a byte order mark, came before the XML declaration, byte 0
            // would not be '<'. ToArray leaves Position at 0, so Load still reads from the start.
            Assert.Equal((byte)'<', stream.ToArray()[0]);
            XmlDocument doc = new XmlDocument();
            doc.Load(stream);
            ns = new XmlNamespaceManager(doc.NameTable);
            ns.AddNamespace("r", RdlNamespace);
            return doc;
        }

        private static string[] Texts(XmlDocument doc, XmlNamespaceManager ns, string xpath)
        {
            // Results come in document order, so comparing arrays also checks the column order.
            return doc.SelectNodes(xpath, ns).Cast<XmlNode>().Select(n => n.InnerText).ToArray();
        }

        [Fact]
        public void RdlcWritesATableOverTheFirstTableBoundByDataSetName()
        {
            XmlNamespaceManager ns;
            XmlDocument doc = Read(new Rdlc(Sales("North")).GetRdlcStream(), out ns);

            Assert.Equal("SalesData", doc.SelectSingleNode("/r:Report/r:DataSources/r:DataSource/@Name", ns).Value);
            // The DataField values are upper-cased even though the columns are named Region and
            // Amount, so they match the upper-cased names in the detail expressions checked below.
            Assert.Equal(new[] { "REGION", "AMOUNT" }, Texts(doc, ns, "/r:Report/r:DataSets/r:DataSet[@Name='SalesData']/r:Fields/r:Field/r:DataField"));
            XmlNode table = doc.SelectSingleNode("/r:Report/r:Body/r:ReportItems/r:Table", ns);
            Assert.Equal("SalesData", table.SelectSingleNode("r:DataSetName", ns).InnerText);
            Assert.Equal(2, table.SelectNodes("r:TableColumns/r:TableColumn", ns).Count);
            Assert.Equal(new[] { "Region", "Amount" }, Texts(doc, ns, "//r:Table/r:Header//r:Textbox/r:Value"));
            Assert.Equal(new[] { "=Fields!REGION.Value", "=Fields!AMOUNT.Value" }, Texts(doc, ns, "//r:Table/r:Details//r:Textbox/r:Value"));
            string[] names = Texts(doc, ns, "//r:Textbox/@Name");
            // The header and detail rows give two textboxes each; four distinct names show that
            // the Header and Detail prefixes keep them apart.
            Assert.Equal(4, names.Distinct().Count());
        }

        [Fact]
        public void ChartWritesTypesAndSumsPerSeriesOnUpperCasedNames()
        {
            XmlNamespaceManager ns;
            XmlDocument doc = Read(new Chart(ChartType.Pie, ChartSubType.Exploded, Sales("North", "South"), "Sales", "Region", "Amount").GetRdlcStream(), out ns);
            XmlNode chart = doc.SelectSingleNode("/r:Report/r:Body/r:ReportItems/r:Chart", ns);

            Assert.Equal("Pie", chart.SelectSingleNode("r:Type", ns).InnerText);
            Assert.Equal("Exploded", chart.SelectSingleNode("r:Subtype", ns).InnerText);
            Assert.Equal("=Fields!REGION.Value", chart.SelectSingleNode(".//r:GroupExpression", ns).InnerText);
            // The chart sums the value column within each series group rather than plotting raw
            // rows.
            Assert.Equal("=Sum(Fields!AMOUNT.Value)", chart.SelectSingleNode(".//r:DataValue/r:Value", ns).InnerText);
        }

        [Fact]
        public void ChartHeightHasAFiveInchFloorAndGrowsPastSixtyTwoSeriesValues()
        {
            Func<string[], double> height = regions =>
            {
                XmlNamespaceManager ns;
                XmlDocument doc = Read(new Chart(ChartType.Column, Sales(regions), "Sales", "Region", "Amount").GetRdlcStream(), out ns);
                // Height is written as a number followed by " in", for example "5.04 in"; the unit
                // is stripped and the rest is parsed with the invariant culture.
                return double.Parse(doc.SelectSingleNode("//r:Chart/r:Height", ns).InnerText.Replace(" in", ""), CultureInfo.InvariantCulture);
            };
            string[] sixtyTwo = Enumerable.Range(0, 62).Select(i => "R" + i).ToArray();

            // The expected heights fit 0.08 in per distinct series value with a 5 in floor. 62 ×
            // 0.08 = 4.96, which the floor raises to 5. With X and x counted once there are 63
            // values, and 63 × 0.08 = 5.04.
            Assert.Equal(5, height(sixtyTwo));
            // Values equal but for case count once.
            Assert.Equal(5.04, height(sixtyTwo.Concat(new[] { "X", "x" }).ToArray()), 6);
            // A comma decimal mark in the current culture still writes a point.
            CultureInfo culture = Thread.CurrentThread.CurrentCulture;
            // de-DE writes 5.04 as "5,04". The invariant parse above treats the comma as a group
            // separator and would read that as 504, so this assertion catches output that depends
            // on culture.
            Thread.CurrentThread.CurrentCulture = new CultureInfo("de-DE");
            try
            {
                Assert.Equal(5.04, height(sixtyTwo.Concat(new[] { "X" }).ToArray()), 6);
            }
            finally
            {
                // Restored in finally so that a failing assertion does not leave de-DE on the
                // thread for later tests.
                Thread.CurrentThread.CurrentCulture = culture;
            }
        }

        [Fact]
        public void BadInputThrows()
        {
            // With a null category column, the constructor itself throws, before any stream is
            // requested.
            Assert.Throws<NullReferenceException>(() => new Chart(ChartType.Line, Sales(), "Sales", null, "Amount"));
            // A DataSet with no tables makes Tables[0] throw inside GetRdlcString.
            Assert.Throws<IndexOutOfRangeException>(() => new Rdlc(new DataSet()).GetRdlcStream());
            // Here the constructor succeeds and only GetRdlcStream throws, so an empty DataSet is
            // first noticed when the definition is written.
            Assert.Throws<IndexOutOfRangeException>(() => new Chart(ChartType.Line, new DataSet(), "Sales", "Region", "Amount").GetRdlcStream());
        }
    }
}
