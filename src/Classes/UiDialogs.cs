/*
 * Wraps ModernMessageBox for error, info and yes/no dialogs. Each dialog is owned by the window
 * passed in or, when none is given, by the currently active form.
 */
using System.Windows.Forms;
using Elfisa.UI.Dialogs;

namespace Электронная_Фармация.Classes
{
    public static class UiDialogs
    {
        /// <summary>
        /// Error and info dialogs differ only in their default title.
        /// </summary>
        public static void ShowError(string message, string title = "Ошибка", IWin32Window owner = null)
        {
            ModernMessageBox.Show(owner ?? GetOwner(), title, message, false);
        }

        public static void ShowInfo(string message, string title = "Сообщение", IWin32Window owner = null)
        {
            ModernMessageBox.Show(owner ?? GetOwner(), title, message, false);
        }

        public static DialogResult ConfirmYesNo(string message, string title, IWin32Window owner = null)
        {
            return ModernMessageBox.Show(owner ?? GetOwner(), title, message, ModernMessageButtons.YesNo);
        }

        public static DialogResult ConfirmYesNoCancel(string message, string title, IWin32Window owner = null)
        {
            return ModernMessageBox.Show(owner ?? GetOwner(), title, message, ModernMessageButtons.YesNoCancel);
        }

        /// <summary>
        /// Form.ActiveForm is null when no form of this application is active, so the dialog then
        /// opens without an owner.
        /// </summary>
        private static IWin32Window GetOwner()
        {
            return Form.ActiveForm;
        }
    }
}
