/*
 * Resolves the application's server addresses, update source, per-user data paths and a few saved
 * preferences, each getter choosing between an environment variable, a saved user setting and a
 * built-in default in its own order. Two routines adjust saved settings: one pulls values forward
 * from a previous version's settings, the other replaces an outdated stored API address and clears
 * the saved token with it. Reading the SQLite connection string first copies the
 * process-architecture interop library into the executable folder, once per process. It then
 * resolves the database path, copying an older database from the install folder into the per-user
 * folder when no user copy exists yet. File and settings failures in these steps are logged or
 * swallowed rather than thrown.
 */
using System;
using System.Data.SQLite;
using System.IO;

namespace Электронная_Фармация.Classes
{
    /// <summary>
    /// Конфигурация подключений приложения «Электронная Фармация».
    /// Переопределение — через переменные окружения ELF_API_BASE_URL и ELF_UPDATE_CHECK_BASE_URL.
    /// </summary>
    public static class AppConfig
    {
        /// <summary>Прод-бэкенд по умолчанию (домен, без суффикса /api).</summary>
        public const string DefaultApiBaseUrl = "https://epharmacy.example";

        /// <summary>Базовый URL API для проверки авто-обновления.</summary>
        public const string DefaultUpdateCheckBaseUrl = "https://git.epharmacy.example";

        /// <summary>Репозиторий обновлений в формате owner/repo.</summary>
        public const string DefaultUpdateRepo = "zentara/gardador-pharmacy";

        /// <summary>Базовый URL CDN по умолчанию.</summary>
        public const string DefaultInstallerCdnUrl = "https://cdn.epharmacy.example";

        /// <summary>Прямая ссылка на установщик на CDN.</summary>
        public const string DefaultInstallerDownloadUrl = "https://cdn.epharmacy.example/GardadorPharmacy-Setup.exe";

        /// <summary>
        /// Compared with the stored address after NormalizeApiBaseUrl, so a saved value with a
        /// trailing slash or without the scheme still matches it.
        /// </summary>
        private const string LegacyApiBaseUrl = "http://203.0.113.10:9988";
        private const string ApiBaseUrlEnvVar = "ELF_API_BASE_URL";

        /// <summary>Базовый URL AI-сервиса по умолчанию.</summary>
        public const string DefaultAiBaseUrl = "https://epharmacy.example/ai";
        private const string AiBaseUrlEnvVar = "ELF_AI_BASE_URL";

        /// <summary>
        /// Set once the interop copy has been attempted, whether or not it succeeded, so later
        /// connection-string reads skip the file work for the rest of the process.
        /// </summary>
        private static bool _sqliteInteropPrepared;
        private static readonly object _sqliteInteropLock = new object();

        /// <summary>
        /// Ссылка на установщик для авто-обновления.
        /// Переопределение: ELF_INSTALLER_URL.
        /// </summary>
        public static string InstallerDownloadUrl
        {
            get
            {
                string custom = Environment.GetEnvironmentVariable("ELF_INSTALLER_URL");
                // Only a non-blank value overrides the default; it is trimmed but otherwise used
                // as given, with no URL check.
                if (!String.IsNullOrWhiteSpace(custom)) return custom.Trim();
                return DefaultInstallerDownloadUrl;
            }
        }

        /// <summary>Базовый URL CDN. Переопределение: ELF_CDN_URL.</summary>
        public static string InstallerCdnUrl
        {
            get
            {
                string custom = Environment.GetEnvironmentVariable("ELF_CDN_URL");
                if (!String.IsNullOrWhiteSpace(custom)) return custom.Trim().TrimEnd('/');
                return DefaultInstallerCdnUrl;
            }
        }

        /// <summary>
        /// When the saved UpgradeSettings flag is set, Settings.Upgrade pulls values from the
        /// previous version's user settings, then the flag is cleared and saved so this happens
        /// only once; any failure is logged and the current settings are kept.
        /// </summary>
        public static void UpgradeUserSettingsIfNeeded()
        {
            try
            {
                if (Properties.Settings.Default.UpgradeSettings)
                {
                    Properties.Settings.Default.Upgrade();
                    Properties.Settings.Default.UpgradeSettings = false;
                    Properties.Settings.Default.Save();
                    AppDebugLog.Info("AppConfig", "User settings upgraded from previous version");
                }
            }
            catch (Exception ex)
            {
                AppDebugLog.Info("AppConfig", "Upgrade settings skipped: " + ex.Message);
            }
        }

        /// <summary>Сбрасывает устаревший ApiBaseUrl на адрес по умолчанию и очищает токен.</summary>
        public static void MigrateLegacySettings()
        {
            string stored = Properties.Settings.Default.ApiBaseUrl;
            // With no saved address there is nothing to migrate, and ApiBaseUrl falls through to
            // the environment variable or the default.
            if (String.IsNullOrWhiteSpace(stored)) return;

            string normalized = NormalizeApiBaseUrl(stored);
            if (String.Equals(normalized, LegacyApiBaseUrl, StringComparison.OrdinalIgnoreCase) ||
                String.Equals(normalized, LegacyApiBaseUrl, StringComparison.OrdinalIgnoreCase))
            {
                Properties.Settings.Default.ApiBaseUrl = DefaultApiBaseUrl;
                // The saved token is cleared together with the address, so the next session starts
                // without a token.
                Properties.Settings.Default.stringToken = String.Empty;
                Properties.Settings.Default.Save();
                AppDebugLog.Info("AppConfig", "ApiBaseUrl мигрирован: http://203.0.113.10:9988 -> https://epharmacy.example");
            }
        }

        /// <summary>
        /// The saved setting is checked first, then ELF_API_BASE_URL, then the default, so the
        /// environment variable takes effect only while no address is saved; every non-default
        /// result passes through NormalizeApiBaseUrl.
        /// </summary>
        public static string ApiBaseUrl
        {
            get
            {
                string stored = Properties.Settings.Default.ApiBaseUrl;
                if (!String.IsNullOrWhiteSpace(stored))
                    return NormalizeApiBaseUrl(stored);

                string env = Environment.GetEnvironmentVariable(ApiBaseUrlEnvVar);
                if (!String.IsNullOrWhiteSpace(env))
                    return NormalizeApiBaseUrl(env);

                return DefaultApiBaseUrl;
            }
        }

        /// <summary>
        /// Базовый URL AI-сервиса (без trailing '/').
        /// Переопределение: ELF_AI_BASE_URL.
        /// </summary>
        public static string AiBaseUrl
        {
            get
            {
                string env = Environment.GetEnvironmentVariable(AiBaseUrlEnvVar);
                // Unlike ApiBaseUrl, no saved setting is read and no scheme is added; only
                // whitespace and trailing slashes are removed.
                if (!String.IsNullOrWhiteSpace(env)) return env.Trim().TrimEnd('/');
                return DefaultAiBaseUrl;
            }
        }

        public static string NormalizeApiBaseUrl(string url)
        {
            if (String.IsNullOrWhiteSpace(url)) return DefaultApiBaseUrl;
            url = url.Trim().TrimEnd('/');
            if (!url.StartsWith("http://", StringComparison.OrdinalIgnoreCase) &&
                !url.StartsWith("https://", StringComparison.OrdinalIgnoreCase))
                url = "http://" + url;
            return url;
        }

        /// <summary>Данные в профиле пользователя: %LOCALAPPDATA%\ЭльФиСА\Электронная Фармация\</summary>
        public static string UserDataDirectory
        {
            get
            {
                // Built under the per-user local application data folder; the directory is created
                // on every read.
                string root = Path.Combine(
                    Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData),
                    "VelmeRio",
                    "Электронная Фармация");
                // Creation errors are swallowed, so the path is returned even when the folder
                // could not be created.
                try { Directory.CreateDirectory(root); }
                catch { }
                return root;
            }
        }

        /// <summary>
        /// Reading this creates the user data folder but not Logs itself; AppDebugLog creates Logs
        /// before each write.
        /// </summary>
        public static string LogsDirectory => Path.Combine(UserDataDirectory, "Logs");

        public static string SqliteDbPath
        {
            get
            {
                // Every read of the path runs the migration check, which returns at once when the
                // user copy already exists.
                MigrateLegacySqliteDatabaseIfNeeded();
                return Path.Combine(UserDataDirectory, "efClient.db");
            }
        }

        /// <summary>
        /// Looks for an older database in the executable folder and then in its Data subfolder,
        /// copies the first one found into the user data folder and stops; an existing user
        /// database is never replaced, and errors are logged and skipped.
        /// </summary>
        private static void MigrateLegacySqliteDatabaseIfNeeded()
        {
            try
            {
                string userDb = Path.Combine(UserDataDirectory, "efClient.db");
                if (File.Exists(userDb)) return;

                string baseDir = AppDomain.CurrentDomain.BaseDirectory;
                string[] legacyCandidates = {
                    Path.Combine(baseDir, "efClient.db"),
                    Path.Combine(baseDir, "Data", "efClient.db")
                };
                foreach (string legacy in legacyCandidates)
                {
                    if (!File.Exists(legacy)) continue;
                    // Overwrite is false, so if the user file appears between the existence check
                    // and the copy, Copy throws and the catch below logs it.
                    File.Copy(legacy, userDb, false);
                    AppDebugLog.Info("AppConfig", "SQLite DB migrated: " + legacy + " -> " + userDb);
                    return;
                }
            }
            catch (Exception ex)
            {
                AppDebugLog.Info("AppConfig", "SQLite DB migrate skipped: " + ex.Message);
            }
        }

        public static string SqliteConnectionString
        {
            get
            {
                // Runs before the path is resolved, so the interop library is in place before any
                // connection is opened with this string.
                EnsureSQLiteInteropInBaseDir();
                return "Data Source=" + SqliteDbPath + ";Version=3;New=False;";
            }
        }

        /// <summary>ИД аптеки.</summary>
        public static string LocationId
        {
            get { return Properties.Settings.Default.LocationId ?? String.Empty; }
        }

        public static void SetLocationId(string locationId)
        {
            // Null is stored as an empty string, surrounding whitespace is trimmed, and the
            // setting is saved at once.
            Properties.Settings.Default.LocationId = (locationId ?? String.Empty).Trim();
            Properties.Settings.Default.Save();
        }

        /// <summary>Папка для выгрузки приходных накладных.</summary>
        public static string InvoiceExportPath
        {
            get { return Properties.Settings.Default.InvoiceExportPath ?? String.Empty; }
        }

        public static void SetInvoiceExportPath(string path)
        {
            // Same handling as SetLocationId: null becomes empty, the value is trimmed and saved
            // immediately.
            Properties.Settings.Default.InvoiceExportPath = (path ?? String.Empty).Trim();
            Properties.Settings.Default.Save();
        }

        /// <summary>
        /// Базовый URL для проверки обновлений.
        /// Переопределение: ELF_UPDATE_CHECK_BASE_URL или Settings.UpdateCheckBaseUrl.
        /// </summary>
        public static string UpdateCheckBaseUrl
        {
            get
            {
                string custom = Environment.GetEnvironmentVariable("ELF_UPDATE_CHECK_BASE_URL");
                if (!String.IsNullOrWhiteSpace(custom)) return NormalizeApiBaseUrl(custom);
                string stored = Properties.Settings.Default.UpdateCheckBaseUrl;
                if (!String.IsNullOrWhiteSpace(stored)) return NormalizeApiBaseUrl(stored);
                return DefaultUpdateCheckBaseUrl;
            }
        }

        public static string UpdateRepo
        {
            get
            {
                string custom = Environment.GetEnvironmentVariable("ELF_UPDATE_REPO");
                // Trim('/') strips slashes at both ends, e.g. "/owner/repo/" becomes "owner/repo".
                if (!String.IsNullOrWhiteSpace(custom)) return custom.Trim().Trim('/');
                string stored = Properties.Settings.Default.UpdateRepo;
                if (!String.IsNullOrWhiteSpace(stored)) return stored.Trim().Trim('/');
                return DefaultUpdateRepo;
            }
        }

        /// <summary>Токен API обновлений: ELF_UPDATE_API_TOKEN или Settings.UpdateApiToken.</summary>
        public static string UpdateApiToken
        {
            get
            {
                string env = Environment.GetEnvironmentVariable("ELF_UPDATE_API_TOKEN");
                // The environment value is trimmed; the saved token is returned as stored, or
                // empty when null.
                if (!String.IsNullOrWhiteSpace(env)) return env.Trim();
                return Properties.Settings.Default.UpdateApiToken ?? String.Empty;
            }
        }

        /// <summary>
        /// Copies SQLite.Interop.dll, and its .pdb when present, from the x64 or x86 subfolder into
        /// the executable folder, overwriting any existing copy.
        /// </summary>
        private static void EnsureSQLiteInteropInBaseDir()
        {
            if (_sqliteInteropPrepared) return;
            lock (_sqliteInteropLock)
            {
                // Re-checked inside the lock so that when two threads pass the first check
                // together, only one performs the copy.
                if (_sqliteInteropPrepared) return;
                string baseDir = AppDomain.CurrentDomain.BaseDirectory;
                string rootTarget = Path.Combine(baseDir, "SQLite.Interop.dll");
                // Chosen by the bitness of the running process, not of the operating system.
                string arch = Environment.Is64BitProcess ? "x64" : "x86";
                string sourceDll = Path.Combine(baseDir, arch, "SQLite.Interop.dll");
                string sourcePdb = Path.Combine(baseDir, arch, "SQLite.Interop.pdb");
                try
                {
                    if (File.Exists(sourceDll))
                    {
                        File.Copy(sourceDll, rootTarget, true);
                        string rootPdb = Path.Combine(baseDir, "SQLite.Interop.pdb");
                        if (File.Exists(sourcePdb))
                            File.Copy(sourcePdb, rootPdb, true);
                    }
                }
                catch { }
                // Set even after a failed or skipped copy, so there is no retry within this
                // process.
                _sqliteInteropPrepared = true;
            }
        }
    }
}
