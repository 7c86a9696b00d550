/*
 * Appends timestamped lines to a per-day text file in the application's logs folder, with helpers
 * that format API requests, responses and failures before handing them to one shared writer.
 * Request and response bodies pass through SanitizeJson, which replaces password values and
 * shortens token values, and are then cut to a fixed length. Every write first checks whether
 * logging is turned off by an environment variable or a marker file, and file errors inside the
 * writer are swallowed. A single lock serializes appends from threads in this process.
 */
using System;
using System.IO;
using System.Net.Http;
using System.Text;
using System.Text.RegularExpressions;

namespace Электронная_Фармация.Classes
{
    /// <summary>
    /// Отладочный лог API-запросов и ошибок сервера.
    /// Файл: %LOCALAPPDATA%\ЭльФиСА\Электронная Фармация\Logs\api-debug-yyyy-MM-dd.log
    /// Отключить: переменная ELF_API_DEBUG=0 (или false) или файл api-debug.off рядом с exe.
    /// </summary>
    public static class AppDebugLog
    {
        private static readonly object Sync = new object();
        /// <summary>
        /// Bodies longer than this many characters are cut and marked with "...[truncated]".
        /// </summary>
        private const int MaxBodyLength = 8000;
        private const string DisableEnvVar = "ELF_API_DEBUG";
        private const string DisableMarkerFile = "api-debug.off";

        public static bool IsEnabled
        {
            get
            {
                // Only "0" or "false", in any case, disable logging; any other value, including an
                // unset variable, leaves it on unless the marker file exists in the executable
                // folder. Both are checked on every write.
                string env = Environment.GetEnvironmentVariable(DisableEnvVar);
                if (String.Equals(env, "0", StringComparison.OrdinalIgnoreCase) ||
                    String.Equals(env, "false", StringComparison.OrdinalIgnoreCase))
                    return false;

                string markerPath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, DisableMarkerFile);
                return !File.Exists(markerPath);
            }
        }

        public static string LogDirectory => AppConfig.LogsDirectory;

        /// <summary>
        /// The name uses the local date at the moment of writing, so entries after midnight go to a
        /// new file.
        /// </summary>
        public static string CurrentLogFilePath => Path.Combine(
            LogDirectory,
            String.Format("api-debug-{0:yyyy-MM-dd}.log", DateTime.Now));

        public static void Info(string category, string message)
        {
            Write("INFO", category, message, null);
        }

        public static void Warning(string category, string message)
        {
            Write("WARN", category, message, null);
        }

        public static void Error(string category, string message, Exception exception = null)
        {
            Write("ERROR", category, message, exception);
        }

        public static void ApiRequest(string method, string url, string requestBody = null, string extra = null)
        {
            StringBuilder sb = new StringBuilder();
            sb.Append(method).Append(" ").Append(url);
            if (!String.IsNullOrWhiteSpace(extra)) sb.Append(" | ").Append(extra);
            if (!String.IsNullOrWhiteSpace(requestBody))
                sb.Append(" | body=").Append(Truncate(SanitizeJson(requestBody)));
            Write("REQ", "Api", sb.ToString(), null);
        }

        public static void ApiResponse(string method, string url, int statusCode, long elapsedMs, string responseBody = null)
        {
            StringBuilder sb = new StringBuilder();
            sb.Append(method).Append(" ").Append(url);
            sb.Append(" -> HTTP ").Append(statusCode);
            sb.Append(" (").Append(elapsedMs).Append(" ms)");
            if (!String.IsNullOrWhiteSpace(responseBody))
                sb.Append(" | body=").Append(Truncate(SanitizeJson(responseBody)));
            // Status 400 and above is tagged RESP-ERR, e.g. 404 gives RESP-ERR and 302 gives RESP.
            Write(statusCode >= 400 ? "RESP-ERR" : "RESP", "Api", sb.ToString(), null);
        }

        public static void ApiFailure(string method, string url, long elapsedMs, Exception exception)
        {
            string msg = String.Format("{0} {1} failed after {2} ms: {3}",
                method, url, elapsedMs, exception != null ? exception.Message : null);
            Write("FAIL", "Api", msg, exception);
        }

        public static void ApiHttpError(string method, string url, int statusCode, string responseBody, string context = null)
        {
            StringBuilder sb = new StringBuilder();
            sb.Append(method).Append(" ").Append(url);
            sb.Append(" -> HTTP ").Append(statusCode);
            if (!String.IsNullOrWhiteSpace(context)) sb.Append(" | ").Append(context);
            if (!String.IsNullOrWhiteSpace(responseBody))
                sb.Append(" | body=").Append(Truncate(SanitizeJson(responseBody)));
            Write("HTTP-ERR", "Api", sb.ToString(), null);
        }

        /// <summary>
        /// Tokens of up to 8 characters are hidden entirely; longer ones keep their first and last
        /// four, e.g. "abcd1234wxyz" becomes "abcd...wxyz".
        /// </summary>
        public static string MaskToken(string token)
        {
            if (String.IsNullOrWhiteSpace(token)) return "(empty)";
            if (token.Length <= 8) return "***";
            return token.Substring(0, 4) + "..." + token.Substring(token.Length - 4);
        }

        public static string SanitizeJson(string json)
        {
            if (String.IsNullOrWhiteSpace(json)) return String.Empty;
            // Quoted password values are replaced regardless of key case, and the match is
            // rewritten without spaces around the colon.
            string masked = Regex.Replace(json, "\"password\"\\s*:\\s*\"[^\"]*\"", "\"password\":\"***\"",
                RegexOptions.IgnoreCase);
            // Each quoted token value is replaced by its MaskToken form, so a log line keeps only
            // its ends.
            masked = Regex.Replace(masked, "\"token\"\\s*:\\s*\"([^\"]*)\"",
                m => "\"token\":\"" + MaskToken(m.Groups[1].Value) + "\"",
                RegexOptions.IgnoreCase);
            return masked;
        }

        public static string FormatException(Exception exception)
        {
            if (exception == null) return String.Empty;
            StringBuilder sb = new StringBuilder();
            Exception ex = exception;
            int depth = 0;
            // Follows the inner-exception chain for at most 8 levels; only the outermost
            // exception's stack trace is included, and each inner one follows on its own line
            // prefixed "  -> ".
            while (ex != null && depth < 8)
            {
                if (depth > 0) { sb.AppendLine(); sb.Append("  -> "); }
                sb.Append(ex.GetType().Name).Append(": ").Append(ex.Message);
                if (!String.IsNullOrWhiteSpace(ex.StackTrace) && depth == 0)
                {
                    sb.AppendLine();
                    sb.Append(ex.StackTrace);
                }
                ex = ex.InnerException;
                depth++;
            }
            return sb.ToString();
        }

        private static void Write(string level, string category, string message, Exception exception)
        {
            // Checked before any formatting, so a disabled log costs only the environment and file
            // lookups.
            if (!IsEnabled) return;
            try
            {
                StringBuilder line = new StringBuilder();
                line.Append(DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss.fff"));
                line.Append(" [").Append(level).Append("] ");
                line.Append("[").Append(category).Append("] ");
                line.Append(message);
                if (exception != null)
                {
                    line.AppendLine();
                    line.Append(FormatException(exception));
                }
                // Creating the folder and appending share one lock so concurrent writers in this
                // process do not interleave lines.
                lock (Sync)
                {
                    Directory.CreateDirectory(LogDirectory);
                    File.AppendAllText(CurrentLogFilePath, line + Environment.NewLine, Encoding.UTF8);
                }
            }
            catch { }
        }

        private static string Truncate(string text)
        {
            // Null comes back as an empty string; text at or under the limit is returned
            // unchanged.
            if (String.IsNullOrEmpty(text) || text.Length <= MaxBodyLength) return text ?? String.Empty;
            return text.Substring(0, MaxBodyLength) + "...[truncated]";
        }
    }
}
