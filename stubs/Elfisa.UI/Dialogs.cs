// Stand-in for the maker's UI library Elfisa.UI (not served by any registry): the modal message box.
using System.Windows.Forms;
using Elfisa.UI.Theming;

namespace Elfisa.UI.Dialogs
{
    public enum ModernMessageButtons
    {
        Ok,
        YesNo,
        YesNoCancel
    }

    public static class ModernMessageBox
    {
        public static DialogResult Show(IWin32Window owner, string title, string message, bool showCancel)
        {
            return Show(owner, title, message, showCancel ? ModernMessageButtons.YesNoCancel : ModernMessageButtons.Ok);
        }

        /// <summary>Shows a modal window and returns the result of the button the user pressed.</summary>
        public static DialogResult Show(IWin32Window owner, string title, string message, ModernMessageButtons buttons)
        {
            using (var form = new Form())
            {
                form.Text = title;
                form.FormBorderStyle = FormBorderStyle.FixedDialog;
                form.StartPosition = owner == null ? FormStartPosition.CenterScreen : FormStartPosition.CenterParent;
                form.MinimizeBox = false;
                form.MaximizeBox = false;
                form.ShowInTaskbar = false;
                form.Width = 440;
                form.Height = 200;
                form.BackColor = ThemeManager.Colors.BackgroundPrimary;

                var text = new Label { Text = message, Dock = DockStyle.Fill, Padding = new Padding(12), Name = "lblMessage" };
                var bar = new FlowLayoutPanel { Dock = DockStyle.Bottom, Height = 44, FlowDirection = FlowDirection.RightToLeft };
                form.Controls.Add(text);
                form.Controls.Add(bar);

                if (buttons == ModernMessageButtons.Ok)
                {
                    form.AcceptButton = form.CancelButton = AddButton(bar, "OK", DialogResult.OK);
                }
                else
                {
                    if (buttons == ModernMessageButtons.YesNoCancel)
                        form.CancelButton = AddButton(bar, "Отмена", DialogResult.Cancel);
                    Button no = AddButton(bar, "Нет", DialogResult.No);
                    if (form.CancelButton == null)
                        form.CancelButton = no;
                    form.AcceptButton = AddButton(bar, "Да", DialogResult.Yes);
                }

                return owner == null ? form.ShowDialog() : form.ShowDialog(owner);
            }
        }

        private static Button AddButton(FlowLayoutPanel bar, string text, DialogResult result)
        {
            var button = new Button { Text = text, DialogResult = result, Width = 96, Height = 30 };
            bar.Controls.Add(button);
            return button;
        }
    }
}
