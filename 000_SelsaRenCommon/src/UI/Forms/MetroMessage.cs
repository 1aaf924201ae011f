using System;
using System.Windows.Forms;
using SelsaRen.Common.Cli;
using SelsaRen.Common.Logging;
using SelsaRen.Common.Misc;

namespace SelsaRen.Common.UI.Forms
{
    /// <summary>
    /// Message boxes of the products: every message is logged and shown over its owner; on the command line it is
    /// written to the console and the box's first button is taken
    /// </summary>
    public class MetroMessageInternal
    {
        public static DialogResult ShowInternal(IWin32Window owner, string text, string caption, MessageBoxButtons buttons, MessageBoxIcon icon, bool checkUACNeeded)
        {
            Logger.Info("{0}: {1}", icon, text);
            if (ComConsole.IsConsoleMode)
            {
                Console.WriteLine(text);
                return buttons == MessageBoxButtons.OK || buttons == MessageBoxButtons.OKCancel ? DialogResult.OK
                    : buttons == MessageBoxButtons.AbortRetryIgnore ? DialogResult.Abort
                    : buttons == MessageBoxButtons.RetryCancel ? DialogResult.Retry : DialogResult.Yes;
            }
            return owner == null ? MessageBox.Show(text, caption, buttons, icon) : MessageBox.Show(owner, text, caption, buttons, icon);
        }
    }

    /// <summary>
    /// The message boxes of the running product, captioned with its name
    /// </summary>
    public static class MetroMessage
    {
        public static DialogResult Exception(IWin32Window owner, Exception ex)
        {
            return Show(owner, ex.Message, MessageBoxButtons.OK, MessageBoxIcon.Error);
        }

        public static DialogResult Info(IWin32Window owner, string text)
        {
            return Show(owner, text, MessageBoxButtons.OK, MessageBoxIcon.Information);
        }

        public static DialogResult Question(IWin32Window owner, string text, MessageBoxButtons buttons = MessageBoxButtons.YesNoCancel)
        {
            return Show(owner, text, buttons, MessageBoxIcon.Question);
        }

        public static DialogResult Warning(IWin32Window owner, string text, MessageBoxButtons buttons = MessageBoxButtons.OK)
        {
            return Show(owner, text, buttons, MessageBoxIcon.Warning);
        }

        private static DialogResult Show(IWin32Window owner, string text, MessageBoxButtons buttons, MessageBoxIcon icon)
        {
            return MetroMessageInternal.ShowInternal(owner, text, ProductInfo.Instance.ProductName, buttons, icon, false);
        }
    }
}
