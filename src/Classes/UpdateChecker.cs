/*
 * Asks a Gitea server for a repository's latest release and decides whether that release's tag is
 * newer than the running build. The sync and async entry points both lead into one async method,
 * and any null override falls back to the matching AppConfig value. Version strings from the
 * assembly and from the release tag go through NormalizeVersion and TryParseVersion: a leading "v"
 * and a "-suffix" are removed and the string is padded to four parts before the System.Version
 * comparison. Network, HTTP-status and empty-tag failures come back as a result with CheckedOk
 * false, and only the synchronous overload also turns thrown exceptions into such a result.
 */
using System;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Reflection;
using System.Text.Json;
using System.Text.Json.Serialization;
using System.Threading.Tasks;

namespace Электронная_Фармация.Classes
{
    /// <summary>
    /// Проверка релизов через Gitea API.
    /// </summary>
    public static class UpdateChecker
    {
        /// <summary>
        /// Shared by every call; case-insensitive matching lets the snake_case names declared on
        /// the DTOs match even if the letter case differs.
        /// </summary>
        private static readonly JsonSerializerOptions JsonOptions = new JsonSerializerOptions
        {
            PropertyNameCaseInsensitive = true
        };

        public static UpdateCheckResult CheckForUpdate()
        {
            // All nulls mean the URL, repo and token come from AppConfig and the local version
            // comes from the assembly.
            return CheckForUpdate(null, null, null, null);
        }

        public static UpdateCheckResult CheckForUpdate(string baseUrl, string repo, string token, string localVersionOverride)
        {
            try
            {
                // Blocks on the async path. The awaits inside use ConfigureAwait(false), so they
                // do not need to resume on the blocked caller's synchronization context.
                return CheckForUpdateAsync(baseUrl, repo, token, localVersionOverride).GetAwaiter().GetResult();
            }
            catch (Exception ex)
            {
                AppDebugLog.Info("UpdateChecker", "Проверка обновлений пропущена: " + ex.Message);
                // Unlike the async path, the override is stored here as given, without
                // normalization.
                return new UpdateCheckResult
                {
                    CheckedOk = false,
                    UpdateRequired = false,
                    LocalVersion = localVersionOverride ?? GetLocalVersionString(),
                    ErrorMessage = ex.Message
                };
            }
        }

        public static Task<UpdateCheckResult> CheckForUpdateAsync()
        {
            return CheckForUpdateAsync(null, null, null, null);
        }

        public static async Task<UpdateCheckResult> CheckForUpdateAsync(
            string baseUrlOverride,
            string repoOverride,
            string tokenOverride,
            string localVersionOverride)
        {
            string localVersion = string.IsNullOrWhiteSpace(localVersionOverride)
                ? GetLocalVersionString()
                : NormalizeVersion(localVersionOverride);

            var result = new UpdateCheckResult
            {
                LocalVersion = localVersion
            };

            // Trimming the slashes keeps the URL concatenation below free of doubled separators.
            // An empty-string override is not null, so it is kept and then rejected by the check
            // that follows.
            string baseUrl = (baseUrlOverride ?? AppConfig.UpdateCheckBaseUrl).TrimEnd('/');
            string repo = (repoOverride ?? AppConfig.UpdateRepo).Trim('/');
            if (string.IsNullOrWhiteSpace(baseUrl) || string.IsNullOrWhiteSpace(repo))
            {
                result.CheckedOk = false;
                result.ErrorMessage = "UpdateCheckBaseUrl/UpdateRepo не заданы";
                return result;
            }

            // For repo "org/app" the request goes to base +
            // "/api/v1/repos/org/app/releases/latest".
            string apiUrl = baseUrl + "/api/v1/repos/" + repo + "/releases/latest";
            using (var client = new HttpClient())
            {
                // When this timeout expires, GetAsync throws, and the catch below reports it like
                // any other network failure.
                client.Timeout = TimeSpan.FromSeconds(8);
                string token = tokenOverride ?? AppConfig.UpdateApiToken;
                if (!string.IsNullOrWhiteSpace(token))
                {
                    // Gitea accepts API tokens under the "token" authorization scheme.
                    client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("token", token.Trim());
                }
                client.DefaultRequestHeaders.Accept.Add(new MediaTypeWithQualityHeaderValue("application/json"));

                AppDebugLog.Info("UpdateChecker", "GET " + apiUrl);
                HttpResponseMessage response;
                // Only transport failures throw here; a non-success status comes back as a normal
                // response and is handled after the body is read.
                try
                {
                    response = await client.GetAsync(apiUrl).ConfigureAwait(false);
                }
                catch (Exception ex)
                {
                    AppDebugLog.Info("UpdateChecker", "Сеть недоступна, обновление не блокируем: " + ex.Message);
                    result.CheckedOk = false;
                    result.ErrorMessage = ex.Message;
                    return result;
                }

                // The body is read before the status check so that an error response can be
                // logged, cut to 200 characters.
                string content = await response.Content.ReadAsStringAsync().ConfigureAwait(false);
                if (!response.IsSuccessStatusCode)
                {
                    AppDebugLog.Info("UpdateChecker", string.Format(
                        "releases/latest HTTP {0}: {1}",
                        (int)response.StatusCode,
                        Truncate(content, 200)));
                    result.CheckedOk = false;
                    result.ErrorMessage = string.Format("HTTP {0}", (int)response.StatusCode);
                    return result;
                }

                // Malformed JSON throws here and is not caught in this method; the synchronous
                // wrapper is where that exception becomes a result.
                GiteaRelease release = JsonSerializer.Deserialize<GiteaRelease>(content, JsonOptions);
                if (release == null || string.IsNullOrWhiteSpace(release.TagName))
                {
                    result.CheckedOk = false;
                    result.ErrorMessage = "Пустой ответ releases/latest";
                    return result;
                }

                // The normalized form is used for the comparison, and the raw tag is still used to
                // build the fallback release-page URL.
                string remoteVersion = NormalizeVersion(release.TagName);
                result.LatestVersion = remoteVersion;
                result.ReleaseUrl = string.IsNullOrWhiteSpace(release.HtmlUrl)
                    ? baseUrl + "/" + repo + "/releases/tag/" + release.TagName
                    : release.HtmlUrl;
                // If the release has no usable asset, the download link falls back to the release
                // page.
                result.DownloadUrl = PickZipAssetUrl(release) ?? result.ReleaseUrl;
                result.CheckedOk = true;
                // If either version cannot be parsed, this is false, so an unreadable tag never
                // forces an update.
                result.UpdateRequired = IsRemoteNewer(remoteVersion, localVersion);

                AppDebugLog.Info("UpdateChecker", string.Format(
                    "Локально={0}, latest={1}, updateRequired={2}",
                    localVersion,
                    remoteVersion,
                    result.UpdateRequired));

                return result;
            }
        }

        public static string GetLocalVersionString()
        {
            try
            {
                Assembly assembly = Assembly.GetExecutingAssembly();
                var fileVersion = assembly.GetCustomAttribute<AssemblyFileVersionAttribute>()?.Version;
                if (!string.IsNullOrWhiteSpace(fileVersion))
                {
                    return NormalizeVersion(fileVersion);
                }
                return NormalizeVersion(assembly.GetName().Version?.ToString() ?? "0.0.0.0");
            }
            catch
            {
                return "0.0.0.0";
            }
        }

        public static bool IsRemoteNewer(string remoteTag, string localVersion)
        {
            if (!TryParseVersion(remoteTag, out Version remote) || !TryParseVersion(localVersion, out Version local))
            {
                return false;
            }

            return remote > local;
        }

        public static string NormalizeVersion(string value)
        {
            if (string.IsNullOrWhiteSpace(value))
            {
                return "0.0.0.0";
            }

            value = value.Trim();
            if (value.StartsWith("v", StringComparison.OrdinalIgnoreCase))
            {
                value = value.Substring(1);
            }

            // The suffix is cut only when '-' is not the first character, so a value like "-x" is
            // kept whole.
            int plus = value.IndexOf('-');
            if (plus > 0)
            {
                value = value.Substring(0, plus);
            }

            if (TryParseVersion(value, out Version parsed))
            {
                return parsed.ToString();
            }

            return value;
        }

        public static bool TryParseVersion(string value, out Version version)
        {
            version = null;
            if (string.IsNullOrWhiteSpace(value))
            {
                return false;
            }

            value = value.Trim();
            if (value.StartsWith("v", StringComparison.OrdinalIgnoreCase))
            {
                value = value.Substring(1);
            }

            int plus = value.IndexOf('-');
            if (plus > 0)
            {
                value = value.Substring(0, plus);
            }

            string[] parts = value.Split('.');
            if (parts.Length == 1)
            {
                value = value + ".0.0.0";
            }
            else if (parts.Length == 2)
            {
                value = value + ".0.0";
            }
            else if (parts.Length == 3)
            {
                value = value + ".0";
            }

            return Version.TryParse(value, out version);
        }

        private static string PickZipAssetUrl(GiteaRelease release)
        {
            if (release?.Assets == null || release.Assets.Length == 0)
            {
                return null;
            }

            // Takes the first asset whose name ends in ".zip". Otherwise it takes the first asset
            // with any download URL, and if there is none the result is null.
            GiteaAsset zip = release.Assets.FirstOrDefault(a =>
                !string.IsNullOrWhiteSpace(a?.Name)
                && a.Name.EndsWith(".zip", StringComparison.OrdinalIgnoreCase));

            if (zip == null)
            {
                zip = release.Assets.FirstOrDefault(a => !string.IsNullOrWhiteSpace(a?.BrowserDownloadUrl));
            }

            return zip?.BrowserDownloadUrl;
        }

        private static string Truncate(string s, int max)
        {
            if (string.IsNullOrEmpty(s) || s.Length <= max)
            {
                return s ?? string.Empty;
            }
            // A cut string is max + 3 characters long, counting the ellipsis.
            return s.Substring(0, max) + "...";
        }

        /// <summary>
        /// Only the three release fields this class reads are mapped; the deserializer skips any
        /// other JSON properties.
        /// </summary>
        private sealed class GiteaRelease
        {
            [JsonPropertyName("tag_name")]
            public string TagName { get; set; }

            [JsonPropertyName("html_url")]
            public string HtmlUrl { get; set; }

            [JsonPropertyName("assets")]
            public GiteaAsset[] Assets { get; set; }
        }

        private sealed class GiteaAsset
        {
            [JsonPropertyName("name")]
            public string Name { get; set; }

            [JsonPropertyName("browser_download_url")]
            public string BrowserDownloadUrl { get; set; }
        }
    }
}
