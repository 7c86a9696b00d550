/*
 * Shows toasts through the shared ToastService when AppServices has one, and falls back to a plain
 * message box otherwise.
 */
using System.Drawing;
using System.Windows.Forms;
using Elfisa.UI.Notifications;
using Электронная_Фармация.HelpForms;

namespace Электронная_Фармация.Classes
{
    /// <summary>Тосты поверх формы (UI-библиотека Elfisa).</summary>
    public static class ToastNotification
    {
        public static void ShowSuccess(string message)
        {
            Show(ToastType.Success, message);
        }

        public static void ShowError(string message)
        {
            Show(ToastType.Error, message);
        }

        /// <summary>
        /// The background colour picks the toast type, with tests applied in order. Strong red with
        /// little green is Error, strong green with little red is Success, and high red with fairly
        /// high green is Warning; anything else is Info. Example: R=230, G=150 gives Warning.
        /// </summary>
        public static void ShowCustom(string message, Color bgColor, Color textColor)
        {
            ToastType type = ToastType.Info;
            if (bgColor.R > 200 && bgColor.G < 120)
                type = ToastType.Error;
            else if (bgColor.G > 180 && bgColor.R < 120)
                type = ToastType.Success;
            else if (bgColor.R > 180 && bgColor.G > 120)
                type = ToastType.Warning;

            Show(type, message);
        }

        /// <summary>
        /// Closes the given form; null is ignored.
        /// </summary>
        public static void RemoveNotification(NotificationForm notification)
        {
            notification?.Close();
        }

        /// <summary>
        /// Every toast uses the same fixed title.
        /// </summary>
        private static void Show(ToastType type, string message)
        {
            if (AppServices.Toast != null)
            {
                AppServices.Toast.Show("Электронная Фармация", message, type);
                return;
            }

            MessageBox.Show(message);
        }
    }
}
