/*
 * Validates that a ButtonEdit's text names an existing directory, warning the user and refocusing
 * the editor when it does not.
 */
using SelsaRen.Common.UI.Forms;
using SelsaRen.Generate.Properties;
using DevExpress.XtraEditors;
using System.IO;
using System.Windows.Forms;

namespace SelsaRen.Generate.UI.Helpers
{
    public static class ExtensionMethods
    {
        public static bool ValidatePath(this ButtonEdit btn, IWin32Window owner = null)
        {
            var path = btn.Text;

            // An empty or null path passes, so the field may be left blank.
            if (string.IsNullOrEmpty(path))
                return true;

            if (!Directory.Exists(path))
            {
                MetroMessage.Info(owner, GuiStrings.INVALID_DIR_PATH);
                btn.Focus();
                return false;
            }

            return true;
        }
    }
}
