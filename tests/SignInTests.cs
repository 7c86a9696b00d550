/*
 * Tests sign-in and the Location ID setting. HF_Registration must refuse an empty field and a
 * wrong password, and must save login, token and server address on success. The main window's
 * Location ID button must refuse a blank entry, save a trimmed value and fill it into a pharmacy
 * that has none. ApiClient must end its session when the server rejects its token.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Forms;
using Xunit;
using Электронная_Фармация.Classes;
using Электронная_Фармация.HelpForms;
using Электронная_Фармация.Properties;

namespace ElectronicPharmacy.Tests
{
    public class SignInTests : TestProfile
    {
        [Fact]
        public void TheSignInWindowSavesLoginTokenAndServerAndRefusesAnEmptyFieldAndAWrongPassword() => OnUiThread(() =>
        {
            string server = UseServer();
            // Boxes are answered with OK; the first one expected is the empty-field error.
            var errors = AnswerMessageBoxes("OK");
            var window = Show(new HF_Registration());
            var login = Find<TextBox>(window, "txtLogin");
            var password = Find<TextBox>(window, "txtPassword");
            var confirm = Find<Button>(window, "btnConfirmRegistration");

            // Only the login is filled, so the password field is still empty.
            login.Text = "apteka";
            confirm.PerformClick();
            WaitFor(() => errors.Count == 1);
            Assert.Contains("незаполненные", errors[0]);

            password.Text = "wrong";
            confirm.PerformClick();
            WaitFor(() => Toasts().Any(t => t.Contains("Неверный логин или пароль")));
            // A wrong password must leave the token as empty as the constructor's
            // Settings.Default.Reset left it.
            Assert.Empty(Settings.Default.stringToken);

            password.Text = "apteka123";
            confirm.PerformClick();
            // A successful sign-in either closes or hides the window, so either state ends the
            // wait.
            WaitFor(() => window.IsDisposed || !window.Visible);
            Assert.Equal(DialogResult.OK, window.DialogResult);
            Assert.NotEmpty(Settings.Default.stringToken);
            Assert.Equal("apteka", Settings.Default.stringLogin);
            Assert.Equal(server, Settings.Default.ApiBaseUrl);
        });

        [Fact]
        public void LocationIdIsSavedFromTheMainWindowAndFilledInForPharmaciesWithoutOneButABlankOneIsRefused() => OnUiThread(() =>
        {
            Show(new Электронная_Фармация.Forms.FCheckDatabaseIntegrary());
            // A pharmacy without LocationId, which must receive the value saved in the window.
            Execute("INSERT INTO Consignees (codeConsignees, ConsigneesName, ConsigneesAddress, ConsigneesUseAsDefault) VALUES (1, 'Без ID', 'ул. Новая, 3', 0)");
            var errors = AnswerMessageBoxes("OK");
            OnModal(form =>
            {
                if (!(form is HF_LocationId))
                    return;
                // The first click with an empty box must give the one error box. The second saves
                // ' loc-555 ', which is expected back trimmed to 'loc-555'.
                Find<Button>(form, "btnSave").PerformClick();
                Find<TextBox>(form, "txtLocationId").Text = " loc-555 ";
                Find<Button>(form, "btnSave").PerformClick();
            });
            var main = Show(new Электронная_Фармация.ElectroPharmacy());

            Find<Button>(main, "btnLocationId").PerformClick();

            Assert.Contains("Укажите Location ID", errors.Single());
            Assert.Equal("loc-555", AppConfig.LocationId);
            Assert.Equal("loc-555", ConsigneeHelper.GetLocationIdByName("Без ID"));
        });

        [Fact]
        public async Task AnUnknownTokenEndsTheSession()
        {
            UseServer();
            var client = new ApiClient();
            client.SetToken("stale");

            // The server rejects the unknown token; the client must throw
            // UnauthorizedAccessException and report itself as no longer authenticated.
            await Assert.ThrowsAsync<UnauthorizedAccessException>(() => client.GetBuyerLocationsAsync());
            Assert.False(client.IsAuthenticated);
        }
    }
}
