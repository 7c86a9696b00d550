/*
 * Shows orders from the local SQLite file efClient.db in a read-only grid and lets the user delete
 * the selected order together with its items. The constructor only stores the tab-state filter and
 * the extra clause text. ParentOrder must be set before the control loads, because loadOrderList
 * reads and may rewrite its txtGoodFromOrders box. selectedOrderNumber always holds the
 * first-column value of the current row, or empty when the grid is empty. It is refreshed after
 * every load, selection change and delete.
 */
using System;
using System.Data;
using System.Linq;
using System.Drawing;
using System.Windows.Forms;
using System.Data.SQLite;

namespace Электронная_Фармация.HelpForms
{
    public partial class HUC_OrderList : UserControl
    {
        /// <summary>
        /// Name of the tab page that picks the state filter; a name matching none of the three
        /// cases adds no state filter.
        /// </summary>
        private string _PageFilter;
        /// <summary>
        /// Inserted as raw text after the WHERE part and before ORDER BY, so it must be valid SQL
        /// in that position.
        /// </summary>
        private string _moreFilters = string.Empty;
        private string selectedOrderNumber = string.Empty;
        public UserControls.FOrders ParentOrder { get; set; }
        /// <summary>
        /// No query runs here; the data is loaded in the Load handler.
        /// </summary>
        public HUC_OrderList(string PageFilter, string moreFilters)
        {
            InitializeComponent();
            _PageFilter = PageFilter;
            _moreFilters = moreFilters;
        }

        private void HUC_OrderList_Load(object sender, EventArgs e)
        {
            dgvOrders.Focus();
            loadOrderList();
            string value = selectedOrderNumber;
        }

        private void loadOrderList()
        {
            // #1 Фильтр по вкладке Все/Отправленные/Неотправленные
            string Tabfilter = string.Empty;
            // All orders use no WHERE, unsent ones are in state SAVE, sent ones in state PROC.
            switch (_PageFilter)
            {
                case "tabPageAllOrders":
                    Tabfilter = string.Empty;
                    break;

                case "tabPageNotSentOrders":
                    Tabfilter = "where o.OrderState = 'SAVE'";
                    break;

                case "tabPageSentOrders":
                    Tabfilter = "where o.OrderState = 'PROC'";
                    break;
            }
            // #2 Фильтр по наименованию товара из поля txtBoxGoodFromOrders
            string join = string.Empty;
            string goodPattern = null;
            string moreFilters = _moreFilters;
            // An empty box or the placeholder word "Товар" means no filter by good name.
            if (ParentOrder.txtGoodFromOrders.Text != string.Empty & ParentOrder.txtGoodFromOrders.Text != "Товар")
            {
                string filterGood = ParentOrder.txtGoodFromOrders.Text;
                // Spaces become wildcards, so "аспирин 500" gives the pattern "%аспирин%500%",
                // matching names that contain both words in that order.
                filterGood = filterGood.Replace(" ", "%");
                join = " inner join OrderItems oi on oi.idOrder = o.idOrder";
                // Chooses WHERE or AND depending on whether a state filter exists, e.g. the unsent
                // tab yields "where o.OrderState = 'SAVE' and oi.GoodName like @goodName".
                Tabfilter = Tabfilter + (Tabfilter == string.Empty ? " where" : " and") + " oi.GoodName like @goodName";
                goodPattern = "%" + filterGood + "%";
                // The join yields one row per matching item, so grouping by order number returns
                // each order once.
                moreFilters = moreFilters + " group by o.OrderNumber";
            }
            else
            {
                // Restores the placeholder when the box was left empty.
                ParentOrder.txtGoodFromOrders.Text = "Товар";
            }

            string dbFilePath = "Data Source=efClient.db;Version=3;New=False;";
            // Column aliases become the grid headers; the order number must stay the first column,
            // since selection and delete code read Cells[0]. Clauses follow in the order joins,
            // WHERE, extra filters, ORDER BY.
            string sql = @"
select 
o.[OrderNumber] as [Номер заказа],
o.[OrderDate] as [Дата],
supp.[SuppliersName] as [Поставщик],
consign.[ConsigneesName] as [Грузополучатель],
o.[OrderedItemsCount] as [К-во товара в заказе],
o.[OrderSum] as [Сумма заказа],
o.[RefuseItemsCount] [К-во отказанного товара],
o.[RefuseSum] as [Сумма отказа],
o.[Comment] as [Комментарий],
o.[OrderState] as [Статус]
from Orders as o
inner join Consignees consign on consign.codeConsignees = o.codeConsignees
inner join Suppliers supp on supp.codeSuppliers = o.codeSuppliers
" + join + "\r\n" + Tabfilter + @"
" + moreFilters + @"
order by [OrderDate] asc";

            using (SQLiteConnection sqlCon = new SQLiteConnection(dbFilePath))
            {
                try
                {
                    sqlCon.Open();
                    SQLiteCommand dbCmd = new SQLiteCommand(sql, sqlCon);
                    // The parameter exists only when the good-name filter was added to the SQL.
                    if (goodPattern != null)
                    {
                        dbCmd.Parameters.AddWithValue("@goodName", goodPattern);
                    }
                    SQLiteDataAdapter dataAdap = new SQLiteDataAdapter(dbCmd);
                    DataTable dt = new DataTable();
                    dataAdap.Fill(dt);
                    dgvOrders.DataSource = dt;
                    // After binding, the first row becomes current, so the stored number is the
                    // first order by date.
                    if (dgvOrders.Rows.Count > 0)
                    {
                        selectedOrderNumber = dgvOrders.CurrentRow.Cells[0].Value.ToString();
                    }
                    else
                    {
                        selectedOrderNumber = string.Empty;
                    }
                    dgvOrders.DefaultCellStyle.Font = new Font("Segoe UI", 10f, FontStyle.Regular);
                }
                catch (Exception ex)
                {
                    // Any failure shows the full exception text, and the grid keeps whatever it
                    // showed before.
                    MessageBox.Show(ex.ToString());
                }
                finally
                {
                    sqlCon.Close();
                }
            }
        }

        /// <summary>
        /// Keeps selectedOrderNumber in step with the row the user moves to.
        /// </summary>
        private void dgvOrders_SelectionChanged(object sender, EventArgs e)
        {
            if (dgvOrders.Rows.Count > 0)
            {
                selectedOrderNumber = dgvOrders.CurrentRow.Cells[0].Value.ToString();
            }
            else
            {
                selectedOrderNumber = string.Empty;
            }
        }

        private void btnDeleteOrder_Click(object sender, EventArgs e)
        {
            // With no rows the button does nothing.
            if (dgvOrders.Rows.Count > 0)
            {
                // Получаем код выбранного на данный момент заказа
                selectedOrderNumber = dgvOrders.CurrentRow.Cells[0].Value.ToString();

                DialogResult result = MessageBox.Show("Вы уверены в том, что хотите удалить заказ " + selectedOrderNumber
                    + "?\nВ дальнейшем восстановить его не получится.", "Внимание",
                    MessageBoxButtons.YesNo, MessageBoxIcon.Warning);
                if (result == DialogResult.Yes)
                {
                    string itemsLoader = "Data Source=efClient.db;Version=3;New=False;";

                    // Items are found through their Orders row, so they must be deleted before
                    // that row; in reverse order the subquery would match nothing and the items
                    // would remain.
                    string deleteItems = @"
delete from OrderItems where idOrder = (select idOrder from Orders where OrderNumber = @orderNumber)
";
                    string deleteOrder = @"
delete from Orders where OrderNumber = @orderNumber
";

                    using (var DB = new SQLiteConnection(itemsLoader))
                    {
                        try
                        {
                            DB.Open();
                            SQLiteCommand sqLite_deleteItems = new SQLiteCommand(deleteItems, DB);
                            SQLiteCommand sqLite_deleteOrder = new SQLiteCommand(deleteOrder, DB);
                            sqLite_deleteItems.Parameters.AddWithValue("@orderNumber", selectedOrderNumber);
                            sqLite_deleteOrder.Parameters.AddWithValue("@orderNumber", selectedOrderNumber);
                            sqLite_deleteItems.ExecuteNonQuery();
                            sqLite_deleteOrder.ExecuteNonQuery();
                        }
                        catch (Exception ex)
                        {
                            MessageBox.Show(string.Format("При удалении заказа {0} возникла ошибка. Текст ошибки:\n{1}", selectedOrderNumber, ex)
                            , "Ошибка", MessageBoxButtons.OK, MessageBoxIcon.Error);
                        }
                        finally
                        {
                            DB.Close();
                        }
                    }
                    // Reloads whether or not the delete succeeded, so the grid reflects what is
                    // actually in the database.
                    loadOrderList();
                }
            }
        }

        private void btnAddComment_Click(object sender, EventArgs e)
        {
        }

        private void dgvOrders_KeyPress(object sender, KeyPressEventArgs e)
        {
            if (e.KeyChar == (char)Keys.Enter)
            {
            }
        }

        private void dgvOrders_DoubleClick(object sender, EventArgs e)
        {
        }
        private void btnSendThisOrder_Click(object sender, EventArgs e)
        {
        }
    }
}
