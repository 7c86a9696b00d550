/*
 * Checks FDebug. Picking the "Список таблиц" template must fill and colour the SQL box, and its
 * SELECT must list PriceList. For an INSERT with an @name parameter, the scan must add a text box
 * whose value is bound when the script runs.
 */
using System.Data;
using System.Linq;
using System.Windows.Forms;
using Xunit;
using Электронная_Фармация.Forms;

namespace ElectronicPharmacy.Tests
{
    public class SqlDebugTests : TestProfile
    {
        [Fact]
        public void TemplateSelectFillsTheGridAndAChangeBindsItsParameter() => OnUiThread(() =>
        {
            Show(new FCheckDatabaseIntegrary());
            var debug = Show(new FDebug());
            var templates = Find<ListBox>(debug, "listTemplates");
            var sql = Find<RichTextBox>(debug, "RTXT_Sql");

            templates.SelectedIndex = templates.Items.IndexOf("Список таблиц");
            // The sleep and DoEvents give the colouring time and messages to run before the
            // colours are read.
            System.Threading.Thread.Sleep(300);
            Application.DoEvents();
            // The first six characters are expected in blue, and the quoted 'view', six characters
            // with its quotes, in dark red.
            sql.Select(0, 6);
            Assert.Equal(System.Drawing.Color.Blue.ToArgb(), sql.SelectionColor.ToArgb());
            sql.Select(sql.Text.IndexOf("'view'"), 6);
            Assert.Equal(System.Drawing.Color.DarkRed.ToArgb(), sql.SelectionColor.ToArgb());
            Find<Button>(debug, "btnExecuteSelectSqlScript").PerformClick();
            var tables = (DataTable)Find<DataGridView>(debug, "dgvSelectCommand").DataSource;
            Assert.Contains(tables.Rows.Cast<DataRow>(), r => (string)r[0] == "PriceList");

            sql.Text = "INSERT INTO Suppliers (codeSuppliers, SuppliersName) VALUES (1, @name);";
            Find<Button>(debug, "btnScanParams").PerformClick();
            // The scan names the parameter's box param_ followed by the name without @.
            Find<TextBox>(debug, "param_name").Text = "Фармаком";
            Find<Button>(debug, "btnExecuteSqlScript").PerformClick();

            Assert.Equal("Фармаком", Scalar("SELECT SuppliersName FROM Suppliers"));
            // The status line must report one affected row for the single insert.
            Assert.StartsWith("Выполнено. Затронуто строк: 1", Find<Label>(debug, "lblStatus").Text);
        });
    }
}
