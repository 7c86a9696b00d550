using System;
using System.Data.SQLite;
using System.Globalization;
using System.Threading.Tasks;
using Электронная_Фармация.Properties;

namespace Электронная_Фармация.Classes
{
    /// <summary>
    /// Отправка заказа НОВЫЙ на сервер: создание, оформление (place) и отметка ОТПРАВЛЕН с RemoteOrderId.
    /// </summary>
    public class DataSender
    {
        public async Task SendSingleOrderAsync(string orderId)
        {
            var request = new BuyerOrderRequest { LocalOrderId = orderId };
            string consignee;
            using (var cn = new SQLiteConnection(AppConfig.SqliteConnectionString))
            {
                cn.Open();
                var orderCommand = new SQLiteCommand("select [OrderNumber], ifnull([ConsigneeName], ''), ifnull([Comment], '') from [Orders] where [Id_Order] = @id", cn);
                orderCommand.Parameters.AddWithValue("@id", orderId);
                using (SQLiteDataReader reader = orderCommand.ExecuteReader())
                {
                    if (!reader.Read())
                        throw new InvalidOperationException("Заказ " + orderId + " не найден.");
                    request.GlobalSign = reader.GetString(0);
                    consignee = reader.GetString(1);
                    request.Comment = reader.GetString(2);
                }

                var itemsCommand = new SQLiteCommand("select [supplier_price_id], [Zakaz], [DrugName], [es_code] from [OrderItems] where [Id_Order] = @id", cn);
                itemsCommand.Parameters.AddWithValue("@id", orderId);
                using (SQLiteDataReader reader = itemsCommand.ExecuteReader())
                    while (reader.Read())
                        request.Items.Add(new BuyerOrderItem
                        {
                            SupplierPriceId = Convert.ToString(reader[0]),
                            Qty = Convert.ToDecimal(reader[1], CultureInfo.InvariantCulture),
                            ItemName = Convert.ToString(reader[2]),
                            ItemCode = Convert.ToString(reader[3], CultureInfo.InvariantCulture)
                        });
            }

            request.LocationId = ConsigneeHelper.ResolveLocationId(consignee);
            if (string.IsNullOrWhiteSpace(request.LocationId))
                throw new InvalidOperationException($"У аптеки «{consignee}» не задан Location ID. Заполните его, чтобы отправлять её заказы.");

            var api = new ApiClient();
            api.SetToken(Settings.Default.stringToken);
            BuyerOrderCreateResult created = await api.CreateBuyerOrderAsync(request);
            await api.PlaceBuyerOrderAsync(created.OrderID);

            using (var cn = new SQLiteConnection(AppConfig.SqliteConnectionString))
            using (var update = new SQLiteCommand("update [Orders] set [OrderState] = 'ОТПРАВЛЕН', [RemoteOrderId] = @remote where [Id_Order] = @id", cn))
            {
                cn.Open();
                update.Parameters.AddWithValue("@remote", created.OrderID);
                update.Parameters.AddWithValue("@id", orderId);
                update.ExecuteNonQuery();
            }

            AppDebugLog.Info("DataSender", $"Заказ {request.GlobalSign} отправлен, RemoteOrderId={created.OrderID}");
            ToastNotification.ShowSuccess($"Заказ {request.GlobalSign} отправлен.");
        }
    }
}
