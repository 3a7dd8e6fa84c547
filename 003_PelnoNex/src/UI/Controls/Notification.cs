using System;
using System.Drawing;
using System.Windows.Forms;

namespace PelnoNex.Toast
{
    public static class FormAnimator
    {
        public enum AnimationMethod { Roll, Centre, Slide, Blend }
        public enum AnimationDirection { Right, Left, Down, Up }
    }

    /// <summary>
    /// A small message at the bottom right of the screen that closes itself after some seconds;
    /// Slide lets it move in from the given direction.
    /// </summary>
    public class Notification : Form
    {
        private readonly Timer closeTimer = new Timer();
        private readonly Timer moveTimer = new Timer() { Interval = 15 };
        private Point target;

        public Notification(string title, string body, int seconds, FormAnimator.AnimationMethod method, FormAnimator.AnimationDirection direction)
        {
            FormBorderStyle = FormBorderStyle.None;
            ShowInTaskbar = false;
            TopMost = true;
            StartPosition = FormStartPosition.Manual;
            BackColor = Color.White;
            Size = new Size(320, 90);
            Controls.Add(new Label() { Text = body, Dock = DockStyle.Fill, Padding = new Padding(8) });
            Controls.Add(new Label() { Text = title, Dock = DockStyle.Top, Height = 24, Font = new Font(Font, FontStyle.Bold), Padding = new Padding(8, 6, 8, 0) });
            var area = Screen.PrimaryScreen.WorkingArea;
            target = new Point(area.Right - Width - 8, area.Bottom - Height - 8);
            Location = method == FormAnimator.AnimationMethod.Slide ? Start(direction, area) : target;
            closeTimer.Interval = Math.Max(1, seconds) * 1000;
            closeTimer.Tick += (s, e) => Close();
            moveTimer.Tick += (s, e) =>
            {
                Location = new Point(Step(Location.X, target.X), Step(Location.Y, target.Y));
                if (Location == target) moveTimer.Stop();
            };
            Shown += (s, e) => { closeTimer.Start(); moveTimer.Start(); };
            Click += (s, e) => Close();
        }

        private Point Start(FormAnimator.AnimationDirection direction, Rectangle area)
        {
            switch (direction)
            {
                case FormAnimator.AnimationDirection.Up: return new Point(target.X, area.Bottom);
                case FormAnimator.AnimationDirection.Down: return new Point(target.X, area.Top - Height);
                case FormAnimator.AnimationDirection.Left: return new Point(area.Right, target.Y);
                default: return new Point(area.Left - Width, target.Y);
            }
        }

        private static int Step(int from, int to)
        {
            return Math.Abs(to - from) <= 10 ? to : from + Math.Sign(to - from) * 10;
        }

        protected override bool ShowWithoutActivation { get { return true; } }
    }
}
