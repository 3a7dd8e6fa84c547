/*
 * Shows software version, signed-in user and machine name beside fixed contact details, and opens
 * the support action, web page or mail client when their controls are clicked.
 */
using System;
using System.Windows.Forms;

namespace PelnoNex.UI {
    public partial class Info : UserControl
    {
        /// <summary>
        /// Labels the designer already filled through T._ are set again; the title joins
        /// Program.DSPSERVICE_NAME and the translated word.
        /// </summary>
        public Info()
        {
            InitializeComponent();
            label13.Text = T._("Telefax:");
            label14.Text = T._("Telefon:");
            label12.Text = T._("Computername: ");
            label6.Text = T._("Angemeldeter Benutzer: ");
            label4.Text = T._("Softwareversion: ");
            Name = T._("Info");
            this.Text = Program.DSPSERVICE_NAME + " - " + T._("Info");
            l_softver.Text = Application.ProductVersion;
            l_curuser.Text = Environment.UserName;
            l_curmachine.Text = Environment.MachineName;
        }

        private void p_isl_Click(object sender, EventArgs e) {
            Program.ActionNavSupportClick(sender, e);
        }

        /// <summary>
        /// Both link handlers pass a URL to Process.Start, relying on shell execution to open the
        /// system's handler for it.
        /// </summary>
        private void link_web_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e) {
            System.Diagnostics.Process.Start("https://www.vendor.example");
        }

        private void link_mail_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e) {
            System.Diagnostics.Process.Start("mailto:info@vendor.example");
        }
    }
}
