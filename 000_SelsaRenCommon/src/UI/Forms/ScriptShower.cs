/*
 * Opens a window, read-only or editable, showing a text file's whole contents in a monospaced
 * font. The window is sized 700 by 500, and Escape closes it.
 */
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using DevExpress.XtraEditors;

namespace SelsaRen.Common.UI.Forms
{
    /// <summary>
    /// Shows a SQL script file in a window
    /// </summary>
    public class ScriptShower : XtraForm
    {
        private ScriptShower(string script, string title, bool readOnly)
        {
            Text = title;
            ClientSize = new Size(700, 500);
            StartPosition = FormStartPosition.CenterParent;
            var text = new TextBox
            {
                Multiline = true,
                ReadOnly = readOnly,
                ScrollBars = ScrollBars.Both,
                WordWrap = false,
                Dock = DockStyle.Fill,
                Font = new Font(FontFamily.GenericMonospace, 9f),
                Text = script
            };
            Controls.Add(text);
            // Once the window appears, the caret sits at the start with no text selected.
            Shown += (sender, e) => text.Select(0, 0);
            // KeyPreview lets the form see Escape before the text box does.
            KeyPreview = true;
            KeyDown += (sender, e) =>
            {
                if (e.KeyCode == Keys.Escape)
                    Close();
            };
        }

        public static void ShowFile(IWin32Window owner, string fileName, string description, string title, bool readOnly,
            bool allowSave, string saveFilter, string saveFileName, bool modal)
        {
            // The file is read before the form exists, so a read failure throws to the caller and
            // no window is created.
            var form = new ScriptShower(File.ReadAllText(fileName), title, readOnly);
            if (modal)
            {
                // A modal window is disposed here after it closes; a modeless one is left to
                // WinForms, which disposes it when it is closed.
                using (form)
                {
                    form.ShowDialog(owner);
                }
            }
            else
            {
                form.Show(owner);
            }
        }
    }
}
