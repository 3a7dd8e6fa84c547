using System;
using System.IO;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using System.Xml.Serialization;

namespace PelnoNex.UI
{
    /// <summary>
    /// Takes the sunken border off an MDI client area (Windows; elsewhere there is none).
    /// </summary>
    static class MDIClientSupport
    {
        [DllImport("user32.dll")]
        private static extern int GetWindowLong(IntPtr hWnd, int nIndex);
        [DllImport("user32.dll")]
        private static extern int SetWindowLong(IntPtr hWnd, int nIndex, int dwNewLong);

        private const int GWL_EXSTYLE = -20;
        private const int WS_EX_CLIENTEDGE = 0x200;

        internal static void SetBevel(Control parent, bool show)
        {
            if (Environment.OSVersion.Platform != PlatformID.Win32NT) return;
            foreach (Control c in parent.Controls)
            {
                if (!(c is MdiClient)) continue;
                int style = GetWindowLong(c.Handle, GWL_EXSTYLE);
                SetWindowLong(c.Handle, GWL_EXSTYLE, show ? style | WS_EX_CLIENTEDGE : style & ~WS_EX_CLIENTEDGE);
            }
        }
    }

    /// <summary>
    /// An object as XML; ok is false, and the bytes empty, for types XmlSerializer cannot write.
    /// </summary>
    class XMLSerialize
    {
        public byte[] Serialisiere(object obj, Type t, out bool ok)
        {
            try
            {
                using (var stream = new MemoryStream())
                {
                    new XmlSerializer(t).Serialize(stream, obj);
                    ok = true;
                    return stream.ToArray();
                }
            }
            catch (Exception)
            {
                ok = false;
                return new byte[0];
            }
        }
    }
}
