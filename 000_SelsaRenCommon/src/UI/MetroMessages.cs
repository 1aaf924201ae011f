/*
 * Message boxes with no owner, captioned with the product name and passed to
 * MetroMessageInternal.ShowInternal, which logs them and, in console mode, prints them and returns
 * the first button.
 */
using System;
using System.Windows.Forms;
using SelsaRen.Common.Misc;

namespace SelsaRen.Common.UI
{
    /// <summary>
    /// Message boxes of the library; each message is logged too (MetroMessageInternal)
    /// </summary>
    public static class MetroMessages
    {
        public static DialogResult Info(string message)
        {
            return Forms.MetroMessageInternal.ShowInternal(null, message, ProductInfo.Instance.ProductName, MessageBoxButtons.OK, MessageBoxIcon.Information, false);
        }

        /// <summary>
        /// In console mode the result is the first button of buttons, so OKCancel gives OK.
        /// </summary>
        public static DialogResult Warning(string message, MessageBoxButtons buttons)
        {
            return Forms.MetroMessageInternal.ShowInternal(null, message, ProductInfo.Instance.ProductName, buttons, MessageBoxIcon.Warning, false);
        }

        public static DialogResult Exception(Exception exception)
        {
            return Forms.MetroMessageInternal.ShowInternal(null, exception.Message, ProductInfo.Instance.ProductName, MessageBoxButtons.OK, MessageBoxIcon.Error, false);
        }
    }
}
