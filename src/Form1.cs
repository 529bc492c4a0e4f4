/*
 * Shows a locally processed report in a ReportViewer that fills the form. On Load the form builds
 * a small in-memory customer table and names both the table and its DataSet. It adds the table to
 * the viewer under the DataSet's name, loads the definition stream that Rdlc produces from that
 * DataSet, and refreshes the viewer so it renders.
 */
using System;
using System.Data;
using System.Drawing;

using System.ComponentModel;
using System.Windows.Forms;

using Microsoft.Reporting.WinForms;

namespace MSReportingTest
{
    public class Form1 : System.Windows.Forms.Form
    {
        private Microsoft.Reporting.WinForms.ReportViewer reportViewer1;
        
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        #region Constructors
        public Form1()
        {
            //
            // Required for Windows Form Designer support.
            //
            InitializeComponent();
        }
        #endregion

        #region Private Methods

        #region UI Methods
        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose( bool disposing )
        {
            if( disposing && components != null )
            {
                components.Dispose();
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
            this.reportViewer1 = new Microsoft.Reporting.WinForms.ReportViewer();
            this.SuspendLayout();
            // 
            // reportViewer1
            // 
            this.reportViewer1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.reportViewer1.Location = new System.Drawing.Point(0, 0);
            this.reportViewer1.Name = "reportViewer1";
            this.reportViewer1.Size = new System.Drawing.Size(534, 264);
            this.reportViewer1.TabIndex = 0;
            // 
            // Form1
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(534, 264);
            this.Controls.Add(this.reportViewer1);
            this.Name = "Form1";
            this.Text = "My Report";
            this.Load += new System.EventHandler(this.Form1_Load);
            this.ResumeLayout(false);

        }
        #endregion

        #endregion

        #region Misc. Methods
        private void Form1_Load(object sender, System.EventArgs e)
        {
            // The table belongs to the DataSet that GetCustomerData created, so DataSet is not
            // null here, and the name set on it is the one the report definition uses.
            DataTable ReportData = this.GetCustomerData();
            ReportData.TableName = "CustomerDataTable";
            DataSet ReportDataSet = ReportData.DataSet;
            ReportDataSet.DataSetName = "CustomerData";

            Rdlc rdlc = new Rdlc( ReportDataSet );

            // The data source name must equal the data set name in the loaded definition, or the
            // viewer cannot bind the rows to the report.
            this.reportViewer1.LocalReport.DataSources.Add(
                new ReportDataSource(ReportDataSet.DataSetName, ReportData));

            //using an RDLC loaded from a stream
            this.reportViewer1.LocalReport.LoadReportDefinition(rdlc.GetRdlcStream());
            // This is called after both the data source and the definition are in place, and it
            // starts rendering.
            this.reportViewer1.RefreshReport();
        }

        private DataTable GetCustomerData()
        {
            DataSet ds = new DataSet();
            DataTable dt = new DataTable();
            ds.Tables.Add(dt);

            // Columns added by name alone are string columns, so the Id values 1, 2 and 3 are
            // stored as text.
            dt.Columns.Add("Id");
            dt.Columns.Add("FirstName");
            dt.Columns.Add("LastName");
            dt.Rows.Add(new object[] { 1, "Clark", "Kent" });
            dt.Rows.Add(new object[] { 2, "Lois", "Lane" });
            dt.Rows.Add(new object[] { 3, "Bruce", "Wayne" });
            return dt;
        }
        #endregion

        #endregion
    }
}
