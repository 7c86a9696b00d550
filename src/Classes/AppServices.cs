/*
 * Keeps the ToastService passed to Initialize in a static property; Toast stays null until
 * Initialize is called.
 */
using Elfisa.UI.Notifications;

namespace Электронная_Фармация.Classes
{
    /// <summary>Глобальные сервисы UI-библиотеки для потомков.</summary>
    public static class AppServices
    {
        public static ToastService Toast { get; private set; }

        public static void Initialize(ToastService toastService)
        {
            Toast = toastService;
        }
    }
}
