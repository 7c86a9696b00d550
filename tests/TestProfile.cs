using System;
using System.Data.SQLite;
using System.IO;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using Elfisa.UI.Notifications;
using Xunit;
using Электронная_Фармация.Classes;
using Электронная_Фармация.Properties;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace ElectronicPharmacy.Tests
{
    /// <summary>Points the user profile at a temporary folder, a new one for each test.</summary>
    public abstract class TestProfile : IDisposable
    {
        private static readonly string Root = Path.Combine(Path.GetTempPath(), "ef-tests-" + Guid.NewGuid().ToString("N"));

        private Exception _modalError;
        private readonly List<System.Windows.Forms.Timer> _timers = new List<System.Windows.Forms.Timer>();
        private static readonly System.Collections.Concurrent.BlockingCollection<Action> UiWork = new System.Collections.Concurrent.BlockingCollection<Action>();

        static TestProfile()
        {
            Environment.SetEnvironmentVariable("HOME", Root);
            Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", Path.Combine(Root, "config"));
            AppServices.Initialize(new ToastService());
            // Windows Forms under Mono posts every async continuation to the thread that made the first control,
            // so all windows of the tests live on this one thread, as in the program.
            var ui = new Thread(() =>
            {
                foreach (Action work in UiWork.GetConsumingEnumerable())
                    work();
            }) { IsBackground = true };
            ui.SetApartmentState(ApartmentState.STA);
            ui.Start();
        }

        protected static void OnUiThread(Action body)
        {
            Exception error = null;
            using (var done = new ManualResetEventSlim())
            {
                UiWork.Add(() =>
                {
                    try { body(); }
                    catch (Exception ex) { error = ex; }
                    finally { done.Set(); }
                });
                done.Wait();
            }
            if (error != null)
                System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(error).Throw();
        }

        protected TestProfile()
        {
            Environment.SetEnvironmentVariable("XDG_DATA_HOME", Path.Combine(Root, Guid.NewGuid().ToString("N")));
            Settings.Default.Reset();
        }

        private static StandIn.StandInServer _server;

        /// <summary>Starts the stand-in server once and points the program's own settings at it.</summary>
        protected static string UseServer()
        {
            if (_server == null)
            {
                var probe = new System.Net.Sockets.TcpListener(System.Net.IPAddress.Loopback, 0);
                probe.Start();
                int port = ((System.Net.IPEndPoint)probe.LocalEndpoint).Port;
                probe.Stop();
                _server = new StandIn.StandInServer(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "seed.json"));
                _server.Start(port);
                Environment.SetEnvironmentVariable("ELF_API_BASE_URL", _server.BaseUrl);
                Environment.SetEnvironmentVariable("ELF_AI_BASE_URL", _server.BaseUrl + "/ai");
                Environment.SetEnvironmentVariable("ELF_UPDATE_CHECK_BASE_URL", _server.BaseUrl);
            }
            return _server.BaseUrl;
        }

        public virtual void Dispose() => OnUiThread(() =>
        {
            foreach (var timer in _timers)
                timer.Dispose();
            foreach (Form form in Application.OpenForms.Cast<Form>().ToArray())
                form.Dispose();
            if (_modalError != null)
                System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(_modalError).Throw();
        });

        protected static object Scalar(string sql)
        {
            using (var connection = new SQLiteConnection(AppConfig.SqliteConnectionString))
            using (var command = new SQLiteCommand(sql, connection))
            {
                connection.Open();
                return command.ExecuteScalar();
            }
        }

        protected static void Execute(string sql)
        {
            using (var connection = new SQLiteConnection(AppConfig.SqliteConnectionString))
            using (var command = new SQLiteCommand(sql, connection))
            {
                connection.Open();
                command.ExecuteNonQuery();
            }
        }

        /// <summary>Signs in at the stand-in and saves the token, as HF_Registration does.</summary>
        protected static void SignIn(string user = "apteka", string password = "apteka123")
        {
            UseServer();
            Settings.Default.stringToken = Task.Run(() => new ApiClient().LoginAsync(user, password)).Result;
        }

        /// <summary>Continuations of the program's async handlers come back through the message loop, as in the program.</summary>
        private static void UseUiContext()
        {
            if (!(SynchronizationContext.Current is WindowsFormsSynchronizationContext))
                SynchronizationContext.SetSynchronizationContext(new WindowsFormsSynchronizationContext());
        }

        /// <summary>Pumps the message loop until the condition holds, as the program's async handlers need.</summary>
        protected static void WaitFor(Func<bool> condition, int timeoutMs = 20000)
        {
            var watch = Stopwatch.StartNew();
            while (!condition())
            {
                if (watch.ElapsedMilliseconds > timeoutMs)
                    throw new TimeoutException("The window did not reach the expected state.");
                Application.DoEvents();
                Thread.Sleep(10);
            }
        }

        /// <summary>Hands every modal window that opens from now on to the handler, once, as a user would answer it.</summary>
        protected void OnModal(Action<Form> handle)
        {
            UseUiContext();
            var handled = new HashSet<Form>();
            var timer = new System.Windows.Forms.Timer { Interval = 50 };
            timer.Tick += (_, __) =>
            {
                foreach (Form form in Application.OpenForms.Cast<Form>().Where(f => f.Modal && f.Visible && !handled.Contains(f)).ToArray())
                {
                    handled.Add(form);
                    form.BeginInvoke((Action)(() =>
                    {
                        // A failing handler closes its window, so the test fails instead of waiting on it.
                        try { handle(form); }
                        catch (Exception ex) { _modalError = _modalError ?? ex; form.Close(); }
                    }));
                }
            };
            timer.Start();
            _timers.Add(timer);
        }

        /// <summary>Answers the message boxes with the named button and collects their texts.</summary>
        protected List<string> AnswerMessageBoxes(string button)
        {
            var texts = new List<string>();
            OnModal(form =>
            {
                if (form.Controls.Find("lblMessage", true).FirstOrDefault() is Label message)
                {
                    texts.Add(message.Text);
                    ButtonWithText(form, button).PerformClick();
                }
            });
            return texts;
        }

        protected static IEnumerable<T> All<T>(Control root) where T : Control =>
            root.Controls.Cast<Control>().SelectMany(c => (c is T t ? new[] { t } : Enumerable.Empty<T>()).Concat(All<T>(c)));

        /// <summary>Clicks the middle of the area, in the control's coordinates, on whatever control lies on top there, as the mouse does.</summary>
        protected static Control Click(Control control, System.Drawing.Rectangle area)
        {
            var screen = control.PointToScreen(new System.Drawing.Point(area.X + area.Width / 2, area.Y + area.Height / 2));
            Control hit = control.FindForm();
            for (Control child; (child = hit.GetChildAtPoint(hit.PointToClient(screen), GetChildAtPointSkip.Invisible)) != null;)
                hit = child;
            var point = hit.PointToClient(screen);
            var args = new MouseEventArgs(MouseButtons.Left, 1, point.X, point.Y, 0);
            Raise(hit, "OnMouseDown", args);
            Raise(hit, "OnMouseUp", args);
            Application.DoEvents();
            return hit;
        }

        /// <summary>Types the text into the control as the keyboard does, a character message a key.</summary>
        protected static void TypeInto(Control control, string text)
        {
            var wndProc = control.GetType().GetMethod("WndProc", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic);
            foreach (char key in text)
                wndProc.Invoke(control, new object[] { Message.Create(control.Handle, 0x0102, (IntPtr)key, IntPtr.Zero) });
        }

        protected static Button ButtonWithText(Control root, string text) => All<Button>(root).First(b => b.Text == text);

        /// <summary>Raises a control's protected event method, as a click or a key press of the user does.</summary>
        protected static void Raise(Control control, string method, EventArgs args) =>
            control.GetType().GetMethod(method, System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic, null, new[] { args.GetType() }, null)
                .Invoke(control, new object[] { args });

        /// <summary>Signs in and downloads the stand-in's prices with the program's own download window.</summary>
        protected static void DownloadPrices()
        {
            Show(new Электронная_Фармация.Forms.FCheckDatabaseIntegrary());
            SignIn();
            var download = Show(new Электронная_Фармация.HelpForms.HF_DownloadDataFromServer());
            WaitFor(() => Find<Button>(download, "btnCloseThis").Enabled);
            download.Close();
        }

        protected static string[] Toasts() =>
            Application.OpenForms.OfType<NotificationForm>().SelectMany(f => f.Controls.OfType<Label>()).Select(l => l.Text).ToArray();

        protected static T Find<T>(Control root, string name) where T : Control
        {
            return (T)root.Controls.Find(name, true).Single();
        }

        /// <summary>Shows the form and lets its Load and first messages run.</summary>
        protected static T Show<T>(T form) where T : Form
        {
            UseUiContext();
            form.Show();
            Application.DoEvents();
            return form;
        }
    }
}
