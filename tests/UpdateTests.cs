using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Xunit;
using Электронная_Фармация.Classes;

namespace ElectronicPharmacy.Tests
{
    public class UpdateTests : TestProfile
    {
        /// <summary>
        /// Records each progress message in the order it is reported, so the second test can
        /// compare the exact sequence ApplyUpdateAsync produces.
        /// </summary>
        private sealed class Steps : IProgress<string>
        {
            public readonly List<string> Seen = new List<string>();
            public void Report(string value) => Seen.Add(value);
        }

        [Fact]
        public void TheCurrentVersionNeedsNoUpdateAndAnOlderOneGetsTheReleaseZip() => OnUiThread(() =>
        {
            UseServer();

            var current = UpdateChecker.CheckForUpdate();
            Assert.True(current.CheckedOk, current.ErrorMessage);
            Assert.False(current.UpdateRequired);

            // Passing "0.9.0" as the fourth argument checks against an older version, so an update
            // is required and the download URL must name a zip archive.
            var older = UpdateChecker.CheckForUpdate(null, null, null, "0.9.0");
            Assert.True(older.UpdateRequired);
            Assert.EndsWith(".zip", older.DownloadUrl);
        });

        [Fact]
        public async Task TheReleaseIsDownloadedUnpackedAndHandedToTheUpdaterScript()
        {
            UseServer();
            var update = UpdateChecker.CheckForUpdate(null, null, null, "0.9.0");
            var steps = new Steps();

            // The updater is a Windows script: starting it is where the job ends here, whether or not this machine can run it.
            await Record.ExceptionAsync(() => AutoUpdater.ApplyUpdateAsync(update, steps));

            // Only messages reported before any captured exception are compared, so all three must
            // appear, exactly and in this order.
            Assert.Equal(new[] { "Скачивание обновления...", "Распаковка...", "Подготовка перезапуска..." }, steps.Seen);
        }
    }
}
