/*
 * Runs the program's real entry point on a fresh profile. A modal sign-in window is answered with
 * valid credentials, and a timer waits for the visible main window, opens its orders tab, records
 * what it found and closes it. Afterwards the saved token, the cleared UpgradeSettings flag and
 * the TempOrderItems table show that the start-up steps ran.
 */
using System.Linq;
using System.Windows.Forms;
using Xunit;
using Электронная_Фармация;
using Электронная_Фармация.Classes;
using Электронная_Фармация.HelpForms;
using Электронная_Фармация.Properties;
using Электронная_Фармация.UserControls;

namespace ElectronicPharmacy.Tests
{
    public class StartTests : TestProfile
    {
        [Fact]
        public void FreshProfileStartsThroughTheChecksAndSignInToTheMainWindow() => OnUiThread(() =>
        {
            UseServer();
            bool mainShown = false, ordersReachable = false;
            OnModal(form =>
            {
                if (form is HF_Registration)
                {
                    Find<TextBox>(form, "txtLogin").Text = "apteka";
                    Find<TextBox>(form, "txtPassword").Text = "apteka123";
                    Find<Button>(form, "btnConfirmRegistration").PerformClick();
                }
            });
            // The entry point keeps the thread in its own message loop, so the checks on the main
            // window run from a timer ticking on that loop.
            var timer = new Timer { Interval = 100 };
            timer.Tick += (_, __) =>
            {
                var main = Application.OpenForms.OfType<Электронная_Фармация.ElectroPharmacy>().FirstOrDefault(f => f.Visible);
                if (main == null)
                    return;
                timer.Stop();
                mainShown = true;
                var tabs = Find<TabControl>(main, "tabMain");
                tabs.SelectedTab = tabs.TabPages["tabOrders"];
                ordersReachable = tabs.SelectedTab.Controls.OfType<FOrders>().Any();
                // Closing the main window lets the entry point's call return, so the asserts below
                // can run.
                main.Close();
            };
            timer.Start();

            typeof(Program).Assembly.EntryPoint.Invoke(null, null);
            timer.Dispose();

            Assert.True(mainShown);
            Assert.True(ordersReachable);
            Assert.NotEmpty(Settings.Default.stringToken);
            Assert.False(Settings.Default.UpgradeSettings);
            Assert.Equal(1L, Scalar("SELECT COUNT(*) FROM sqlite_master WHERE name = 'TempOrderItems'"));
        });
    }
}
