using System.Windows.Forms;

namespace PelnoNex.UI
{
    /// <summary>
    /// The Info control in a window of its own.
    /// </summary>
    public class InfoForm : Form
    {
        public InfoForm()
        {
            Text = Program.DSPSERVICE_NAME + " - Info";
            Icon = Program.DefaultAppIcon;
            var info = new Info() { Dock = DockStyle.Fill };
            ClientSize = info.Size;
            Controls.Add(info);
        }
    }
}
