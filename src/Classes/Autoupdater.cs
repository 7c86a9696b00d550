/*
 * Installs a new build of the running application from a ZIP release file. The archive is
 * downloaded and unpacked under a new temp folder, and the folder holding the app's exe is
 * located. A generated batch script is then started with four arguments: the source folder, the
 * install folder, the exe file name and the current process id. The script waits for this process
 * to end, renames the old exe to .old, copies the new files over the install folder, restores the
 * old exe if no exe is left, and restarts the app. The temp folder is deleted only when
 * preparation fails, because on success the script runs from it.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Threading.Tasks;

namespace Электронная_Фармация.Classes
{
    /// <summary>
    /// Скачивает ZIP, запасное .exe.old и запускает cmd-апдейтер.
    /// </summary>
    public static class AutoUpdater
    {
        /// <summary>
        /// Returns as soon as the script process has started and does not stop the application
        /// itself. The script waits for this process by id and force-kills it after about 40 polls.
        /// Each step message goes to the debug log and to the optional status sink.
        /// </summary>
        public static async Task ApplyUpdateAsync(UpdateCheckResult update, IProgress<string> status = null)
        {
            if (update == null) throw new ArgumentNullException(nameof(update));

            // DownloadUrl wins over ReleaseUrl, and the chosen link must end in .zip in any letter
            // case.
            var zipUrl = !string.IsNullOrWhiteSpace(update.DownloadUrl)
                ? update.DownloadUrl
                : update.ReleaseUrl;

            if (string.IsNullOrWhiteSpace(zipUrl) ||
                !zipUrl.EndsWith(".zip", StringComparison.OrdinalIgnoreCase))
            {
                // Two failures get different messages: a link that exists but is not a ZIP (for
                // example a release page) and no link at all.
                if (!string.IsNullOrWhiteSpace(zipUrl) &&
                    !zipUrl.EndsWith(".zip", StringComparison.OrdinalIgnoreCase))
                    throw new InvalidOperationException(
                        "В релизе нет ZIP-сборки. Прикрепите ElectronicPharmacy-vX.Y.Z.zip к Release.");

                throw new InvalidOperationException("Нет ссылки на ZIP обновления.");
            }

            // Trimmed so that the script's "%DST%\%EXENAME%" paths join with a single separator.
            var installDir = AppDomain.CurrentDomain.BaseDirectory.TrimEnd(
                Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar);

            // MainModule can be null or point to a missing file. The fallback takes the first .exe
            // in the install folder that is not a .vshost.exe host. Only the file name reaches the
            // script, which looks that name up in the install folder.
            var currentExe = Process.GetCurrentProcess().MainModule?.FileName;
            if (string.IsNullOrWhiteSpace(currentExe) || !File.Exists(currentExe))
            {
                currentExe = Directory.GetFiles(installDir, "*.exe")
                    .FirstOrDefault(p => !p.EndsWith(".vshost.exe", StringComparison.OrdinalIgnoreCase));
            }

            if (string.IsNullOrWhiteSpace(currentExe))
                throw new InvalidOperationException("Не найден текущий exe.");

            var workRoot = Path.Combine(Path.GetTempPath(), "elfisa-update-" + Guid.NewGuid().ToString("N"));
            var zipPath = Path.Combine(workRoot, "update.zip");
            var extractDir = Path.Combine(workRoot, "extract");
            Directory.CreateDirectory(extractDir);

            try
            {
                Report(status, "Скачивание обновления...");
                await DownloadAsync(zipUrl, zipPath).ConfigureAwait(false);

                Report(status, "Распаковка...");
                ZipFile.ExtractToDirectory(zipPath, extractDir);

                // When the archive wraps the build in a top-level folder, the payload is that
                // inner folder and not the extract root.
                var payloadDir = FindPayloadDirectory(extractDir);
                if (payloadDir == null)
                    throw new InvalidOperationException("В архиве не найден exe приложения.");

                // Moves the payload, if possible, to a fixed path next to the script. If the move
                // throws, payloadDir keeps pointing at the folder found under extract, and the
                // script copies from there.
                var payloadKeep = Path.Combine(workRoot, "payload");
                try
                {
                    if (Directory.Exists(payloadKeep))
                        Directory.Delete(payloadKeep, true);
                    Directory.Move(payloadDir, payloadKeep);
                    payloadDir = payloadKeep;
                }
                catch
                {
                    // оставляем extract
                }

                // A test write decides elevation: if the current user cannot write to the install
                // folder, the script is started through UAC.
                var needsAdmin = !IsDirectoryWritable(installDir);

                var updaterPath = Path.Combine(workRoot, "apply-update.cmd");
                WriteUpdaterScript(updaterPath);

                Report(status, needsAdmin ? "Нужны права администратора для установки в Program Files..." : "Подготовка перезапуска...");

                // These become %1 to %4 in the script, for example "C:\Temp\w\payload" "C:\App"
                // "App.exe" 4812.
                var args =
                    Quote(payloadDir) + " " +
                    Quote(installDir) + " " +
                    Quote(Path.GetFileName(currentExe)) + " " +
                    Process.GetCurrentProcess().Id;

                var psi = new ProcessStartInfo
                {
                    UseShellExecute = true,
                    WorkingDirectory = workRoot,
                    WindowStyle = needsAdmin ? ProcessWindowStyle.Normal : ProcessWindowStyle.Hidden,
                    CreateNoWindow = !needsAdmin
                };

                // The runas verb works only with UseShellExecute, so the .cmd goes through cmd.exe
                // /c. The extra outer pair of quotes is there because cmd strips the first and
                // last quote of a /c line that starts with one, which leaves the quoted script
                // path and its arguments intact.
                if (needsAdmin)
                {
                    psi.FileName = "cmd.exe";
                    psi.Arguments = "/c \"\"" + updaterPath + "\" " + args + "\"";
                    psi.Verb = "runas";
                }
                else
                {
                    psi.FileName = updaterPath;
                    psi.Arguments = args;
                }

                try
                {
                    Process.Start(psi);
                }
                catch (Win32Exception ex) when (ex.NativeErrorCode == 1223)
                {
                    // Only the native error code in the filter becomes this message. Other start
                    // failures pass through unchanged and still trigger the temp folder cleanup.
                    throw new InvalidOperationException(
                        "Обновление отменено: нужны права администратора (программа установлена в Program Files).", ex);
                }

                AppDebugLog.Info("AutoUpdater",
                    $"Updater started. elevate={needsAdmin}, payload={payloadDir}, install={installDir}, ver={update.LatestVersion}");
            }
            catch
            {
                // Cleanup errors are swallowed so that the original exception is rethrown.
                try { if (Directory.Exists(workRoot)) Directory.Delete(workRoot, true); } catch { }
                throw;
            }
        }

        /// <summary>
        /// True only if a uniquely named file can be both created and deleted. Any exception,
        /// access denied included, counts as not writable.
        /// </summary>
        private static bool IsDirectoryWritable(string directory)
        {
            try
            {
                var probe = Path.Combine(directory, ".elfisa-write-" + Guid.NewGuid().ToString("N"));
                File.WriteAllText(probe, "ok");
                File.Delete(probe);
                return true;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// ResponseHeadersRead returns after the headers, so the body streams straight to disk. The
        /// 10-minute timeout covers the whole request. A configured token is sent as "token
        /// &lt;value&gt;". A non-success status throws before the file is created.
        /// </summary>
        private static async Task DownloadAsync(string url, string zipPath)
        {
            using (var client = new HttpClient { Timeout = TimeSpan.FromMinutes(10) })
            {
                var token = AppConfig.UpdateApiToken;
                if (!string.IsNullOrWhiteSpace(token))
                    client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("token", token.Trim());

                using (var response = await client.GetAsync(url, HttpCompletionOption.ResponseHeadersRead).ConfigureAwait(false))
                {
                    response.EnsureSuccessStatusCode();
                    using (var fs = new FileStream(zipPath, FileMode.Create, FileAccess.Write, FileShare.None))
                        await response.Content.CopyToAsync(fs).ConfigureAwait(false);
                }
            }
        }

        /// <summary>
        /// Searches every level of the extract and skips debugger host files, one named helper exe
        /// and files starting with "unins". The folder of the first remaining match, in enumeration
        /// order, becomes the payload root. Returns null if no file qualifies.
        /// </summary>
        private static string FindPayloadDirectory(string extractRoot)
        {
            var exe = Directory.GetFiles(extractRoot, "*.exe", SearchOption.AllDirectories)
                .FirstOrDefault(p =>
                {
                    var n = Path.GetFileName(p) ?? string.Empty;
                    return !n.EndsWith(".vshost.exe", StringComparison.OrdinalIgnoreCase)
                           && !n.Equals("UpdateCheckSmoke.exe", StringComparison.OrdinalIgnoreCase)
                           && !n.StartsWith("unins", StringComparison.OrdinalIgnoreCase);
                });

            return exe == null ? null : Path.GetDirectoryName(exe);
        }

        /// <summary>
        /// Delayed expansion is needed so that !N! and !ERRORLEVEL! are read at run time inside
        /// parenthesised blocks. Each step is logged to a file under %TEMP%.
        /// </summary>
        private static void WriteUpdaterScript(string path)
        {
            var cmd = new StringBuilder();
            cmd.AppendLine("@echo off");
            cmd.AppendLine("setlocal EnableDelayedExpansion");
            cmd.AppendLine("set \"SRC=%~1\"");
            cmd.AppendLine("set \"DST=%~2\"");
            cmd.AppendLine("set \"EXENAME=%~3\"");
            cmd.AppendLine("set \"PID=%~4\"");
            cmd.AppendLine("set \"LOG=%TEMP%\\elfisa-updater.log\"");
            cmd.AppendLine("echo ===== %DATE% %TIME% ===== > \"%LOG%\"");
            cmd.AppendLine("echo SRC=%SRC%>> \"%LOG%\"");
            cmd.AppendLine("echo DST=%DST%>> \"%LOG%\"");
            cmd.AppendLine("echo EXE=%EXENAME% PID=%PID%>> \"%LOG%\"");

            // Each pass checks the task list for the PID and pauses about one second with ping -n
            // 2. After 40 passes the process is killed.
            cmd.AppendLine("set \"N=0\"");
            cmd.AppendLine("echo Waiting for PID %PID% ... >> \"%LOG%\"");
            cmd.AppendLine(":waitloop");
            cmd.AppendLine("tasklist /FI \"PID eq %PID%\" 2>nul | findstr /C:\" %PID% \" >nul");
            cmd.AppendLine("if errorlevel 1 goto donewait");
            cmd.AppendLine("set /a N+=1");
            cmd.AppendLine("if !N! GEQ 40 (");
            cmd.AppendLine("  echo force kill PID %PID% >> \"%LOG%\"");
            cmd.AppendLine("  taskkill /PID %PID% /F >nul 2>&1");
            cmd.AppendLine("  goto donewait");
            cmd.AppendLine(")");
            cmd.AppendLine("ping 127.0.0.1 -n 2 >nul");
            cmd.AppendLine("goto waitloop");
            cmd.AppendLine(":donewait");
            cmd.AppendLine("ping 127.0.0.1 -n 2 >nul");
            // Afterwards any process still running under the exe's name is also killed, because a
            // running exe cannot be moved.
            cmd.AppendLine("echo taskkill by name >> \"%LOG%\"");
            cmd.AppendLine("taskkill /F /IM \"%EXENAME%\" >nul 2>&1");
            cmd.AppendLine("ping 127.0.0.1 -n 2 >nul");

            // The exe is renamed rather than deleted so that it can be put back if the copy leaves
            // no exe.
            cmd.AppendLine("if exist \"%DST%\\%EXENAME%.old\" del /F /Q \"%DST%\\%EXENAME%.old\" >nul 2>&1");
            cmd.AppendLine("if exist \"%DST%\\%EXENAME%\" (");
            cmd.AppendLine("  move /Y \"%DST%\\%EXENAME%\" \"%DST%\\%EXENAME%.old\" >> \"%LOG%\" 2>&1");
            cmd.AppendLine(")");

            cmd.AppendLine("echo Copying update... >> \"%LOG%\"");
            // /E copies subfolders, and /IS and /IT overwrite even identical files. /R:5 /W:1
            // retries locked files five times, one second apart. All .db files and the Logs folder
            // are excluded, so local data survives the update.
            cmd.AppendLine("robocopy \"%SRC%\" \"%DST%\" /E /IS /IT /R:5 /W:1 /NFL /NDL /NJH /NJS /XF efClient.db *.db /XD Logs");
            cmd.AppendLine("set \"RC=!ERRORLEVEL!\"");
            cmd.AppendLine("echo robocopy=!RC! >> \"%LOG%\"");

            // Success is judged by whether the exe exists. The robocopy exit code is only logged.
            cmd.AppendLine("if not exist \"%DST%\\%EXENAME%\" (");
            cmd.AppendLine("  echo COPY FAILED — restoring old exe >> \"%LOG%\"");
            cmd.AppendLine("  if exist \"%DST%\\%EXENAME%.old\" move /Y \"%DST%\\%EXENAME%.old\" \"%DST%\\%EXENAME%\" >nul 2>&1");
            cmd.AppendLine("  echo Не удалось заменить файлы программы. См. %TEMP%\\elfisa-updater.log");
            cmd.AppendLine("  pause");
            cmd.AppendLine("  exit /b 1");
            cmd.AppendLine(")");
            cmd.AppendLine("if exist \"%DST%\\%EXENAME%.old\" del /F /Q \"%DST%\\%EXENAME%.old\" >nul 2>&1");

            cmd.AppendLine("echo Starting \"%DST%\\%EXENAME%\" >> \"%LOG%\"");
            cmd.AppendLine("start \"\" /D \"%DST%\" \"%DST%\\%EXENAME%\"");
            cmd.AppendLine("exit /b 0");

            File.WriteAllText(path, cmd.ToString(), Encoding.Default);
        }

        /// <summary>
        /// Removes any quotes inside the value before wrapping it, so the value always forms one
        /// script argument. Null becomes "".
        /// </summary>
        private static string Quote(string value)
        {
            return "\"" + (value ?? string.Empty).Replace("\"", string.Empty) + "\"";
        }

        private static void Report(IProgress<string> status, string message)
        {
            AppDebugLog.Info("AutoUpdater", message);
            status?.Report(message);
        }
    }
}
