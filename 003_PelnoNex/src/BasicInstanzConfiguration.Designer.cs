namespace PelnoNex
{
    partial class BasicInstanzConfiguration
    {
        private System.ComponentModel.IContainer components = null;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.b_close = new System.Windows.Forms.Button();
            this.b_save = new System.Windows.Forms.Button();
            this.tabControl1 = new System.Windows.Forms.TabControl();
            this.tabPage1 = new System.Windows.Forms.TabPage();
            this.label4 = new System.Windows.Forms.Label();
            this.label3 = new System.Windows.Forms.Label();
            this.cb_lockcard = new System.Windows.Forms.ComboBox();
            this.cb_ac = new System.Windows.Forms.CheckBox();
            this.cb_localarchiv = new System.Windows.Forms.CheckBox();
            this.label2 = new System.Windows.Forms.Label();
            this.t_desc = new System.Windows.Forms.TextBox();
            this.label1 = new System.Windows.Forms.Label();
            this.t_instname = new System.Windows.Forms.TextBox();
            this.tabPage2 = new System.Windows.Forms.TabPage();
            this.lcuruser = new System.Windows.Forms.Label();
            this.label11 = new System.Windows.Forms.Label();
            this.label12 = new System.Windows.Forms.Label();
            this.label13 = new System.Windows.Forms.Label();
            this.label14 = new System.Windows.Forms.Label();
            this.opt_pwd2 = new System.Windows.Forms.TextBox();
            this.opt_pwd1 = new System.Windows.Forms.TextBox();
            this.opt_usr = new System.Windows.Forms.TextBox();
            this.opt_mno = new System.Windows.Forms.TextBox();
            this.b_checkuser = new System.Windows.Forms.Button();
            this.emailtabpage = new System.Windows.Forms.TabPage();
            this.emailwarnpanel = new System.Windows.Forms.Panel();
            this.smtp_ac = new System.Windows.Forms.CheckBox();
            this.emw_3 = new System.Windows.Forms.CheckBox();
            this.smtp_replicant = new System.Windows.Forms.TextBox();
            this.emw_4 = new System.Windows.Forms.CheckBox();
            this.emw_2 = new System.Windows.Forms.CheckBox();
            this.label19 = new System.Windows.Forms.Label();
            this.emw_1 = new System.Windows.Forms.CheckBox();
            this.l_smtpreperror = new System.Windows.Forms.Label();
            this.tabPage3 = new System.Windows.Forms.TabPage();
            this.l_profiluid = new System.Windows.Forms.Label();
            this.label10 = new System.Windows.Forms.Label();
            this.l_lastedit = new System.Windows.Forms.Label();
            this.label6 = new System.Windows.Forms.Label();
            this.label8 = new System.Windows.Forms.Label();
            this.t_chstate = new System.Windows.Forms.Timer(this.components);
            this.tabControl1.SuspendLayout();
            this.tabPage1.SuspendLayout();
            this.tabPage2.SuspendLayout();
            this.emailtabpage.SuspendLayout();
            this.emailwarnpanel.SuspendLayout();
            this.tabPage3.SuspendLayout();
            this.SuspendLayout();
            // 
            // b_close
            // 
            this.b_close.FlatAppearance.BorderColor = System.Drawing.Color.Black;
            this.b_close.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.b_close.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F);
            this.b_close.Location = new System.Drawing.Point(519, 329);
            this.b_close.Name = "b_close";
            this.b_close.Size = new System.Drawing.Size(109, 30);
            this.b_close.TabIndex = 108;
            this.b_close.Text = "X";
            this.b_close.UseVisualStyleBackColor = true;
            this.b_close.Click += new System.EventHandler(this.b_close_Click);
            // 
            // b_save
            // 
            this.b_save.FlatAppearance.BorderColor = System.Drawing.Color.Green;
            this.b_save.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.b_save.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F);
            this.b_save.Location = new System.Drawing.Point(16, 329);
            this.b_save.Name = "b_save";
            this.b_save.Size = new System.Drawing.Size(497, 30);
            this.b_save.TabIndex = 107;
            this.b_save.Text = "Speichern";
            this.b_save.UseVisualStyleBackColor = true;
            this.b_save.Click += new System.EventHandler(this.b_save_Click);
            // 
            // tabControl1
            // 
            this.tabControl1.Controls.Add(this.tabPage1);
            this.tabControl1.Controls.Add(this.tabPage2);
            this.tabControl1.Controls.Add(this.emailtabpage);
            this.tabControl1.Controls.Add(this.tabPage3);
            this.tabControl1.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.tabControl1.Location = new System.Drawing.Point(12, 12);
            this.tabControl1.Name = "tabControl1";
            this.tabControl1.SelectedIndex = 0;
            this.tabControl1.Size = new System.Drawing.Size(616, 311);
            this.tabControl1.TabIndex = 109;
            // 
            // tabPage1
            // 
            this.tabPage1.Controls.Add(this.label4);
            this.tabPage1.Controls.Add(this.label3);
            this.tabPage1.Controls.Add(this.cb_lockcard);
            this.tabPage1.Controls.Add(this.cb_ac);
            this.tabPage1.Controls.Add(this.cb_localarchiv);
            this.tabPage1.Controls.Add(this.label2);
            this.tabPage1.Controls.Add(this.t_desc);
            this.tabPage1.Controls.Add(this.label1);
            this.tabPage1.Controls.Add(this.t_instname);
            this.tabPage1.Location = new System.Drawing.Point(4, 25);
            this.tabPage1.Name = "tabPage1";
            this.tabPage1.Padding = new System.Windows.Forms.Padding(3);
            this.tabPage1.Size = new System.Drawing.Size(608, 282);
            this.tabPage1.TabIndex = 0;
            this.tabPage1.Text = "Allgemeine Einstellungen";
            this.tabPage1.UseVisualStyleBackColor = true;
            // 
            // label4
            // 
            this.label4.Location = new System.Drawing.Point(9, 184);
            this.label4.Name = "label4";
            this.label4.Size = new System.Drawing.Size(410, 35);
            this.label4.TabIndex = 81;
            this.label4.Text = "Die Unternehmenskartenzuweisung funktioniert nicht bei Kartenlesern mit fester Profilzuordung.";
            // 
            // label3
            // 
            this.label3.AutoSize = true;
            this.label3.Location = new System.Drawing.Point(9, 138);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(125, 16);
            this.label3.TabIndex = 80;
            this.label3.Text = "Unternehmenskarte";
            // 
            // cb_lockcard
            // 
            this.cb_lockcard.FormattingEnabled = true;
            this.cb_lockcard.Items.AddRange(new object[] {
            "löschen"});
            this.cb_lockcard.Location = new System.Drawing.Point(11, 157);
            this.cb_lockcard.Name = "cb_lockcard";
            this.cb_lockcard.Size = new System.Drawing.Size(579, 24);
            this.cb_lockcard.TabIndex = 79;
            // 
            // cb_ac
            // 
            this.cb_ac.AutoSize = true;
            this.cb_ac.Location = new System.Drawing.Point(534, 29);
            this.cb_ac.Name = "cb_ac";
            this.cb_ac.Size = new System.Drawing.Size(56, 20);
            this.cb_ac.TabIndex = 67;
            this.cb_ac.Text = "Aktiv";
            this.cb_ac.UseVisualStyleBackColor = true;
            // 
            // cb_localarchiv
            // 
            this.cb_localarchiv.AutoSize = true;
            this.cb_localarchiv.Location = new System.Drawing.Point(12, 225);
            this.cb_localarchiv.Name = "cb_localarchiv";
            this.cb_localarchiv.Size = new System.Drawing.Size(15, 14);
            this.cb_localarchiv.TabIndex = 78;
            this.cb_localarchiv.UseVisualStyleBackColor = true;
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Location = new System.Drawing.Point(9, 52);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(91, 16);
            this.label2.TabIndex = 56;
            this.label2.Text = "Beschreibung";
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
            this.t_desc.Size = new System.Drawing.Size(579, 64);
            this.t_desc.TabIndex = 55;
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(9, 8);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(72, 16);
            this.label1.TabIndex = 54;
            this.label1.Text = "Profilname";
            // 
            // t_instname
            // 
            this.t_instname.BackColor = System.Drawing.Color.White;
            this.t_instname.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.t_instname.ForeColor = System.Drawing.Color.Black;
            this.t_instname.Location = new System.Drawing.Point(11, 27);
            this.t_instname.Name = "t_instname";
            this.t_instname.Size = new System.Drawing.Size(517, 22);
            this.t_instname.TabIndex = 53;
            this.t_instname.TextChanged += new System.EventHandler(this.t_instname_TextChanged);
            // 
            // tabPage2
            // 
            this.tabPage2.Controls.Add(this.lcuruser);
            this.tabPage2.Controls.Add(this.label11);
            this.tabPage2.Controls.Add(this.label12);
            this.tabPage2.Controls.Add(this.label13);
            this.tabPage2.Controls.Add(this.label14);
            this.tabPage2.Controls.Add(this.opt_pwd2);
            this.tabPage2.Controls.Add(this.opt_pwd1);
            this.tabPage2.Controls.Add(this.opt_usr);
            this.tabPage2.Controls.Add(this.opt_mno);
            this.tabPage2.Controls.Add(this.b_checkuser);
            this.tabPage2.Location = new System.Drawing.Point(4, 25);
            this.tabPage2.Name = "tabPage2";
            this.tabPage2.Padding = new System.Windows.Forms.Padding(3);
            this.tabPage2.Size = new System.Drawing.Size(608, 282);
            this.tabPage2.TabIndex = 1;
            this.tabPage2.Text = "Anmeldung";
            this.tabPage2.UseVisualStyleBackColor = true;
            // 
            // lcuruser
            // 
            this.lcuruser.AutoSize = true;
            this.lcuruser.Location = new System.Drawing.Point(17, 221);
            this.lcuruser.Name = "lcuruser";
            this.lcuruser.Size = new System.Drawing.Size(0, 16);
            this.lcuruser.TabIndex = 56;
            // 
            // label11
            // 
            this.label11.AutoSize = true;
            this.label11.Location = new System.Drawing.Point(9, 141);
            this.label11.Name = "label11";
            this.label11.Size = new System.Drawing.Size(190, 16);
            this.label11.TabIndex = 55;
            this.label11.Text = "Neues Passwort (wiederholen)";
            // 
            // label12
            // 
            this.label12.AutoSize = true;
            this.label12.Location = new System.Drawing.Point(9, 97);
            this.label12.Name = "label12";
            this.label12.Size = new System.Drawing.Size(106, 16);
            this.label12.TabIndex = 54;
            this.label12.Text = "Neues Passwort";
            // 
            // label13
            // 
            this.label13.AutoSize = true;
            this.label13.Location = new System.Drawing.Point(9, 53);
            this.label13.Name = "label13";
            this.label13.Size = new System.Drawing.Size(94, 16);
            this.label13.TabIndex = 53;
            this.label13.Text = "Benutzername";
            // 
            // label14
            // 
            this.label14.AutoSize = true;
            this.label14.Location = new System.Drawing.Point(9, 9);
            this.label14.Name = "label14";
            this.label14.Size = new System.Drawing.Size(60, 16);
            this.label14.TabIndex = 52;
            this.label14.Text = "Mandant";
            // 
            // opt_pwd2
            // 
            this.opt_pwd2.BackColor = System.Drawing.Color.White;
            this.opt_pwd2.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.opt_pwd2.ForeColor = System.Drawing.Color.Black;
            this.opt_pwd2.Location = new System.Drawing.Point(11, 160);
            this.opt_pwd2.Name = "opt_pwd2";
            this.opt_pwd2.Size = new System.Drawing.Size(408, 22);
            this.opt_pwd2.TabIndex = 23;
            this.opt_pwd2.UseSystemPasswordChar = true;
            this.opt_pwd2.TextChanged += new System.EventHandler(this.opt_pwd2_TextChanged);
            // 
            // opt_pwd1
            // 
            this.opt_pwd1.BackColor = System.Drawing.Color.White;
            this.opt_pwd1.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.opt_pwd1.ForeColor = System.Drawing.Color.Black;
            this.opt_pwd1.Location = new System.Drawing.Point(11, 116);
            this.opt_pwd1.Name = "opt_pwd1";
            this.opt_pwd1.Size = new System.Drawing.Size(408, 22);
            this.opt_pwd1.TabIndex = 22;
            this.opt_pwd1.UseSystemPasswordChar = true;
            this.opt_pwd1.TextChanged += new System.EventHandler(this.opt_pwd1_TextChanged);
            // 
            // opt_usr
            // 
            this.opt_usr.BackColor = System.Drawing.Color.White;
            this.opt_usr.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.opt_usr.ForeColor = System.Drawing.Color.Black;
            this.opt_usr.Location = new System.Drawing.Point(11, 72);
            this.opt_usr.Name = "opt_usr";
            this.opt_usr.Size = new System.Drawing.Size(408, 22);
            this.opt_usr.TabIndex = 21;
            this.opt_usr.TextChanged += new System.EventHandler(this.opt_usr_TextChanged);
            // 
            // opt_mno
            // 
            this.opt_mno.BackColor = System.Drawing.Color.White;
            this.opt_mno.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.opt_mno.ForeColor = System.Drawing.Color.Black;
            this.opt_mno.Location = new System.Drawing.Point(11, 28);
            this.opt_mno.Name = "opt_mno";
            this.opt_mno.Size = new System.Drawing.Size(408, 22);
            this.opt_mno.TabIndex = 20;
            this.opt_mno.TextChanged += new System.EventHandler(this.opt_mno_TextChanged);
            // 
            // b_checkuser
            // 
            this.b_checkuser.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.b_checkuser.Location = new System.Drawing.Point(12, 187);
            this.b_checkuser.Name = "b_checkuser";
            this.b_checkuser.Size = new System.Drawing.Size(407, 28);
            this.b_checkuser.TabIndex = 24;
            this.b_checkuser.Text = "Überprüfen";
            this.b_checkuser.UseVisualStyleBackColor = true;
            this.b_checkuser.Click += new System.EventHandler(this.b_checkuser_Click);
            // 
            // emailtabpage
            // 
            this.emailtabpage.Controls.Add(this.emailwarnpanel);
            this.emailtabpage.Controls.Add(this.l_smtpreperror);
            this.emailtabpage.Location = new System.Drawing.Point(4, 25);
            this.emailtabpage.Name = "emailtabpage";
            this.emailtabpage.Padding = new System.Windows.Forms.Padding(3);
            this.emailtabpage.Size = new System.Drawing.Size(608, 282);
            this.emailtabpage.TabIndex = 4;
            this.emailtabpage.Text = "Emailbenachrichtigungen";
            this.emailtabpage.UseVisualStyleBackColor = true;
            // 
            // emailwarnpanel
            // 
            this.emailwarnpanel.Controls.Add(this.smtp_ac);
            this.emailwarnpanel.Controls.Add(this.emw_3);
            this.emailwarnpanel.Controls.Add(this.smtp_replicant);
            this.emailwarnpanel.Controls.Add(this.emw_4);
            this.emailwarnpanel.Controls.Add(this.emw_2);
            this.emailwarnpanel.Controls.Add(this.label19);
            this.emailwarnpanel.Controls.Add(this.emw_1);
            this.emailwarnpanel.Dock = System.Windows.Forms.DockStyle.Fill;
            this.emailwarnpanel.Location = new System.Drawing.Point(3, 3);
            this.emailwarnpanel.Name = "emailwarnpanel";
            this.emailwarnpanel.Size = new System.Drawing.Size(602, 276);
            this.emailwarnpanel.TabIndex = 78;
            // 
            // smtp_ac
            // 
            this.smtp_ac.AutoSize = true;
            this.smtp_ac.Location = new System.Drawing.Point(9, 9);
            this.smtp_ac.Name = "smtp_ac";
            this.smtp_ac.Size = new System.Drawing.Size(209, 20);
            this.smtp_ac.TabIndex = 77;
            this.smtp_ac.Text = "Emailbenachrichtigungen aktiv";
            this.smtp_ac.UseVisualStyleBackColor = true;
            this.smtp_ac.CheckedChanged += new System.EventHandler(this.smtp_ac_CheckedChanged);
            // 
            // emw_3
            // 
            this.emw_3.AutoSize = true;
            this.emw_3.Location = new System.Drawing.Point(9, 87);
            this.emw_3.Name = "emw_3";
            this.emw_3.Size = new System.Drawing.Size(270, 20);
            this.emw_3.TabIndex = 34;
            this.emw_3.Text = "Authentifizierung am Fahrzeug erfolgreich";
            this.emw_3.UseVisualStyleBackColor = true;
            // 
            // smtp_replicant
            // 
            this.smtp_replicant.BackColor = System.Drawing.Color.White;
            this.smtp_replicant.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.smtp_replicant.ForeColor = System.Drawing.Color.Black;
            this.smtp_replicant.Location = new System.Drawing.Point(8, 155);
            this.smtp_replicant.Name = "smtp_replicant";
            this.smtp_replicant.Size = new System.Drawing.Size(408, 22);
            this.smtp_replicant.TabIndex = 74;
            this.smtp_replicant.TextChanged += new System.EventHandler(this.smtp_replicant_TextChanged);
            // 
            // emw_4
            // 
            this.emw_4.AutoSize = true;
            this.emw_4.Location = new System.Drawing.Point(9, 113);
            this.emw_4.Name = "emw_4";
            this.emw_4.Size = new System.Drawing.Size(299, 20);
            this.emw_4.TabIndex = 35;
            this.emw_4.Text = "Authentifizierung am Fahrzeug fehlgeschlagen";
            this.emw_4.UseVisualStyleBackColor = true;
            // 
            // emw_2
            // 
            this.emw_2.AutoSize = true;
            this.emw_2.Location = new System.Drawing.Point(9, 61);
            this.emw_2.Name = "emw_2";
            this.emw_2.Size = new System.Drawing.Size(225, 20);
            this.emw_2.TabIndex = 36;
            this.emw_2.Text = "Kartenleser nicht mehr verbunden";
            this.emw_2.UseVisualStyleBackColor = true;
            // 
            // label19
            // 
            this.label19.AutoSize = true;
            this.label19.Location = new System.Drawing.Point(6, 136);
            this.label19.Name = "label19";
            this.label19.Size = new System.Drawing.Size(265, 16);
            this.label19.TabIndex = 75;
            this.label19.Text = "Empfänger (Mehrfachauswahl mit ; möglich)";
            // 
            // emw_1
            // 
            this.emw_1.AutoSize = true;
            this.emw_1.Location = new System.Drawing.Point(9, 35);
            this.emw_1.Name = "emw_1";
            this.emw_1.Size = new System.Drawing.Size(180, 20);
            this.emw_1.TabIndex = 37;
            this.emw_1.Text = "Anmeldedaten nicht gültig";
            this.emw_1.UseVisualStyleBackColor = true;
            // 
            // l_smtpreperror
            // 
            this.l_smtpreperror.AutoSize = true;
            this.l_smtpreperror.ForeColor = System.Drawing.Color.Red;
            this.l_smtpreperror.Location = new System.Drawing.Point(6, 180);
            this.l_smtpreperror.Name = "l_smtpreperror";
            this.l_smtpreperror.Size = new System.Drawing.Size(0, 16);
            this.l_smtpreperror.TabIndex = 76;
            // 
            // tabPage3
            // 
            this.tabPage3.Controls.Add(this.l_profiluid);
            this.tabPage3.Controls.Add(this.label10);
            this.tabPage3.Controls.Add(this.l_lastedit);
            this.tabPage3.Controls.Add(this.label6);
            this.tabPage3.Controls.Add(this.label8);
            this.tabPage3.Location = new System.Drawing.Point(4, 25);
            this.tabPage3.Name = "tabPage3";
            this.tabPage3.Padding = new System.Windows.Forms.Padding(3);
            this.tabPage3.Size = new System.Drawing.Size(608, 282);
            this.tabPage3.TabIndex = 5;
            this.tabPage3.Text = "Informationen";
            this.tabPage3.UseVisualStyleBackColor = true;
            // 
            // l_profiluid
            // 
            this.l_profiluid.AutoSize = true;
            this.l_profiluid.Location = new System.Drawing.Point(85, 8);
            this.l_profiluid.Name = "l_profiluid";
            this.l_profiluid.Size = new System.Drawing.Size(70, 16);
            this.l_profiluid.TabIndex = 65;
            this.l_profiluid.Text = "Profil UID: ";
            // 
            // label10
            // 
            this.label10.AutoSize = true;
            this.label10.Location = new System.Drawing.Point(9, 75);
            this.label10.Name = "label10";
            this.label10.Size = new System.Drawing.Size(82, 16);
            this.label10.TabIndex = 64;
            this.label10.Text = "Kartenleser: ";
            this.label10.Visible = false;
            // 
            // l_lastedit
            // 
            this.l_lastedit.Location = new System.Drawing.Point(9, 24);
            this.l_lastedit.Name = "l_lastedit";
            this.l_lastedit.Size = new System.Drawing.Size(593, 51);
            this.l_lastedit.TabIndex = 63;
            // 
            // label6
            // 
            this.label6.AutoSize = true;
            this.label6.Location = new System.Drawing.Point(97, 75);
            this.label6.Name = "label6";
            this.label6.Size = new System.Drawing.Size(12, 80);
            this.label6.TabIndex = 62;
            this.label6.Text = "-\r\n-\r\n-\r\n-\r\n-";
            this.label6.Visible = false;
            // 
            // label8
            // 
            this.label8.AutoSize = true;
            this.label8.Location = new System.Drawing.Point(9, 8);
            this.label8.Name = "label8";
            this.label8.Size = new System.Drawing.Size(70, 16);
            this.label8.TabIndex = 60;
            this.label8.Text = "Profil UID: ";
            // 
            // t_chstate
            // 
            this.t_chstate.Interval = 1000;
            this.t_chstate.Tick += new System.EventHandler(this.t_chstate_Tick);
            // 
            // BasicInstanzConfiguration
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.Color.White;
            this.ClientSize = new System.Drawing.Size(640, 371);
            this.Controls.Add(this.tabControl1);
            this.Controls.Add(this.b_close);
            this.Controls.Add(this.b_save);
            this.MaximizeBox = false;
            this.MaximumSize = new System.Drawing.Size(656, 410);
            this.MinimumSize = new System.Drawing.Size(656, 410);
            this.Name = "BasicInstanzConfiguration";
            this.Text = "BasicInstanzConfiguration";
            this.tabControl1.ResumeLayout(false);
            this.tabPage1.ResumeLayout(false);
            this.tabPage1.PerformLayout();
            this.tabPage2.ResumeLayout(false);
            this.tabPage2.PerformLayout();
            this.emailtabpage.ResumeLayout(false);
            this.emailtabpage.PerformLayout();
            this.emailwarnpanel.ResumeLayout(false);
            this.emailwarnpanel.PerformLayout();
            this.tabPage3.ResumeLayout(false);
            this.tabPage3.PerformLayout();
            this.ResumeLayout(false);

        }

        #endregion

        private System.Windows.Forms.Button b_close;
        private System.Windows.Forms.Button b_save;
        private System.Windows.Forms.TabControl tabControl1;
        private System.Windows.Forms.TabPage tabPage1;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.TextBox t_instname;
        private System.Windows.Forms.TabPage tabPage2;
        private System.Windows.Forms.Label lcuruser;
        private System.Windows.Forms.Label label11;
        private System.Windows.Forms.Label label12;
        private System.Windows.Forms.Label label13;
        private System.Windows.Forms.Label label14;
        private System.Windows.Forms.TextBox opt_pwd2;
        private System.Windows.Forms.TextBox opt_pwd1;
        private System.Windows.Forms.TextBox opt_usr;
        private System.Windows.Forms.TextBox opt_mno;
        private System.Windows.Forms.Button b_checkuser;
        private System.Windows.Forms.TabPage emailtabpage;
        private System.Windows.Forms.CheckBox smtp_ac;
        private System.Windows.Forms.TextBox smtp_replicant;
        private System.Windows.Forms.Label l_smtpreperror;
        private System.Windows.Forms.Label label19;
        private System.Windows.Forms.CheckBox emw_1;
        private System.Windows.Forms.CheckBox emw_2;
        private System.Windows.Forms.CheckBox emw_4;
        private System.Windows.Forms.CheckBox emw_3;
        private System.Windows.Forms.Timer t_chstate;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.TextBox t_desc;
        private System.Windows.Forms.TabPage tabPage3;
        private System.Windows.Forms.Label l_profiluid;
        private System.Windows.Forms.Label label10;
        private System.Windows.Forms.Label l_lastedit;
        private System.Windows.Forms.Label label6;
        private System.Windows.Forms.Label label8;
        private System.Windows.Forms.Panel emailwarnpanel;
        private System.Windows.Forms.CheckBox cb_localarchiv;
        private System.Windows.Forms.CheckBox cb_ac;
        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.ComboBox cb_lockcard;
        private System.Windows.Forms.Label label4;
    }
}
