using System;
using System.Linq;
using System.Threading.Tasks;
using Xunit;
using Электронная_Фармация.Classes;

namespace ElectronicPharmacy.Tests
{
    public class ReportTests : TestProfile
    {
        [Fact]
        public async Task PriceSummaryIsFilteredBySupplier()
        {
            var client = await SignedInClient();

            var summary = await client.GetPriceSummaryAsync(supplierId: "s-2");

            Assert.NotEmpty(summary.Summary);
            Assert.All(summary.Summary, item => Assert.Equal("ЗдравСнаб", item.SupplierName));
        }

        [Fact]
        public async Task TheReportHoldsTheBuyersOrderLinesOfThePeriodOnly()
        {
            var client = await SignedInClient();
            var request = new BuyerOrderRequest { LocationId = "loc-101", GlobalSign = "EX-0000042" };
            request.Items.Add(new BuyerOrderItem { SupplierPriceId = "sp-5", Qty = 3, ItemName = "Парацетамол" });
            await client.CreateBuyerOrderAsync(request);

            var today = await client.GetBuyerReportAsync(DateTime.Today, DateTime.Today);
            var lastYear = await client.GetBuyerReportAsync(DateTime.Today.AddYears(-1), DateTime.Today.AddDays(-1));

            var line = today.Single(l => l.GlobalSign == "EX-0000042");
            Assert.Equal(135m, line.Sum);
            Assert.DoesNotContain(lastYear, l => l.GlobalSign == "EX-0000042");
        }
    }
}
