// Stand-ins for the outside UI helpers nav.ui (a confirmation box and the image numbers of the
// upload list) and Navigator.TabControl (a renderer that paints a TabControl's tab headers: here
// it keeps the colours and paints nothing).
using System;
using System.Drawing;
using System.Windows.Forms;

namespace nav.ui
{
    public static class FormHelper
    {
        public static DialogResult Confirm(string text)
        {
            return MessageBox.Show(text, Application.ProductName, MessageBoxButtons.YesNo, MessageBoxIcon.Question);
        }
    }

    public static class TachoImageAll
    {
        /// <summary>
        /// Indexes into the program's small image list: 7 upload, 1 check, 0 delete, 10 green,
        /// 11 orange, 12 red.
        /// </summary>
        public enum Image { UploadOpen = 7, Ok = 1, no_ok = 0, yes_lock = 10, no_verify = 11, no_lock = 12 }
    }
}

namespace Navigator.TabControl
{
    public enum TabRenderStyle { Default, Custom }

    public class cTabControl : IDisposable
    {
        public cTabControl(IntPtr tabControlHandle) { }
        public TabRenderStyle TabDrawingStyle { get; set; }
        public Color TabBorderColor { get; set; }
        public Color TabFocusedColor { get; set; }
        public Color TabFocusedForeColor { get; set; }
        public Color TabSelectedColor { get; set; }
        public Color TabForeColor { get; set; }
        public Color TabGradientBegin { get; set; }
        public Color TabGradientEnd { get; set; }
        public void Dispose() { }
    }
}
