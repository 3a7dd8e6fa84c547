using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

namespace PelnoNex.UI.ProzessIndi
{
    /// <summary>
    /// A circle of dots that turns while work is going on (Start to Stop).
    /// </summary>
    public class ProgressIndicator : Control
    {
        private readonly Timer timer = new Timer() { Interval = 100 };
        private int step;

        public ProgressIndicator()
        {
            SetStyle(ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer | ControlStyles.UserPaint | ControlStyles.SupportsTransparentBackColor, true);
            BackColor = Color.Transparent;
            timer.Tick += (s, e) => { step = (step + 1) % 8; Invalidate(); };
        }

        public Color CircleColor { get; set; } = Color.DarkGray;
        public float Percentage { get; set; }

        public void Start() { timer.Start(); }

        public void Stop()
        {
            timer.Stop();
            Invalidate();
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            if (!timer.Enabled) return;
            e.Graphics.SmoothingMode = SmoothingMode.AntiAlias;
            float radius = Math.Min(Width, Height) / 2f - 3, dot = Math.Max(2f, radius / 3);
            for (int i = 0; i < 8; i++)
            {
                double angle = Math.PI * 2 * i / 8;
                int alpha = 255 - ((i - step + 8) % 8) * 28;
                using (var brush = new SolidBrush(Color.FromArgb(alpha, CircleColor)))
                    e.Graphics.FillEllipse(brush, Width / 2f + (float)Math.Cos(angle) * radius - dot / 2, Height / 2f + (float)Math.Sin(angle) * radius - dot / 2, dot, dot);
            }
        }
    }
}
