// Plain stand-in for Microsoft's ReportViewer WinForms control, which no package registry here
// serves. Only the members this project calls: it reads the loaded RDLC definition, binds each
// DataSet it names to the ReportDataSource of that name, and shows the first Table as plain text
// in a grid. Charts and other report items are not drawn.
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using System.Xml;

namespace Microsoft.Reporting.WinForms
{
    public class ReportDataSource
    {
        public ReportDataSource(string name, DataTable value)
        {
            Name = name;
            Value = value;
        }

        public string Name { get; }

        /// <summary>
        /// Value is typed DataTable and read-only here, whereas the real ReportDataSource exposes
        /// Value as a settable object that also accepts other data sources such as lists.
        /// </summary>
        public DataTable Value { get; }
    }

    public class LocalReport
    {
        public IList<ReportDataSource> DataSources { get; } = new List<ReportDataSource>();

        internal XmlDocument Definition { get; } = new XmlDocument();

        public void LoadReportDefinition(Stream definition)
        {
            Definition.Load(definition);
        }
    }

    public class ReportViewer : Control
    {
        private static readonly Regex FieldValue = new Regex(@"^=Fields!(\w+)\.Value$");

        private readonly DataGridView grid = new DataGridView { Dock = DockStyle.Fill, ReadOnly = true, AllowUserToAddRows = false, RowHeadersVisible = false };

        private readonly Label message = new Label { Dock = DockStyle.Fill, Visible = false };

        public ReportViewer()
        {
            Controls.Add(grid);
            Controls.Add(message);
        }

        public LocalReport LocalReport { get; } = new LocalReport();

        public void RefreshReport()
        {
            XmlDocument definition = LocalReport.Definition;
            XmlNamespaceManager ns = new XmlNamespaceManager(definition.NameTable);
            ns.AddNamespace("r", definition.DocumentElement.NamespaceURI);
            grid.Columns.Clear();

            var data = new Dictionary<string, DataTable>();
            foreach (XmlElement dataSet in definition.SelectNodes("/r:Report/r:DataSets/r:DataSet", ns))
            {
                string name = dataSet.GetAttribute("Name");
                ReportDataSource source = LocalReport.DataSources.FirstOrDefault(s => s.Name == name);
                if (source == null)
                {
                    message.Text = $"A data source instance has not been supplied for the data source '{name}'.";
                    message.Visible = true;
                    grid.Visible = false;
                    return;
                }
                data[name] = source.Value;
            }
            message.Visible = false;
            grid.Visible = true;

            XmlNode table = definition.SelectSingleNode("/r:Report/r:Body/r:ReportItems/r:Table", ns);
            if (table == null)
            {
                return;
            }
            string dataSetName = table.SelectSingleNode("r:DataSetName", ns).InnerText;
            var dataFields = new Dictionary<string, string>();
            foreach (XmlElement field in definition.SelectNodes($"/r:Report/r:DataSets/r:DataSet[@Name='{dataSetName}']/r:Fields/r:Field", ns))
            {
                dataFields[field.GetAttribute("Name")] = field.SelectSingleNode("r:DataField", ns).InnerText;
            }

            XmlNodeList header = table.SelectNodes("r:Header//r:Textbox/r:Value", ns);
            XmlNodeList details = table.SelectNodes("r:Details//r:Textbox/r:Value", ns);
            for (int i = 0; i < details.Count; i++)
            {
                grid.Columns.Add("Column" + i, i < header.Count ? header[i].InnerText : "");
            }
            foreach (DataRow row in data[dataSetName].Rows)
            {
                grid.Rows.Add(details.Cast<XmlNode>().Select(value => Evaluate(value.InnerText, row, dataFields)).ToArray());
            }
        }

        // Reads =Fields!X.Value from the column that Field X's DataField names; any other text
        // stands as it is.
        private static object Evaluate(string value, DataRow row, Dictionary<string, string> dataFields)
        {
            Match match = FieldValue.Match(value);
            // Only a bare =Fields!X.Value is looked up; any other expression, such as =Sum(...),
            // is shown as its literal text, unlike the real viewer, which evaluates report
            // expressions.
            return match.Success ? row[dataFields[match.Groups[1].Value]] : value;
        }
    }
}
