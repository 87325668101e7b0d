// Stand-in for the Autoupdater.NET.Official package, which is not served here: the update check
// reaches no update server, so it reports that no result came back and downloads nothing.
using System;

namespace AutoUpdaterDotNET
{
    public delegate void CheckForUpdateEventHandler(UpdateInfoEventArgs args);

    public class UpdateInfoEventArgs : EventArgs
    {
        public bool IsUpdateAvailable { get; set; }
        public bool Mandatory { get; set; }
        public Version CurrentVersion { get; set; }
    }

    public static class AutoUpdater
    {
        public static bool RunUpdateAsAdmin { get; set; }

        public static event CheckForUpdateEventHandler CheckForUpdateEvent;

        public static void Start(string appCast)
        {
            CheckForUpdateEvent?.Invoke(null);
        }

        public static bool DownloadUpdate()
        {
            return false;
        }
    }
}
