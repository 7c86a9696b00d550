/*
 * Shows a modal dialog that asks for the outlet's location ID and stores it through
 * AppConfig.SetLocationId. Callers use one of the static PromptAndSave overloads, which create,
 * theme and show the dialog and return true only when the user saved. The second overload also
 * passes a consignee name and address, which the Load handler shows above the input. Load fills
 * the text box from Settings.Default.LocationId. Save rejects a blank value and keeps the dialog
 * open, while Cancel closes with DialogResult.Cancel.
 */
using Электронная_Фармация.Classes;
using Электронная_Фармация.Properties;

namespace Электронная_Фармация.HelpForms
{
    public partial class HF_LocationId : System.Windows.Forms.Form
    {
        /// <summary>
        /// Set by the three-argument PromptAndSave before ShowDialog and copied into the labels
        /// only in the Load handler.
        /// </summary>
        private string _consigneeName = string.Empty;
        private string _consigneeAddress = string.Empty;

        public HF_LocationId()
        {
            InitializeComponent();
            // Runs on Shown rather than in the constructor, because by then the window handle
            // exists.
            Shown += (_, __) => Elfisa.UI.Helpers.WindowChromeHelper.ApplyTitleBarTheme(this, Elfisa.UI.Theming.ThemeManager.Colors);
        }

        public static bool PromptAndSave(System.Windows.Forms.IWin32Window owner)
        {
            using (var dlg = new HF_LocationId())
            {
                UiThemeHelper.ApplyToControlTree(dlg);
                // The using block disposes the dialog once ShowDialog returns; only btnSave_Click
                // sets OK, and only after a non-blank ID was saved.
                return dlg.ShowDialog(owner) == System.Windows.Forms.DialogResult.OK;
            }
        }

        public static bool PromptAndSave(System.Windows.Forms.IWin32Window owner,
            string consigneeName, string consigneeAddress)
        {
            using (var dlg = new HF_LocationId())
            {
                // Null arguments become empty strings, which Load treats as a signal to hide the
                // matching label.
                dlg._consigneeName    = consigneeName    ?? string.Empty;
                dlg._consigneeAddress = consigneeAddress ?? string.Empty;
                UiThemeHelper.ApplyToControlTree(dlg);
                return dlg.ShowDialog(owner) == System.Windows.Forms.DialogResult.OK;
            }
        }

        private void HF_LocationId_Load(object sender, System.EventArgs e)
        {
            UiThemeHelper.ApplyToControlTree(this);
            Elfisa.UI.Helpers.WindowChromeHelper.ApplyDialogChrome(this, panelHeader, lblTitle);
            // A null setting shows as an empty box, and selecting all lets typing replace the
            // stored ID.
            txtLocationId.Text = Settings.Default.LocationId ?? string.Empty;
            txtLocationId.SelectAll();
            txtLocationId.Focus();

            if (lblConsigneeName != null)
            {
                lblConsigneeName.Text    = _consigneeName;
                lblConsigneeName.Visible = !string.IsNullOrWhiteSpace(_consigneeName);
            }
            if (lblConsigneeAddress != null)
            {
                lblConsigneeAddress.Text    = _consigneeAddress;
                lblConsigneeAddress.Visible = !string.IsNullOrWhiteSpace(_consigneeAddress);
            }
        }

        private void btnSave_Click(object sender, System.EventArgs e)
        {
            // For example, "  abc  " is saved as "abc", while "   " trims to empty and fails the
            // check below.
            string locationId = txtLocationId.Text?.Trim() ?? string.Empty;
            if (string.IsNullOrWhiteSpace(locationId))
            {
                UiDialogs.ShowError("Укажите Location ID торговой точки.", "Location ID", this);
                txtLocationId.Focus();
                return;
            }

            AppConfig.SetLocationId(locationId);
            AppDebugLog.Info("Auth", "LocationId сохранён: " + locationId);
            DialogResult = System.Windows.Forms.DialogResult.OK;
            Close();
        }

        private void btnCancel_Click(object sender, System.EventArgs e)
        {
            DialogResult = System.Windows.Forms.DialogResult.Cancel;
            Close();
        }
    }
}
