using System;
using System.Windows.Forms;
using SelsaRen.Common.Logging;

namespace SelsaRen.Common.UI
{
    /// <summary>
    /// Message boxes of the library; each message is logged too
    /// </summary>
    public static class MetroMessages
    {
        public static DialogResult Info(string message)
        {
            Logger.Info(message);
            return MessageBox.Show(message, Application.ProductName, MessageBoxButtons.OK, MessageBoxIcon.Information);
        }

        public static DialogResult Warning(string message, MessageBoxButtons buttons)
        {
            Logger.Warning(message);
            return MessageBox.Show(message, Application.ProductName, buttons, MessageBoxIcon.Warning);
        }

        public static DialogResult Exception(Exception exception)
        {
            Logger.Exception(exception);
            return MessageBox.Show(exception.Message, Application.ProductName, MessageBoxButtons.OK, MessageBoxIcon.Error);
        }
    }
}
