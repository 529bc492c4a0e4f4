/*
 * Shows a Form1 and reads the grid that the ReportViewer control fills. It checks the title and
 * that the grid is visible, which means every named data source was supplied. It also checks the
 * three column headers and the three customer rows, each flattened to its cell values joined by
 * spaces.
 */
using System.Linq;
using System.Windows.Forms;
using Microsoft.Reporting.WinForms;
using Xunit;

namespace MSReportingTest.Tests
{
    public class Form1Tests
    {
        [Fact]
        public void ShownFormDisplaysTheCustomerReport()
        {
            using (Form1 form = new Form1())
            {
                form.Show();
                DataGridView grid = form.Controls.OfType<ReportViewer>().Single().Controls.OfType<DataGridView>().Single();

                Assert.Equal("My Report", form.Text);
                Assert.True(grid.Visible);
                Assert.Equal(new[] { "Id", "FirstName", "LastName" }, grid.Columns.Cast<DataGridViewColumn>().Select(c => c.HeaderText));
                Assert.Equal(
                    new[] { "1 Clark Kent", "2 Lois Lane", "3 Bruce Wayne" },
                    grid.Rows.Cast<DataGridViewRow>().Select(r => string.Join(" ", r.Cells.Cast<DataGridViewCell>().Select(c => c.Value))));
            }
        }
    }
}
