/*
 * A WinForms dialog that lists consignees from the SQLite Consignees table in a grid and writes
 * back only edited addresses. On load it applies the theme, fills the grid from the local table,
 * then runs a silent server sync that refreshes the grid again. Every fill puts a new DataTable in
 * the grid's DataSource, and the search, save and default handlers all work on that table. Save
 * sends changed addresses in one transaction, records the current row's name in
 * SelectedConsigneeNameAfterSave and closes with OK.
 */
using System;
using System.Data;
using System.Data.SQLite;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using Электронная_Фармация.Classes;
using Электронная_Фармация.Properties;

namespace Электронная_Фармация.Forms
{
    /// <summary>
    /// Справочник грузополучателей (аптек) в SQLite; список подтягивается с сервера.
    /// </summary>
    public partial class FConsignees : Form
    {
        /// <summary>После успешного сохранения — какая аптека активна (для вызывающей формы без перечитывания БД).</summary>
        public string SelectedConsigneeNameAfterSave { get; private set; } = string.Empty;

        public FConsignees()
        {
            InitializeComponent();
        }

        /// <summary>
        /// The local rows are shown before the awaited sync, so the grid has content while the
        /// network call runs. On load the sync is silent, so failures are only logged.
        /// </summary>
        private async void FConsignees_Load(object sender, EventArgs e)
        {
            UiThemeHelper.ApplyToControlTree(this);
            btnAdd.Text = "С сервера";
            showMeContentFromConsigneesTable();
            await SyncFromServerAsync(silent: true);
        }

        /// <summary>
        /// Each call replaces the grid's DataTable, so unsaved address edits and any active search
        /// filter are lost. If the query fails, a message box shows the error and the grid keeps
        /// its previous contents.
        /// </summary>
        private void showMeContentFromConsigneesTable()
        {
            using (var cn = new SQLiteConnection(AppConfig.SqliteConnectionString))
            {
                const string sql = @"
select [idConsignees] as [Id],
[codeConsignees] as [Код],
[ConsigneesName] as [Наименование],
[ConsigneesAddress] as [Адрес],
ifnull([LocationId], '') as [Location ID],
[ConsigneesUseAsDefault] as [По умолчанию]
from [Consignees]
order by [ConsigneesUseAsDefault] desc, [ConsigneesName]";
                try
                {
                    cn.Open();
                    var cmd = new SQLiteCommand(sql, cn);
                    var tbl = new DataTable();
                    var adapter = new SQLiteDataAdapter(cmd);
                    adapter.Fill(tbl);
                    dgvConsignees.DataSource = tbl;
                    // The Id column is hidden but kept, because btnSave_Click reads row["Id"] to
                    // key its UPDATE.
                    if (dgvConsignees.Columns.Contains("Id"))
                    {
                        dgvConsignees.Columns["Id"].Visible = false;
                    }

                    foreach (DataGridViewColumn col in dgvConsignees.Columns)
                    {
                        // Only the address stays editable, which matches the single column that
                        // the save UPDATE writes.
                        col.ReadOnly = col.Name != "Адрес";
                    }
                }
                catch (Exception ex)
                {
                    MessageBox.Show(
                        $"Возникла ошибка при заполнении данных о грузополучателях.\nТекст ошибки:\n{ex}",
                        "Ошибка", MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
            }
        }

        private void txtInteractiveShowMeConsignees_KeyPress(object sender, KeyPressEventArgs e)
        {
            // Enter filters the current table in place, with no database query. A search that
            // matches nothing, or a grid without a DataTable or without rows, reloads the full
            // list instead of leaving the grid empty.
            if (e.KeyChar == (char)Keys.Enter)
            {
                if (dgvConsignees.Rows.Count > 0)
                {
                    if (dgvConsignees.DataSource is DataTable tbl)
                    {
                        // Quotes are doubled and the like wildcards *, % and brackets are enclosed in
                        // brackets, so typed text cannot break the RowFilter expression; the like
                        // pattern matches the name anywhere, not only at its start.
                        tbl.DefaultView.RowFilter = "[Наименование] like '%"
                            + Regex.Replace(txtInteractiveShowMeConsignees.Text, @"[\[\]*%]", "[$0]").Replace("'", "''") + "%'";
                        if (dgvConsignees.Rows.Count == 0)
                        {
                            showMeContentFromConsigneesTable();
                        }
                    }
                    else
                    {
                        showMeContentFromConsigneesTable();
                    }
                }
                else
                {
                    showMeContentFromConsigneesTable();
                }
                // The box is cleared after each search. Pressing Enter again on the empty box
                // builds "like '%%'", which removes the name restriction.
                txtInteractiveShowMeConsignees.Text = string.Empty;
            }
        }

        private void btnSave_Click(object sender, EventArgs e)
        {
            if (!(dgvConsignees.DataSource is DataTable tbl))
            {
                return;
            }

            // EndEdit pushes a cell that is still being edited into the DataTable. Without it that
            // row could stay Unchanged and be skipped.
            dgvConsignees.EndEdit();
            var savedName = dgvConsignees.CurrentRow?.Cells["Наименование"]?.Value?.ToString()?.Trim() ?? string.Empty;
            SelectedConsigneeNameAfterSave = savedName;

            using (var cn = new SQLiteConnection(AppConfig.SqliteConnectionString))
            {
                cn.Open();
                // All updates share one transaction. If any ExecuteNonQuery throws, Commit is not
                // reached, disposing the transaction rolls the work back, and the exception leaves
                // this handler uncaught.
                using (var tx = cn.BeginTransaction())
                {
                    foreach (DataRow row in tbl.Rows)
                    {
                        // Rows the user did not touch are skipped, so only edited addresses cause
                        // an UPDATE.
                        if (row.RowState == DataRowState.Unchanged)
                        {
                            continue;
                        }

                        const string updSql = @"UPDATE Consignees
                              SET ConsigneesAddress = @address
                              WHERE idConsignees = @id";
                        using (var cmd = new SQLiteCommand(updSql, cn, tx))
                        {
                            cmd.Parameters.AddWithValue("@address", row["Адрес"]?.ToString() ?? string.Empty);
                            cmd.Parameters.AddWithValue("@id", Convert.ToInt64(row["Id"]));
                            cmd.ExecuteNonQuery();
                        }
                    }

                    tx.Commit();
                }
            }

            // AcceptChanges marks the saved rows Unchanged, so a later save does not send them
            // again.
            tbl.AcceptChanges();
            ToastNotification.ShowSuccess("Грузополучатели сохранены");
            // The active consignee is set only when the current row had a non-blank name, but the
            // dialog still closes with OK either way.
            if (!string.IsNullOrWhiteSpace(savedName))
            {
                ConsigneeHelper.SetActiveConsignee(savedName);
            }
            DialogResult = DialogResult.OK;
            Close();
        }

        /// <summary>
        /// Грузополучатели не добавляются вручную: список синхронизируется с сервера.
        /// </summary>
        private async void btnAdd_Click(object sender, EventArgs e)
        {
            await SyncFromServerAsync(silent: false);
        }

        /// <summary>Подтягивает грузополучателей этой организации из веб-кабинета покупателя.</summary>
        private async System.Threading.Tasks.Task SyncFromServerAsync(bool silent)
        {
            try
            {
                // The button is disabled while the request is awaited so that syncs cannot
                // overlap. The finally block re-enables it, even after the early return for a
                // missing token.
                btnAdd.Enabled = false;
                var api = new ApiClient(null);
                if (!api.IsAuthenticated)
                {
                    // If the client is not already authenticated, the token stored in settings is
                    // used. With no token, a silent run ends quietly and a manual run tells the
                    // user to sign in first.
                    var t = Settings.Default.stringToken;
                    if (string.IsNullOrWhiteSpace(t))
                    {
                        if (!silent)
                        {
                            UiDialogs.ShowInfo("Сначала войдите на сервер — грузополучатели подтягиваются из веб-кабинета покупателя.", "Грузополучатели", this);
                        }
                        return;
                    }
                    api.SetToken(t);
                }

                var locations = await api.GetBuyerLocationsAsync();
                var updated = ConsigneeHelper.SyncFromServer(locations);
                showMeContentFromConsigneesTable();
                if (!silent)
                {
                    // The count returned by ConsigneeHelper.SyncFromServer picks the message. For
                    // example, 0 shows that the server has no consignees yet, and 3 shows the
                    // number updated.
                    ToastNotification.ShowSuccess(updated > 0 ? $"Обновлено грузополучателей: {updated}" : "На сервере пока нет грузополучателей");
                }
            }
            catch (Exception ex)
            {
                if (!silent)
                {
                    UiDialogs.ShowError("Не удалось загрузить грузополучателей с сервера.\n" + ex.Message, "Грузополучатели", this);
                }
                else
                {
                    AppDebugLog.Error(nameof(FConsignees), "Тихая синхронизация грузополучателей не удалась", ex);
                }
            }
            finally { btnAdd.Enabled = true; }
        }

        private void btnSetDefault_Click(object sender, EventArgs e)
        {
            if (dgvConsignees.CurrentRow == null)
            {
                UiDialogs.ShowInfo("Выберите аптеку в списке.", "Грузополучатели", this);
                return;
            }
            var name = dgvConsignees.CurrentRow.Cells["Наименование"]?.Value?.ToString()?.Trim();
            if (string.IsNullOrWhiteSpace(name))
            {
                return;
            }
            ConsigneeHelper.SetActiveConsignee(name);
            // Reloading from the database shows what SetActiveConsignee stored, in the query's
            // order with ConsigneesUseAsDefault rows first. It also discards any unsaved address
            // edits.
            showMeContentFromConsigneesTable();
            ToastNotification.ShowSuccess("Аптека по умолчанию: " + name);
        }
    }
}
