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
