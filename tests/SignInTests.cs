using System;
using System.Threading.Tasks;
using Xunit;
using Электронная_Фармация.Classes;

namespace ElectronicPharmacy.Tests
{
    public class SignInTests : TestProfile
    {
        [Fact]
        public async Task RightPasswordGivesATokenTheServerAcceptsAndAWrongOneIsRefused()
        {
            var client = await SignedInClient();
            Assert.True(client.IsAuthenticated);
            Assert.NotEmpty(await client.GetBuyerLocationsAsync());

            var error = await Assert.ThrowsAsync<UnauthorizedAccessException>(() => new ApiClient().LoginAsync("apteka", "wrong"));
            Assert.Contains("Неверный логин или пароль", error.Message);
        }

        [Fact]
        public async Task AnUnknownTokenEndsTheSession()
        {
            UseServer();
            var client = new ApiClient();
            client.SetToken("stale");

            await Assert.ThrowsAsync<UnauthorizedAccessException>(() => client.GetBuyerLocationsAsync());
            Assert.False(client.IsAuthenticated);
        }
    }
}
