using System;
using System.Data.SQLite;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Xunit;
using Электронная_Фармация.Classes;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace ElectronicPharmacy.Tests
{
    /// <summary>Points the user profile at a temporary folder, a new one for each test.</summary>
    public abstract class TestProfile : IDisposable
    {
        private static readonly string Root = Path.Combine(Path.GetTempPath(), "ef-tests-" + Guid.NewGuid().ToString("N"));

        static TestProfile()
        {
            Environment.SetEnvironmentVariable("HOME", Root);
            Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", Path.Combine(Root, "config"));
        }

        protected TestProfile()
        {
            Environment.SetEnvironmentVariable("XDG_DATA_HOME", Path.Combine(Root, Guid.NewGuid().ToString("N")));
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

        protected static async System.Threading.Tasks.Task<ApiClient> SignedInClient()
        {
            UseServer();
            var client = new ApiClient();
            await client.LoginAsync("apteka", "apteka123");
            return client;
        }

        public virtual void Dispose()
        {
            foreach (Form form in Application.OpenForms.Cast<Form>().ToArray())
                form.Dispose();
        }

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

        protected static T Find<T>(Control root, string name) where T : Control
        {
            return (T)root.Controls.Find(name, true).Single();
        }

        /// <summary>Shows the form and lets its Load and first messages run.</summary>
        protected static T Show<T>(T form) where T : Form
        {
            form.Show();
            Application.DoEvents();
            return form;
        }
    }
}
