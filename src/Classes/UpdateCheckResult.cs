/*
 * Carries one update check's outcome: success flag, whether an update is required, local and
 * latest versions, links and any error message.
 */
namespace Электронная_Фармация.Classes
{
    public sealed class UpdateCheckResult
    {
        public bool CheckedOk { get; set; }
        public bool UpdateRequired { get; set; }
        public string LocalVersion { get; set; }
        public string LatestVersion { get; set; }
        public string ReleaseUrl { get; set; }
        public string DownloadUrl { get; set; }
        public string ErrorMessage { get; set; }
    }
}
