// Stand-in for the maker's update service, which cannot be reached here: the check finds no update server and says so.
using System.Windows.Forms;
using SelsaRen.Common.Logging;

namespace SelsaRen.Updater
{
    public static class ProductUpdater
    {
        public const string NoServerMessage = "No update server can be reached; no update was looked for.";

        /// <summary>
        /// The check at the start: its answer goes to the log only
        /// </summary>
        public static void CheckForUpdatesAndRenewalAtStartup(IWin32Window owner, object options, object activationManager)
        {
            Logger.Info(NoServerMessage);
        }
    }
}
