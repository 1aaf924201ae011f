// Stand-in for the maker's update service, which cannot be reached here: the check finds no update server and says so.
using System.Windows.Forms;
using SelsaRen.Common.Logging;
using SelsaRen.Common.UI.Forms;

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

        /// <summary>
        /// The check the user asks for: its answer is shown
        /// </summary>
        public static void CheckForUpdates(IWin32Window owner)
        {
            MetroMessage.Info(owner, NoServerMessage);
        }
    }
}
