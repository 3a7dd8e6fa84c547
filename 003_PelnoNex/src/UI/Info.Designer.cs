namespace PelnoNex.UI {
	public partial class Info
	{
        /// <summary>
        /// Erforderliche Designervariable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Verwendete Ressourcen bereinigen.
        /// </summary>
        /// <param name="disposing">True, wenn verwaltete Ressourcen gelöscht werden sollen; andernfalls False.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }
		
		#region Vom Komponenten-Designer generierter Code

        /// <summary>
        /// Erforderliche Methode für die Designerunterstützung.
        /// Der Inhalt der Methode darf nicht mit dem Code-Editor geändert werden.
        /// </summary>
        private void InitializeComponent()
		{
			this.link_mail = new System.Windows.Forms.LinkLabel();
			this.link_web = new System.Windows.Forms.LinkLabel();
			this.label13 = new System.Windows.Forms.Label();
			this.label14 = new System.Windows.Forms.Label();
			this.label20 = new System.Windows.Forms.Label();
			this.label21 = new System.Windows.Forms.Label();
			this.label11 = new System.Windows.Forms.Label();
			this.p_isl = new System.Windows.Forms.PictureBox();
			this.l_curmachine = new System.Windows.Forms.Label();
			this.label12 = new System.Windows.Forms.Label();
			this.l_curuser = new System.Windows.Forms.Label();
			this.label6 = new System.Windows.Forms.Label();
			this.l_softver = new System.Windows.Forms.Label();
			this.label4 = new System.Windows.Forms.Label();
			((System.ComponentModel.ISupportInitialize)(this.p_isl)).BeginInit();
			this.SuspendLayout();
			// 
			// link_mail
			// 
			this.link_mail.AutoSize = true;
			this.link_mail.Cursor = System.Windows.Forms.Cursors.Hand;
			this.link_mail.Location = new System.Drawing.Point(7, 172);
			this.link_mail.Name = "link_mail";
			this.link_mail.Size = new System.Drawing.Size(106, 13);
			this.link_mail.TabIndex = 114;
			this.link_mail.TabStop = true;
			this.link_mail.Text = "info@vendor.example";
			this.link_mail.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.link_mail_LinkClicked);
			// 
			// link_web
			// 
			this.link_web.AutoSize = true;
			this.link_web.Cursor = System.Windows.Forms.Cursors.Hand;
			this.link_web.Location = new System.Drawing.Point(7, 156);
			this.link_web.Name = "link_web";
			this.link_web.Size = new System.Drawing.Size(105, 13);
			this.link_web.TabIndex = 113;
			this.link_web.TabStop = true;
			this.link_web.Text = "www.vendor.example";
			this.link_web.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.link_web_LinkClicked);
			// 
			// label13
			// 
			this.label13.AutoSize = true;
			this.label13.Location = new System.Drawing.Point(7, 131);
			this.label13.Name = "label13";
			this.label13.Size = new System.Drawing.Size(45, 13);
			this.label13.TabIndex = 112;
			this.label13.Text = T._("Telefax:");
			// 
			// label14
			// 
			this.label14.AutoSize = true;
			this.label14.Location = new System.Drawing.Point(7, 115);
			this.label14.Name = "label14";
			this.label14.Size = new System.Drawing.Size(46, 13);
			this.label14.TabIndex = 111;
			this.label14.Text = T._("Telefon:");
			// 
			// label20
			// 
			this.label20.AutoSize = true;
			this.label20.Location = new System.Drawing.Point(88, 115);
			this.label20.Name = "label20";
			this.label20.Size = new System.Drawing.Size(100, 13);
			this.label20.TabIndex = 110;
			this.label20.Text = "+49.000.000.000.0";
			// 
			// label21
			// 
			this.label21.AutoSize = true;
			this.label21.Location = new System.Drawing.Point(88, 131);
			this.label21.Name = "label21";
			this.label21.Size = new System.Drawing.Size(103, 13);
			this.label21.TabIndex = 109;
			this.label21.Text = "+49.000.000.000.20";
			// 
			// label11
			// 
			this.label11.AutoSize = true;
			this.label11.Location = new System.Drawing.Point(7, 62);
			this.label11.Name = "label11";
			this.label11.Size = new System.Drawing.Size(149, 39);
			this.label11.TabIndex = 108;
			this.label11.Text = "Beispiel GmbH\r\nMusterweg 1\r\nD-00000 Musterstadt";
			// 
			// p_isl
			// 
			this.p_isl.Cursor = System.Windows.Forms.Cursors.Hand;
			this.p_isl.Image = res.Teamviewer;
			this.p_isl.Location = new System.Drawing.Point(257, 62);
			this.p_isl.Name = "p_isl";
			this.p_isl.Size = new System.Drawing.Size(170, 86);
			this.p_isl.SizeMode = System.Windows.Forms.PictureBoxSizeMode.StretchImage;
			this.p_isl.TabIndex = 107;
			this.p_isl.TabStop = false;
			this.p_isl.Click += new System.EventHandler(this.p_isl_Click);
			// 
			// l_curmachine
			// 
			this.l_curmachine.AutoSize = true;
			this.l_curmachine.Location = new System.Drawing.Point(157, 42);
			this.l_curmachine.Name = "l_curmachine";
			this.l_curmachine.Size = new System.Drawing.Size(10, 13);
			this.l_curmachine.TabIndex = 106;
			this.l_curmachine.Text = "-";
			// 
			// label12
			// 
			this.label12.AutoSize = true;
			this.label12.Location = new System.Drawing.Point(6, 42);
			this.label12.Name = "label12";
			this.label12.Size = new System.Drawing.Size(84, 13);
			this.label12.TabIndex = 105;
			this.label12.Text = T._("Computername: ");
			// 
			// l_curuser
			// 
			this.l_curuser.AutoSize = true;
			this.l_curuser.Location = new System.Drawing.Point(157, 26);
			this.l_curuser.Name = "l_curuser";
			this.l_curuser.Size = new System.Drawing.Size(10, 13);
			this.l_curuser.TabIndex = 104;
			this.l_curuser.Text = "-";
			// 
			// label6
			// 
			this.label6.AutoSize = true;
			this.label6.Location = new System.Drawing.Point(6, 26);
			this.label6.Name = "label6";
			this.label6.Size = new System.Drawing.Size(123, 13);
			this.label6.TabIndex = 103;
			this.label6.Text = T._("Angemeldeter Benutzer: ");
			// 
			// l_softver
			// 
			this.l_softver.AutoSize = true;
			this.l_softver.Location = new System.Drawing.Point(156, 10);
			this.l_softver.Name = "l_softver";
			this.l_softver.Size = new System.Drawing.Size(10, 13);
			this.l_softver.TabIndex = 102;
			this.l_softver.Text = "-";
			// 
			// label4
			// 
			this.label4.AutoSize = true;
			this.label4.Location = new System.Drawing.Point(6, 10);
			this.label4.Name = "label4";
			this.label4.Size = new System.Drawing.Size(89, 13);
			this.label4.TabIndex = 101;
			this.label4.Text = T._("Softwareversion: ");
			// 
			// Info
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.BackColor = System.Drawing.Color.White;
			this.Controls.Add(this.link_mail);
			this.Controls.Add(this.link_web);
			this.Controls.Add(this.label13);
			this.Controls.Add(this.label14);
			this.Controls.Add(this.label20);
			this.Controls.Add(this.label21);
			this.Controls.Add(this.label11);
			this.Controls.Add(this.p_isl);
			this.Controls.Add(this.l_curmachine);
			this.Controls.Add(this.label12);
			this.Controls.Add(this.l_curuser);
			this.Controls.Add(this.label6);
			this.Controls.Add(this.l_softver);
			this.Controls.Add(this.label4);
			this.Name = T._("Info");
			this.Size = new System.Drawing.Size(459, 194);
			((System.ComponentModel.ISupportInitialize)(this.p_isl)).EndInit();
			this.ResumeLayout(false);
			this.PerformLayout();

		}
		
		#endregion

		private System.Windows.Forms.LinkLabel link_mail;
        private System.Windows.Forms.LinkLabel link_web;
        private System.Windows.Forms.Label label13;
        private System.Windows.Forms.Label label14;
        private System.Windows.Forms.Label label20;
        private System.Windows.Forms.Label label21;
        private System.Windows.Forms.Label label11;
        private System.Windows.Forms.PictureBox p_isl;
        private System.Windows.Forms.Label l_curmachine;
        private System.Windows.Forms.Label label12;
        private System.Windows.Forms.Label l_curuser;
        private System.Windows.Forms.Label label6;
        private System.Windows.Forms.Label l_softver;
        private System.Windows.Forms.Label label4;
	}
}
