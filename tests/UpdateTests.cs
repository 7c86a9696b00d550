using Xunit;
using Электронная_Фармация.Classes;

namespace ElectronicPharmacy.Tests
{
    public class UpdateTests : TestProfile
    {
        [Fact]
        public void TheCurrentVersionNeedsNoUpdateAndAnOlderOneGetsTheReleaseZip()
        {
            UseServer();

            var current = UpdateChecker.CheckForUpdate();
            Assert.True(current.CheckedOk, current.ErrorMessage);
            Assert.False(current.UpdateRequired);

            var older = UpdateChecker.CheckForUpdate(null, null, null, "0.9.0");
            Assert.True(older.UpdateRequired);
            Assert.EndsWith(".zip", older.DownloadUrl);
        }
    }
}
