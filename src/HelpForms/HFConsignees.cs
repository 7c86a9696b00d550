/*
 * Lets the user pick a consignee from the Consignees table. On load the form is themed and the
 * grid is filled, with the default consignee sorted first. OK reads the name from the current
 * row's first cell and, if that consignee has no Location ID, asks the user whether to continue.
 * It then makes that name the active consignee, passes it to the owning ElectroPharmacy form's
 * price list and closes with OK. Cancel closes with Cancel and changes nothing.
 */
using System;
using System.Data;
using System.Windows.Forms;
using System.Data.SQLite;
using Электронная_Фармация.Classes;

namespace Электронная_Фармация.HelpForms
{
    public partial class HFConsignees : Form
    {
        /// <summary>
        /// Set by the caller before showing the dialog. When it is null, confirming still stores
        /// the active consignee but no price list is shown.
        /// </summary>
        public ElectroPharmacy ParentForm { get; set; }

        public HFConsignees()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Replaces the grid's data source on each call. If opening the connection or running the
        /// query fails, the exception text is shown and the grid keeps whatever it had before.
        /// </summary>
        void loadingDataAboutConsignees()
        {
            using (var nSQLiteConn = new SQLiteConnection(AppConfig.SqliteConnectionString))
            {
                try
                {
                    nSQLiteConn.Open();

                    // The name must stay the first selected column because the OK handler reads
                    // Cells[0]. Rows with ConsigneesUseAsDefault set sort ahead of the rest, then
                    // rows sort by name.
                    SQLiteDataAdapter nSQLiteDataAdapter2 = new SQLiteDataAdapter(
                        new SQLiteCommand(
                            @"
select ConsigneesName as [Грузополучатель],
       ConsigneesAddress as [Адрес]
from Consignees
order by ConsigneesUseAsDefault desc, ConsigneesName",
                            nSQLiteConn
                        )
                    );
                    DataTable dataTable = new DataTable();
                    nSQLiteDataAdapter2.Fill(dataTable);
                    dgvConsignees.DataSource = dataTable;
                    // With Fill sizing the 45 and 55 weights split the grid width, so the name
                    // column gets 45% and the address 55%, roughly 288 and 352 of the 640-pixel
                    // grid.
                    if (dgvConsignees.Columns.Contains("Грузополучатель"))
                    {
                        dgvConsignees.Columns["Грузополучатель"].FillWeight = 45f;
                    }

                    if (dgvConsignees.Columns.Contains("Адрес"))
                    {
                        dgvConsignees.Columns["Адрес"].FillWeight = 55f;
                    }
                }
                catch (Exception ex)
                {
                    UiDialogs.ShowError($"При загрузке списка получателей возникла ошибка.\n{ex}", "Ошибка", this);
                    return;
                }
            }
                  
        }

        private void btnCloseThis_Click(object sender, EventArgs e)
        {
            this.DialogResult = DialogResult.Cancel;
            this.Close();
        }

        private void btnConfirmConsignee_Click(object sender, EventArgs e)
        {
            // CurrentRow is null when the table has no rows, so the user gets a prompt instead of
            // an exception.
            if (dgvConsignees.CurrentRow == null)
            {
                UiDialogs.ShowInfo("Выберите грузополучателя из списка.", "Грузополучатель", this);
                return;
            }

            // A DBNull or blank name becomes an empty string and is refused the same way as no
            // selection.
            string selectedName = dgvConsignees.CurrentRow.Cells[0].Value?.ToString();
            if (string.IsNullOrWhiteSpace(selectedName))
            {
                UiDialogs.ShowInfo("Выберите грузополучателя из списка.", "Грузополучатель", this);
                return;
            }

            string loc = Электронная_Фармация.Classes.ConsigneeHelper.GetLocationIdByName(selectedName);
            // A missing Location ID does not block the choice. Any answer but Yes keeps the dialog
            // open for another pick, and Yes carries on as if the ID were set.
            if (string.IsNullOrWhiteSpace(loc)
                && UiDialogs.ConfirmYesNo(
                    $"У аптеки «{selectedName}» не задан Location ID.\nПродолжить без него? Заказы этой аптеки нельзя будет отправить, пока ID не заполните.",
                    "Location ID", this) != DialogResult.Yes)
            {
                return;
            }

            // The active consignee is stored before the parent form's price list is refreshed for
            // it.
            Электронная_Фармация.Classes.ConsigneeHelper.SetActiveConsignee(selectedName);
            ParentForm?.showMePriceList(selectedName);

            this.DialogResult = DialogResult.OK;
            this.Close();
        }

        private void HFConsignees_Load(object sender, EventArgs e)
        {
            UiThemeHelper.ApplyToControlTree(this);
            loadingDataAboutConsignees();
        }
    }
}
