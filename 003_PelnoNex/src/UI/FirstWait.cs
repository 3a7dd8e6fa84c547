/*
 * A status panel for the wait before a connection is made. It has a bold status line at the top, a
 * red list of configuration warnings below it and a button strip at the bottom. Callers move it
 * between states with WaitMessage, AutoSelectProfile and NoProfileWarning. Each of these writes
 * the text and colour to cStateT/cStateC and then to l_state. ResetIfprofileSelect clears only the
 * automatic-profile message. SetServiceWarnings updates the warning label separately from the
 * status line.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

namespace PelnoNex.UI {
public  class FirstWait : UserControl {
    private System.ComponentModel.IContainer components = null;
    Label l_state;
    Label l_cfgwarnings;
    Panel panel1;
    Button b_opt;
    LinkLabel linkLabel1;
    Button b_genopt;
    /// <summary>
    /// cStateT and cStateC mirror the text and colour last written to l_state.
    /// </summary>
    string cStateT = "";
    Color cStateC = Color.Black;
    /// <summary>
    /// Set only by AutoSelectProfile, so ResetIfprofileSelect wipes that message and leaves the
    /// waiting or no-profile text alone.
    /// </summary>
    bool cstate_isprofileselect = false;
    /// <summary>
    /// Stored by NoProfileWarning and handed to BasicConfigurationForm; an empty value keeps
    /// b_genopt disabled.
    /// </summary>
    string c_ConIndex = "";
    /// <summary>
    /// Replaced wholesale by SetServiceWarnings, which substitutes an empty dictionary for null.
    /// </summary>
    Dictionary<string, string> CfgWarnList = new Dictionary<string, string>();
    public FirstWait() {
        InitializeComponent();

        linkLabel1.Text = T._("Fernbetreuung durch Norvezo");


        // The button strip stays hidden until WaitMessage, and b_genopt stays disabled until
        // NoProfileWarning receives a non-empty connection index.
        panel1.Visible = false;
        b_genopt.Enabled = false;
        b_genopt.Image = ListHelper.glob_imglist_small.Images[19];

    }


    void b_genopt_Click(object sender, EventArgs e) {
        // Opens modally with the connection index saved by the last NoProfileWarning call.
        BasicConfigurationForm bcf = new BasicConfigurationForm(this.c_ConIndex);
        bcf.ShowDialog();
    }

    void b_opt_Click(object sender, EventArgs e) {
        Program.ActionRmConEditClick(sender, e);
    }

    internal void AutoSelectProfile(string Instanz, string Profilename) {
        this.panel1.Visible = false;
        // Hiding panel1 and setting the flag means a later ResetIfprofileSelect will blank this
        // message.
        this.cstate_isprofileselect = true;
        this.cStateT = T._("Sie sind jetzt Verbunden.\nEs wurde automatisch das Profil {0} für Sie ausgewählt.", Profilename);
        this.cStateC = Color.Black;
        this.l_state.Text = this.cStateT;
        this.l_state.ForeColor = this.cStateC;


    }

    internal void ResetIfprofileSelect() {
        if (this.cstate_isprofileselect == true) {
            this.cStateT = "";
            this.cStateC = Color.Black;
            this.l_state.Text = this.cStateT;
            this.l_state.ForeColor = this.cStateC;
            this.cstate_isprofileselect = false;
        }
    }

    internal void WaitMessage() {
        this.b_opt.Text = T._( "Netzwerkverbindungen verwalten");

        // Widens the button from its designer width of 33 px to 200 px, keeping the height, so the
        // longer caption set above has room.
        this.b_opt.Size = new System.Drawing.Size(200, this.b_opt.Size.Height);
        this.panel1.Visible = true;
        this.cstate_isprofileselect = false;
        this.cStateT = T._("Es wird auf den Verbindungsaufbau gewartet...");
        this.cStateC = Color.Black;
        this.l_state.Text = this.cStateT;
        this.l_state.ForeColor = this.cStateC;
    }

    internal void NoProfileWarning(string ConIndex) {
        this.c_ConIndex = ConIndex;
        this.cstate_isprofileselect = false;
        this.cStateT = T._("Sie sind jetzt Verbunden.\nEs konnte aber leider kein Profil für Sie ausgewählt werden.");
        this.cStateC = Color.Red;
        this.l_state.Text = this.cStateT;
        this.l_state.ForeColor = this.cStateC;

        // Only a non-empty index enables the general options button; an empty one disables it
        // again if an earlier call had enabled it.
        if (this.c_ConIndex != "") {
            this.b_genopt.Enabled = true;
        } else {
            this.b_genopt.Enabled = false;
        }
    }

    internal void SetServiceWarnings(Dictionary<string, string> _CfgWarnList) {
        if (_CfgWarnList == null) {
            _CfgWarnList = new Dictionary<string, string>();
        }
        this.CfgWarnList = _CfgWarnList;
        this.l_cfgwarnings.ForeColor = Color.Red;
        this.l_cfgwarnings.Text = "";
        foreach (string s in CfgWarnList.Values) {
            // Keys are ignored and each value becomes one line with a "- " prefix unless it
            // already has one; values "Port" and "- DNS" give "- Port\r\n- DNS\r\n".
            this.l_cfgwarnings.Text += (s.StartsWith("- ") ? s : ("- " + s)) + "\r\n";
        }
        // An empty or null dictionary leaves the text empty, so the label is hidden.
        if (this.l_cfgwarnings.Text == "") {
            this.l_cfgwarnings.Visible = false;
        } else {
            this.l_cfgwarnings.Visible = true;
        }
    }

    private void p_isl_Click(object sender, EventArgs e) {
        Program.ActionNavSupportClick(sender, e);
    }

    private void linkLabel1_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e) {
        Program.ActionNavSupportClick(sender, e);
    }

    protected override void Dispose(bool disposing) {
        if (disposing && (components != null)) {
            components.Dispose();
        }
        base.Dispose(disposing);
    }

    /// <summary>
    /// l_state docks to the top, panel1 to the bottom and l_cfgwarnings fills the rest; the fill
    /// control is added first because WinForms docks controls in reverse order of addition.
    /// </summary>
    private void InitializeComponent() {
        this.l_state = new System.Windows.Forms.Label();
        this.l_cfgwarnings = new System.Windows.Forms.Label();
        this.panel1 = new System.Windows.Forms.Panel();
        this.b_opt = new System.Windows.Forms.Button();
        this.linkLabel1 = new System.Windows.Forms.LinkLabel();
        this.b_genopt = new System.Windows.Forms.Button();
        this.panel1.SuspendLayout();
        this.SuspendLayout();
        // 
        // l_state
        // 
        this.l_state.BackColor = System.Drawing.Color.White;
        this.l_state.Dock = System.Windows.Forms.DockStyle.Top;
        this.l_state.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, 0);
        this.l_state.Location = new System.Drawing.Point(0, 0);
        this.l_state.Name = "l_state";
        this.l_state.Size = new System.Drawing.Size(84, 46);
        this.l_state.TabIndex = 0;
        this.l_state.Text = "-";
        this.l_state.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
        // 
        // l_cfgwarnings
        // 
        this.l_cfgwarnings.BackColor = System.Drawing.Color.White;
        this.l_cfgwarnings.Dock = System.Windows.Forms.DockStyle.Fill;
        this.l_cfgwarnings.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, 0);
        this.l_cfgwarnings.Location = new System.Drawing.Point(0, 46);
        this.l_cfgwarnings.Name = "l_cfgwarnings";
        this.l_cfgwarnings.Size = new System.Drawing.Size(84, 58);
        this.l_cfgwarnings.TabIndex = 1;
        this.l_cfgwarnings.Text = "-";
        this.l_cfgwarnings.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
        // 
        // panel1
        // 
        this.panel1.Controls.Add(this.b_genopt);
        this.panel1.Controls.Add(this.linkLabel1);
        this.panel1.Controls.Add(this.b_opt);
        this.panel1.Dock = System.Windows.Forms.DockStyle.Bottom;
        this.panel1.Location = new System.Drawing.Point(0, 104);
        this.panel1.Name = "panel1";
        this.panel1.Size = new System.Drawing.Size(84, 31);
        this.panel1.TabIndex = 2;
        // 
        // b_opt
        // 
        this.b_opt.Anchor = System.Windows.Forms.AnchorStyles.Left;
        this.b_opt.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
        this.b_opt.Location = new System.Drawing.Point(3, 3);
        this.b_opt.Name = "b_opt";
        this.b_opt.Size = new System.Drawing.Size(33, 26);
        this.b_opt.TabIndex = 26;
        this.b_opt.Text = "---";
        this.b_opt.UseVisualStyleBackColor = true;
        this.b_opt.Click += new System.EventHandler(this.b_opt_Click);
        // 
        // linkLabel1
        // 
        this.linkLabel1.Anchor = System.Windows.Forms.AnchorStyles.Right;
        this.linkLabel1.AutoSize = true;
        this.linkLabel1.Location = new System.Drawing.Point(-112, 10);
        this.linkLabel1.Name = "linkLabel1";
        this.linkLabel1.Size = new System.Drawing.Size(167, 13);
        this.linkLabel1.TabIndex = 109;
        this.linkLabel1.TabStop = true;
        this.linkLabel1.Text = T._("Fernbetreuung durch Norvezo");
        this.linkLabel1.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.linkLabel1_LinkClicked);
        // 
        // b_genopt
        // 
        this.b_genopt.Anchor = System.Windows.Forms.AnchorStyles.Right;
        this.b_genopt.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
        this.b_genopt.Location = new System.Drawing.Point(55, 3);
        this.b_genopt.Name = "b_genopt";
        this.b_genopt.Size = new System.Drawing.Size(26, 26);
        this.b_genopt.TabIndex = 110;
        this.b_genopt.UseVisualStyleBackColor = true;
        this.b_genopt.Click += new System.EventHandler(this.b_genopt_Click);
        // 
        // FirstWait
        // 
        this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
        this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
        this.Controls.Add(this.l_cfgwarnings);
        this.Controls.Add(this.l_state);
        this.Controls.Add(this.panel1);
        this.Name = "FirstWait";
        this.Size = new System.Drawing.Size(84, 135);
        this.panel1.ResumeLayout(false);
        this.panel1.PerformLayout();
        this.ResumeLayout(false);
    }

}
}
