using System.Drawing;
using System.Windows.Forms;

namespace PelnoNex.UI
{
    public enum VisualStyles { Mozilla, XP, Win9x, DoubleDots, Lines }

    /// <summary>
    /// A splitter that hides or shows the control beside it (ControlToHide) when clicked.
    /// </summary>
    public class CollapsibleSplitter : Splitter
    {
        public int AnimationDelay { get; set; }
        public int AnimationStep { get; set; }
        public Border3DStyle BorderStyle3D { get; set; }
        public Control ControlToHide { get; set; }
        public bool ExpandParentForm { get; set; }
        public bool UseAnimations { get; set; }
        public VisualStyles VisualStyle { get; set; }

        protected override void OnClick(System.EventArgs e)
        {
            base.OnClick(e);
            if (ControlToHide != null) ControlToHide.Visible = !ControlToHide.Visible;
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            int x = Width / 2, y = Height / 2;
            for (int i = -2; i <= 2; i++)
            {
                var p = Dock == DockStyle.Left || Dock == DockStyle.Right ? new Point(x - 1, y + i * 4) : new Point(x + i * 4, y - 1);
                e.Graphics.FillRectangle(SystemBrushes.ControlDark, p.X, p.Y, 2, 2);
            }
        }
    }
}
