// Stand-in for wyDay.Controls.AutomaticUpdater: the updater library is not served and its update
// server can't be had. A check records its time and shows the "failed to check" text.
namespace wyDay.Controls
{
    using System;
    using System.ComponentModel;
    using System.Windows.Forms;

    public enum UpdateStepOn
    {
        Nothing
    }

    public class AutomaticUpdater : Control, ISupportInitialize
    {
        public Form ContainerForm { get; set; }
        public string GUID { get; set; }
        public ToolStripItem ToolStripItem { get; set; }
        public string wyUpdateCommandline { get; set; }
        public bool ClosingForInstall => false;
        public DateTime LastCheckDate { get; private set; }
        public UpdateStepOn UpdateStepOn => UpdateStepOn.Nothing;
        public Translation Translation { get; } = new Translation();

        public void BeginInit()
        {
        }

        public void EndInit()
        {
        }

        /// <summary>
        /// This stub never contacts an update server; the library performs a real check, while the
        /// stub only stamps the time and shows the failure text.
        /// </summary>
        public void ForceCheckForUpdate()
        {
            LastCheckDate = DateTime.Now;
            if (ToolStripItem != null)
            {
                ToolStripItem.Text = Translation.FailedToCheck;
            }
        }
    }

    public class Translation
    {
        public string CheckForUpdatesMenu, DownloadUpdateMenu, InstallUpdateMenu, CancelUpdatingMenu,
            CancelCheckingMenu, HideMenu, ViewChangesMenu, PrematureExitTitle, PrematureExitMessage,
            StopChecking, StopDownloading, StopExtracting, TryAgainLater, TryAgainNow, ViewError,
            CloseButton, ErrorTitle, UpdateNowButton, ChangesInVersion, FailedToCheck, FailedToDownload,
            FailedToExtract, Checking, Downloading, Extracting, UpdateAvailable, InstallOnNextStart,
            AlreadyUpToDate, SuccessfullyUpdated, UpdateFailed;
    }
}
