// Stand-in for the maker's UI library Elfisa.UI (not served by any registry): toast notifications.
using System;
using System.Drawing;
using System.Windows.Forms;
using Elfisa.UI.Theming;

namespace Elfisa.UI.Notifications
{
    public enum ToastType
    {
        Success,
        Error,
        Warning,
        Info
    }

    public class NotificationForm : Form
    {
        private System.Threading.Timer _closeTimer;

        public NotificationForm(string title, string message, ToastType type, int lifetimeMs)
        {
            FormBorderStyle = FormBorderStyle.None;
            ShowInTaskbar = false;
            TopMost = true;
            StartPosition = FormStartPosition.Manual;
            Size = new Size(320, 80);
            Text = title;
            BackColor = type == ToastType.Error ? Color.FromArgb(220, 53, 69)
                : type == ToastType.Success ? Color.FromArgb(40, 167, 69)
                : type == ToastType.Warning ? Color.FromArgb(255, 159, 67)
                : ThemeManager.Colors.AccentPrimary;
            Controls.Add(new Label { Text = message, Dock = DockStyle.Fill, ForeColor = Color.White, Padding = new Padding(10) });
            Controls.Add(new Label { Text = title, Dock = DockStyle.Top, Height = 22, ForeColor = Color.White, Font = new Font(Font, FontStyle.Bold) });

            // A thread timer and Dispose: under Mono a window timer made in another window's modal loop may never
            // tick, and Close is ignored while another window is modal.
            HandleCreated += (_, __) => _closeTimer = new System.Threading.Timer(_ =>
            {
                try { BeginInvoke((Action)Dispose); }
                catch (InvalidOperationException) { }
            }, null, lifetimeMs, System.Threading.Timeout.Infinite);
            Disposed += (_, __) => _closeTimer?.Dispose();
        }
    }

    public sealed class ToastService
    {
        public int LifetimeMs { get; set; } = 4000;

        /// <summary>Shows a small window in the bottom right corner of the screen that closes itself.</summary>
        public void Show(string title, string message, ToastType type)
        {
            var toast = new NotificationForm(title, message, type, LifetimeMs);
            Rectangle area = Screen.PrimaryScreen.WorkingArea;
            toast.Location = new Point(area.Right - toast.Width - 12, area.Bottom - toast.Height - 12);
            toast.Show();
        }
    }
}
