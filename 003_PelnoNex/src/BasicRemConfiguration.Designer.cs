namespace PelnoNex {
    partial class BasicRemConfiguration {

        private System.ComponentModel.IContainer components = null;

        protected override void Dispose(bool disposing) {
            if (disposing && (components != null)) {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent() {
            this.components = new System.ComponentModel.Container();
            this.tabControl1 = new System.Windows.Forms.TabControl();
            this.tabPage1 = new System.Windows.Forms.TabPage();
            this.l_Ip = new System.Windows.Forms.Label();
            this.label5 = new System.Windows.Forms.Label();
            this.label4 = new System.Windows.Forms.Label();
            this.label3 = new System.Windows.Forms.Label();
            this.v_port = new System.Windows.Forms.TextBox();
            this.t_authkey = new System.Windows.Forms.TextBox();
            this.l_Host = new System.Windows.Forms.Label();
            this.l_authkey = new System.Windows.Forms.Label();
            this.v_host = new System.Windows.Forms.TextBox();
            this.label2 = new System.Windows.Forms.Label();
            this.t_desc = new System.Windows.Forms.TextBox();
            this.label1 = new System.Windows.Forms.Label();
            this.t_instname = new System.Windows.Forms.TextBox();
            this.tabPage3 = new System.Windows.Forms.TabPage();
            this.l_profiluid = new System.Windows.Forms.Label();
            this.l_lastedit = new System.Windows.Forms.Label();
            this.label8 = new System.Windows.Forms.Label();
            this.b_close = new System.Windows.Forms.Button();
            this.b_save = new System.Windows.Forms.Button();
            this.t_chstate = new System.Windows.Forms.Timer(this.components);
            this.cb_ac = new System.Windows.Forms.CheckBox();
            this.tabControl1.SuspendLayout();
            this.tabPage1.SuspendLayout();
            this.tabPage3.SuspendLayout();
            this.SuspendLayout();
            // 
            // tabControl1
            // 
            this.tabControl1.Controls.Add(this.tabPage1);
            this.tabControl1.Controls.Add(this.tabPage3);
            this.tabControl1.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.tabControl1.Location = new System.Drawing.Point(12, 12);
            this.tabControl1.Name = "tabControl1";
            this.tabControl1.SelectedIndex = 0;
            this.tabControl1.Size = new System.Drawing.Size(444, 270);
            this.tabControl1.TabIndex = 112;
            // 
            // tabPage1
            // 
            this.tabPage1.Controls.Add(this.cb_ac);
            this.tabPage1.Controls.Add(this.l_Ip);
            this.tabPage1.Controls.Add(this.label5);
            this.tabPage1.Controls.Add(this.label4);
            this.tabPage1.Controls.Add(this.label3);
            this.tabPage1.Controls.Add(this.v_port);
            this.tabPage1.Controls.Add(this.l_authkey);
            this.tabPage1.Controls.Add(this.t_authkey);
            this.tabPage1.Controls.Add(this.l_Host);
            this.tabPage1.Controls.Add(this.v_host);
            this.tabPage1.Controls.Add(this.label2);
            this.tabPage1.Controls.Add(this.t_desc);
            this.tabPage1.Controls.Add(this.label1);
            this.tabPage1.Controls.Add(this.t_instname);
            this.tabPage1.Location = new System.Drawing.Point(4, 25);
            this.tabPage1.Name = "tabPage1";
            this.tabPage1.Padding = new System.Windows.Forms.Padding(3);
            this.tabPage1.Size = new System.Drawing.Size(436, 198);
            this.tabPage1.TabIndex = 0;
            this.tabPage1.Text = T._("Allgemeine Einstellungen");
            this.tabPage1.UseVisualStyleBackColor = true;
            // 
            // l_Ip
            // 
            this.l_Ip.AutoSize = true;
            this.l_Ip.Location = new System.Drawing.Point(88, 143);
            this.l_Ip.Name = "l_Ip";
            this.l_Ip.Size = new System.Drawing.Size(20, 16);
            this.l_Ip.TabIndex = 66;
            this.l_Ip.Text = T._("IP");
            // 
            // label5
            // 
            this.label5.AutoSize = true;
            this.label5.Location = new System.Drawing.Point(76, 143);
            this.label5.Name = "label5";
            this.label5.Size = new System.Drawing.Size(12, 16);
            this.label5.TabIndex = 65;
            this.label5.Text = "/";
            // 
            // label4
            // 
            this.label4.AutoSize = true;
            this.label4.Location = new System.Drawing.Point(314, 165);
            this.label4.Name = "label4";
            this.label4.Size = new System.Drawing.Size(11, 16);
            this.label4.TabIndex = 64;
            this.label4.Text = ":";
            // 
            // label3
            // 
            this.label3.AutoSize = true;
            this.label3.Location = new System.Drawing.Point(325, 143);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(32, 16);
            this.label3.TabIndex = 63;
            this.label3.Text = T._("Port");
            // 
            // v_port
            // 
            this.v_port.BackColor = System.Drawing.Color.White;
            this.v_port.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.v_port.ForeColor = System.Drawing.Color.Black;
            this.v_port.Location = new System.Drawing.Point(327, 162);
            this.v_port.Name = "v_port";
            this.v_port.Size = new System.Drawing.Size(92, 22);
            this.v_port.TabIndex = 62;
            this.v_port.TextChanged += new System.EventHandler(this.v_port_TextChanged);
            // 
            // l_Host
            // 
            this.l_Host.AutoSize = true;
            this.l_Host.Location = new System.Drawing.Point(9, 143);
            this.l_Host.Name = "l_Host";
            this.l_Host.Size = new System.Drawing.Size(70, 16);
            this.l_Host.TabIndex = 61;
            this.l_Host.Text = T._("Hostname");
            // 
            // l_authkey
            // 
            this.l_authkey.AutoSize = true;
            this.l_authkey.Location = new System.Drawing.Point(9, 190);
            this.l_authkey.Name = "l_Host";
            this.l_authkey.Size = new System.Drawing.Size(70, 16);
            this.l_authkey.TabIndex = 61;
            this.l_authkey.Text = T._("Autorisierungsschlüssel (nur wenn erforderlich)");
            // 
            // t_authkey
            // 
            this.t_authkey.BackColor = System.Drawing.Color.White;
            this.t_authkey.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.t_authkey.ForeColor = System.Drawing.Color.Black;
            this.t_authkey.Location = new System.Drawing.Point(11, 209);
            this.t_authkey.Name = "t_authkey";
            this.t_authkey.Size = new System.Drawing.Size(408, 22);
            this.t_authkey.TabIndex = 60;
            // 
            // v_host
            // 
            this.v_host.BackColor = System.Drawing.Color.White;
            this.v_host.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.v_host.ForeColor = System.Drawing.Color.Black;
            this.v_host.Location = new System.Drawing.Point(11, 162);
            this.v_host.Name = "v_host";
            this.v_host.Size = new System.Drawing.Size(299, 22);
            this.v_host.TabIndex = 60;
            this.v_host.TextChanged += new System.EventHandler(this.v_host_TextChanged);
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Location = new System.Drawing.Point(9, 52);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(91, 16);
            this.label2.TabIndex = 56;
            this.label2.Text = T._("Beschreibung");
            // 
            // t_desc
            // 
            this.t_desc.BackColor = System.Drawing.Color.White;
            this.t_desc.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.t_desc.ForeColor = System.Drawing.Color.Black;
            this.t_desc.Location = new System.Drawing.Point(11, 71);
            this.t_desc.Multiline = true;
            this.t_desc.Name = "t_desc";
            this.t_desc.ScrollBars = System.Windows.Forms.ScrollBars.Both;
            this.t_desc.Size = new System.Drawing.Size(408, 64);
            this.t_desc.TabIndex = 55;
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(9, 8);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(45, 16);
            this.label1.TabIndex = 54;
            this.label1.Text = T._("Name");
            // 
            // t_instname
            // 
            this.t_instname.BackColor = System.Drawing.Color.White;
            this.t_instname.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.t_instname.ForeColor = System.Drawing.Color.Black;
            this.t_instname.Location = new System.Drawing.Point(11, 27);
            this.t_instname.Name = "t_instname";
            this.t_instname.Size = new System.Drawing.Size(346, 22);
            this.t_instname.TabIndex = 53;
            this.t_instname.TextChanged += new System.EventHandler(this.t_instname_TextChanged);
            // 
            // tabPage3
            // 
            this.tabPage3.Controls.Add(this.l_profiluid);
            this.tabPage3.Controls.Add(this.l_lastedit);
            this.tabPage3.Controls.Add(this.label8);
            this.tabPage3.Location = new System.Drawing.Point(4, 25);
            this.tabPage3.Name = "tabPage3";
            this.tabPage3.Padding = new System.Windows.Forms.Padding(3);
            this.tabPage3.Size = new System.Drawing.Size(436, 198);
            this.tabPage3.TabIndex = 5;
            this.tabPage3.Text = T._("Informationen");
            this.tabPage3.UseVisualStyleBackColor = true;
            // 
            // l_profiluid
            // 
            this.l_profiluid.AutoSize = true;
            this.l_profiluid.Location = new System.Drawing.Point(43, 8);
            this.l_profiluid.Name = "l_profiluid";
            this.l_profiluid.Size = new System.Drawing.Size(12, 16);
            this.l_profiluid.TabIndex = 65;
            this.l_profiluid.Text = "-";
            // 
            // l_lastedit
            // 
            this.l_lastedit.AutoSize = true;
            this.l_lastedit.Location = new System.Drawing.Point(9, 24);
            this.l_lastedit.Name = "l_lastedit";
            this.l_lastedit.Size = new System.Drawing.Size(0, 16);
            this.l_lastedit.TabIndex = 63;
            // 
            // label8
            // 
            this.label8.AutoSize = true;
            this.label8.Location = new System.Drawing.Point(9, 8);
            this.label8.Name = "label8";
            this.label8.Size = new System.Drawing.Size(37, 16);
            this.label8.TabIndex = 60;
            this.label8.Text = T._("UID: ");
            // 
            // b_close
            // 
            this.b_close.FlatAppearance.BorderColor = System.Drawing.Color.Black;
            this.b_close.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.b_close.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F);
            this.b_close.Location = new System.Drawing.Point(379, 290);
            this.b_close.Name = "b_close";
            this.b_close.Size = new System.Drawing.Size(77, 30);
            this.b_close.TabIndex = 111;
            this.b_close.Text = "X";
            this.b_close.UseVisualStyleBackColor = true;
            this.b_close.Click += new System.EventHandler(this.b_close_Click);
            // 
            // b_save
            // 
            this.b_save.FlatAppearance.BorderColor = System.Drawing.Color.Green;
            this.b_save.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.b_save.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F);
            this.b_save.Location = new System.Drawing.Point(16, 290);
            this.b_save.Name = "b_save";
            this.b_save.Size = new System.Drawing.Size(357, 30);
            this.b_save.TabIndex = 110;
            this.b_save.Text = T._("Speichern");
            this.b_save.UseVisualStyleBackColor = true;
            this.b_save.Click += new System.EventHandler(this.b_save_Click);
            // 
            // t_chstate
            // 
            this.t_chstate.Interval = 1000;
            this.t_chstate.Tick += new System.EventHandler(this.t_chstate_Tick);
            // 
            // cb_ac
            // 
            this.cb_ac.AutoSize = true;
            this.cb_ac.Location = new System.Drawing.Point(363, 28);
            this.cb_ac.Name = "cb_ac";
            this.cb_ac.Size = new System.Drawing.Size(56, 20);
            this.cb_ac.TabIndex = 67;
            this.cb_ac.Text = T._("Aktiv");
            this.cb_ac.UseVisualStyleBackColor = true;
            // 
            // BasicRemConfiguration
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.Color.White;
            this.ClientSize = new System.Drawing.Size(467, 335);
            this.MinimumSize = new System.Drawing.Size(467, 335);
            this.Controls.Add(this.tabControl1);
            this.Controls.Add(this.b_close);
            this.Controls.Add(this.b_save);
            this.Name = "BasicRemConfiguration";
            this.Text = "BasicRemConfiguration";
            this.tabControl1.ResumeLayout(false);
            this.tabPage1.ResumeLayout(false);
            this.tabPage1.PerformLayout();
            this.tabPage3.ResumeLayout(false);
            this.tabPage3.PerformLayout();
            this.ResumeLayout(false);
        }

        private System.Windows.Forms.TabControl tabControl1;
        private System.Windows.Forms.TabPage tabPage1;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.TextBox t_desc;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.TextBox t_instname;
        private System.Windows.Forms.TabPage tabPage3;
        private System.Windows.Forms.Label l_profiluid;
        private System.Windows.Forms.Label l_lastedit;
        private System.Windows.Forms.Label label8;
        private System.Windows.Forms.Button b_close;
        private System.Windows.Forms.Button b_save;
        private System.Windows.Forms.Label label4;
        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.TextBox v_port;
        private System.Windows.Forms.Label l_Host;
        private System.Windows.Forms.Label l_authkey;
        private System.Windows.Forms.TextBox v_host;
        private System.Windows.Forms.TextBox t_authkey;
        private System.Windows.Forms.Timer t_chstate;
        private System.Windows.Forms.Label l_Ip;
        private System.Windows.Forms.Label label5;
        private System.Windows.Forms.CheckBox cb_ac;
    }
}
