// Stand-in for the DevExpress WinForms forms, editors, docking, look-and-feel and image list this program calls
// (DevExpress is not served here): each type does its work on the Windows Forms control it stands on.
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using DevExpress.XtraEditors.Controls;
using DevExpress.XtraEditors.Repository;

namespace DevExpress.XtraEditors
{
    public class XtraForm : Form
    {
    }

    public class XtraUserControl : UserControl
    {
    }

    public class XtraScrollableControl : ScrollableControl
    {
    }

    /// <summary>
    /// A text box whose EditValue is its text
    /// </summary>
    public class TextEdit : TextBox
    {
        public object EditValue
        {
            get { return Text; }
            set { Text = value == null ? string.Empty : value.ToString(); }
        }
    }

    public class ButtonEdit : TextEdit
    {
    }

    /// <summary>
    /// A combo box whose items are in Properties.Items
    /// </summary>
    public class ComboBoxEdit : ComboBox
    {
        public ComboBoxEdit()
        {
            Properties = new RepositoryItemComboBox(this);
        }

        public RepositoryItemComboBox Properties { get; private set; }

        public object EditValue
        {
            get { return Text; }
            set { Text = value == null ? string.Empty : value.ToString(); }
        }
    }
}

namespace DevExpress.XtraEditors.Repository
{
    public class RepositoryItemComboBox
    {
        internal RepositoryItemComboBox(ComboBox owner)
        {
            Items = new ComboBoxItemCollection(owner);
        }

        public ComboBoxItemCollection Items { get; private set; }
    }
}

namespace DevExpress.XtraEditors.Controls
{
    public class ComboBoxItemCollection
    {
        private readonly ComboBox m_owner;

        internal ComboBoxItemCollection(ComboBox owner)
        {
            m_owner = owner;
        }

        public int Count
        {
            get { return m_owner.Items.Count; }
        }

        public void Add(object item)
        {
            m_owner.Items.Add(item);
        }

        public void Clear()
        {
            m_owner.Items.Clear();
        }

        public void BeginUpdate()
        {
            m_owner.BeginUpdate();
        }

        public void EndUpdate()
        {
            m_owner.EndUpdate();
        }
    }
}

namespace DevExpress.XtraBars.Docking
{
    /// <summary>
    /// The client area of a dock panel
    /// </summary>
    public class ControlContainer : Panel
    {
    }

    /// <summary>
    /// A titled panel whose contents are in ControlContainer (its first control)
    /// </summary>
    public class DockPanel : Panel
    {
        private readonly Label m_caption = new Label { Dock = DockStyle.Top, Height = 22, TextAlign = ContentAlignment.MiddleLeft, BackColor = SystemColors.ControlDark, ForeColor = SystemColors.ControlLightLight };

        public DockPanel()
        {
            ControlContainer = new ControlContainer { Dock = DockStyle.Fill };
            Controls.Add(ControlContainer);
            Controls.Add(m_caption);
        }

        public ControlContainer ControlContainer { get; private set; }

        public override string Text
        {
            get { return m_caption.Text; }
            set { m_caption.Text = value; }
        }
    }
}

namespace DevExpress.LookAndFeel
{
    /// <summary>
    /// The skin of the windows: the name is kept; the colours are those of Windows Forms
    /// </summary>
    public class UserLookAndFeel
    {
        public static UserLookAndFeel Default { get; } = new UserLookAndFeel();

        public string ActiveSkinName { get; private set; } = "Office 2016 Colorful";

        public void SetSkinStyle(string skinName)
        {
            if (!string.IsNullOrEmpty(skinName))
                ActiveSkinName = skinName;
        }
    }
}

namespace DevExpress.Utils
{
    public class ImageCollection
    {
        public List<Image> Images { get; } = new List<Image>();

        public Size ImageSize { get; set; } = new Size(16, 16);

        public void AddImage(Image image)
        {
            Images.Add(image);
        }

        public void Clear()
        {
            Images.Clear();
        }
    }
}

namespace DevExpress.XtraWaitForm
{
    /// <summary>
    /// A wait indicator: a marquee progress bar
    /// </summary>
    public class ProgressPanel : ProgressBar
    {
        public ProgressPanel()
        {
            Style = ProgressBarStyle.Marquee;
        }
    }
}
