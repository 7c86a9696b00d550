/*
 * Lets the user attach a comment to one order, found by its Id_Order and shown by its number in
 * the title. OK saves the text only when it holds something besides spaces and the order's
 * OrderState is НОВЫЙ, and the save overwrites any earlier comment. In every other case an error
 * is shown instead.
 */
using System;
using System.Windows.Forms;
using Электронная_Фармация.Classes;
using Электронная_Фармация.UserControls;

namespace Электронная_Фармация.HelpForms
{
    public partial class HF_Comment : Form
    {
        public FOrders ParentForm { get; set; }

        private string _OrderNumber;
        private string _idOrder;

        /// <summary>
        /// Only the Id_Order value is used to find the database row. The order number appears only
        /// in the title and in error texts.
        /// </summary>
        public HF_Comment(string OrderNumber, string Id_Order)
        {
            this.InitializeComponent();
            this._OrderNumber = OrderNumber;
            this._idOrder = Id_Order;
            UiThemeHelper.ApplyToControlTree(this);
            this.Text = "Добавить комментарий к заказу " + this._OrderNumber;
        }

        private void btnCancel_Click(object sender, EventArgs e)
        {
            this.Close();
        }

        private void btnAddComment_Click(object sender, EventArgs e)
        {
            // Only space characters are stripped before this check, so text made only of tabs or
            // line breaks still counts as filled in.
            if (this.rtxtComment.Text.Replace(" ", "") != "")
            {
                using (var nSQLiteConn = new System.Data.SQLite.SQLiteConnection(AppConfig.SqliteConnectionString))
                {
                    try
                    {
                        nSQLiteConn.Open();
                        string stateOrder;
                        using (var nSQLiteCommand0 = new System.Data.SQLite.SQLiteCommand("select OrderState from Orders where Id_Order = @id", nSQLiteConn))
                        {
                            nSQLiteCommand0.Parameters.AddWithValue("@id", _idOrder);
                            // A missing order or a null state becomes an empty string, which fails
                            // the НОВЫЙ check below and leads to the status error.
                            stateOrder = Convert.ToString(nSQLiteCommand0.ExecuteScalar()) ?? "";
                        }

                        // Only orders still in state НОВЫЙ accept a comment, and the update
                        // replaces whatever the Comment column held before.
                        if (stateOrder == "НОВЫЙ")
                        {
                            using (var nSQLiteCommand = new System.Data.SQLite.SQLiteCommand("update Orders set Comment = @comment where Id_Order = @id", nSQLiteConn))
                            {
                                nSQLiteCommand.Parameters.AddWithValue("@comment", this.rtxtComment.Text);
                                nSQLiteCommand.Parameters.AddWithValue("@id", _idOrder);
                                nSQLiteCommand.ExecuteNonQuery();
                            }
                        }
                        else
                        {
                            UiDialogs.ShowError("Добавить комментарий можно только к заказу со статусом НОВЫЙ.", "Ошибка", this);
                        }

                        // The form closes both after saving and after the status refusal. Only an
                        // exception keeps it open, so the user can try again.
                        this.Close();
                    }
                    catch (Exception ex)
                    {
                        UiDialogs.ShowError($"Ошибка при добавлении комментария к заказу {_OrderNumber}.\n{ex}", "Ошибка", this);
                    }
                    finally
                    {
                        nSQLiteConn.Close();
                    }
                }
            }
            else
            {
                UiDialogs.ShowError("Комментарий не заполнен", "Ошибка ввода", this);
            }
        }
    }
}
