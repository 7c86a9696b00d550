/*
 * Shows a login dialog that sends the entered login and password to the API and, on success,
 * stores the login, the token and the normalized server address in user settings. The confirm
 * handler disables both buttons and shows the wait cursor during the async call. It then either
 * closes with DialogResult.OK or, after an empty-field error, a rejected login or a network error,
 * enables the controls again so the user can retry. Load fills in the stored login, always clears
 * the password box and ticks the hidden token box when a token is already stored. Cancel closes
 * without setting a DialogResult.
 */
using Электронная_Фармация.Classes;
using Электронная_Фармация.Properties;

namespace Электронная_Фармация.HelpForms
{
    public partial class HF_Registration : System.Windows.Forms.Form
    {
        public HF_Registration()
        {
            InitializeComponent();
            Shown += (_, __) => Elfisa.UI.Helpers.WindowChromeHelper.ApplyTitleBarTheme(this, Elfisa.UI.Theming.ThemeManager.Colors);
        }

        private void btnCloseThis_Click(object sender, System.EventArgs e)
        {
            Close();
        }

        private async void btnConfirmRegistration_Click(object sender, System.EventArgs e)
        {
            // The controls are locked before validation, so every path that does not close the
            // form must reach the unlock at the end.
            btnConfirmRegistration.Enabled = false;
            btnCloseThis.Enabled = false;
            UseWaitCursor = true;
            string strLogin = (txtLogin.Text ?? string.Empty).Trim();
            // The login is trimmed but the password is not, so a login of only spaces fails the
            // length check while a password of spaces passes it.
            string strPassword = txtPassword.Text ?? string.Empty;

            if (strLogin.Length>0 && strPassword.Length>0)
            {
                // A blank setting falls back to AppConfig.ApiBaseUrl (ELF_API_BASE_URL or the
                // default address). The address is normalized before use, and the normalized
                // form is what gets saved.
                string apiUrl = string.IsNullOrWhiteSpace(Settings.Default.ApiBaseUrl)
                    ? AppConfig.ApiBaseUrl
                    : Settings.Default.ApiBaseUrl;

                var loginData = new LoginRequest
                {
                    Username = strLogin,
                    Password = strPassword
                };

                // The client's BaseUrl, not the raw setting, is what gets logged and later saved.
                var api = new ApiClient(AppConfig.NormalizeApiBaseUrl(apiUrl));
                AppDebugLog.Info("Auth", "Попытка авторизации. Сервер=" + api.BaseUrl + ", login=" + loginData.Username);

                try
                {
                    // Rejected credentials and network failures are caught below and leave the
                    // dialog open for another try.
                    string token = await api.LoginAsync(loginData.Username, loginData.Password);

                    Settings.Default.stringLogin = strLogin;
                    Settings.Default.stringPassword = string.Empty; // не храним пароль
                    Settings.Default.stringToken = token;
                    Settings.Default.ApiBaseUrl = api.BaseUrl;
                    // All four settings are persisted together before the form closes, so the next
                    // Load sees the new login and token.
                    Settings.Default.Save();
                    AppDebugLog.Info("Auth", "Авторизация успешна. token=" + AppDebugLog.MaskToken(token));

                    ToastNotification.ShowSuccess("Авторизация успешно выполнена");

                    DialogResult = System.Windows.Forms.DialogResult.OK;
                    Close();
                    // The return skips the unlock below, because the form is already closing.
                    return;
                }
                catch (System.UnauthorizedAccessException ex)
                {
                    AppDebugLog.Error("Auth", "Ошибка авторизации", ex);
                    ToastNotification.ShowError("Ошибка авторизации: " + ex.Message);
                }
                catch (System.Net.Http.HttpRequestException ex)
                {
                    AppDebugLog.Error("Auth", "Ошибка сети при авторизации", ex);
                    ToastNotification.ShowError("Ошибка сети: " + ex.Message);
                }
            }
            else
            {
                UiDialogs.ShowError("Есть незаполненные данные. Регистрация программы не пройдена", "Ошибка ввода", this);
            }

            // Reached after the empty-field error or a caught login failure.
            btnConfirmRegistration.Enabled = true;
            btnCloseThis.Enabled = true;
            UseWaitCursor = false;
        }

        private void HF_Registration_Load(object sender, System.EventArgs e)
        {
            UiThemeHelper.ApplyToControlTree(this);
            Elfisa.UI.Helpers.WindowChromeHelper.ApplyDialogChrome(this, panel1, label3);
            txtLogin.Text = Settings.Default.stringLogin ?? string.Empty;
            txtPassword.Text = string.Empty;
            // The box is hidden and has AutoCheck turned off, so it only reflects whether a token
            // was already stored.
            checkTokenGained.Checked = !string.IsNullOrWhiteSpace(Settings.Default.stringToken);
        }
    }
}
