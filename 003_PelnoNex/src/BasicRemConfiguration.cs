/*
 * Edits one RemConInfo connection record: the record is loaded by key or starts from blank
 * defaults, name, host and port are checked as the user types, and the edited record is handed to
 * a subscriber to be saved. Each check colours its field and records pass or fail in
 * ControlToState, and SetWarning and SetSuccess recount the failures into mWarnCount. A one-second
 * timer reads that count and enables the save button only when it is zero, otherwise showing the
 * count in the button text. Saving copies the fields and save metadata into Cfg and asks
 * OnPresaveConfig; only the answer "OK" ends the dialog with DialogResult.OK, and every other
 * close ends as Cancel.
 */
using System;
using PelnoNex.Service;
using Navigator.TabControl;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

namespace PelnoNex {
    public partial class BasicRemConfiguration : Form {

        /// <summary>
        /// Built from the tab control's handle in the Load handler, so it stays null until the form
        /// has loaded; that is why the closing handler checks it before disposing.
        /// </summary>
        private cTabControl _tabExtender;

        private Color _selectedColor = Color.CadetBlue;
        private Color _offsetColor    = Color.White;
        private Color _foreColor      = Color.Black;

        /// <summary>
        /// Used as the border colour of the custom-drawn tabs.
        /// </summary>
        private Color mbga = Color.FromArgb(0, 76, 147);
        private Color mbgb = Color.FromArgb(244, 224, 181);
        private Color mbgx = Color.FromArgb(251, 243, 227);

        /// <summary>
        /// These two colour pairs both mark a field visually and act as its state: SetWarning and
        /// SetSuccess compare against them to skip controls that are already in that state.
        /// </summary>
        private Color successfore = Color.FromArgb(60, 118, 61);
        private Color successback = Color.FromArgb(223, 240, 216);
        private Color warningfore = Color.FromArgb(169, 68, 66);
        private Color warningback = Color.FromArgb(242, 222, 222);

        /// <summary>
        /// Number of controls currently flagged in ControlToState; it is -1 only briefly while
        /// SetWarning or SetSuccess recounts.
        /// </summary>
        private int mWarnCount = 0;

        private bool mAppExit = false;
        /// <summary>
        /// Set only after a successful save, so ExitApplication does not overwrite DialogResult.OK
        /// with Cancel.
        /// </summary>
        private bool ResultSet = false;

        /// <summary>
        /// Called with the record UID, a field key ("name") and the trimmed value; a result other
        /// than true flags the field.
        /// </summary>
        internal delegate bool OnCheckTextFieldDelegate(string pid, string key, string val);
        internal event OnCheckTextFieldDelegate OnCheckTextField;

        /// <summary>
        /// Must return exactly "OK" to accept the record; any other string is shown to the user as
        /// the error text.
        /// </summary>
        internal delegate string OnPresaveConfigDelegate(RemConInfo Config);
        internal event OnPresaveConfigDelegate OnPresaveConfig;

        private string InstKey = "";
        private RemConInfo Cfg = new RemConInfo();

        /// <summary>
        /// Last pass (true) or fail (false) per validated control; a control gets an entry on its
        /// first check.
        /// </summary>
        private Dictionary<Control, bool>
            ControlToState = new Dictionary<Control, bool>();

        /// <summary>
        /// Button text as it was at load, before any " (n)" count suffix is added.
        /// </summary>
        private string b_save_text = "";
        
        /// <summary>
        /// Count last written into the button text, so the text is rebuilt only when the count
        /// changes.
        /// </summary>
        private int mLastFCount = 0;

        public BasicRemConfiguration(string instKey) {
            InitializeComponent();

            tabPage1.Text = T._("Allgemeine Einstellungen");
            l_Ip.Text = T._("IP");
            label3.Text = T._("Port");
            l_Host.Text = T._("Hostname");
            l_authkey.Text = T._("Autorisierungsschlüssel (nur wenn erforderlich)");
            label2.Text = T._("Beschreibung");
            label1.Text = T._("Name");
            tabPage3.Text = T._("Informationen");
            label8.Text = T._("UID: ");
            b_save.Text = T._("Speichern");
            cb_ac.Text = T._("Aktiv");

            InstKey = instKey;

            // An empty key means a new connection with blank defaults; its port 0 and empty name
            // and host all fail their checks at load.
            if (!String.IsNullOrEmpty(InstKey)) {
                Cfg = new RemConInfo();
                Cfg.PhaseByUID(InstKey);
            } else {
                Cfg = new RemConInfo() {
                    Auth = "",
                    Active = true,
                    Name = "",
                    UID = "",
                    Host = "",
                    SaveMachine = "",
                    SaveDate = DateTime.MinValue,
                    SaveUser = "",
                    Port = 0,
                    Desc = "",
                    SaveVersion = ""
                };
            }

            if (Cfg.Name != "") {
                this.Text = Program.DSPSERVICE_NAME + " - " + T._("Verbindung") + " \"" + Cfg.Name + "\"";
            } else {
                this.Text = Program.DSPSERVICE_NAME + " - " + T._("Neue Verbindung");
            }

            this.Icon = Program.DefaultAppIcon;

            this.Load += BasicInstanzConfiguration_Load; ;
            this.FormClosing += BasicInstanzConfiguration_FormClosing;
        }

        /// <summary>
        /// Routes a pass or fail result to SetSuccess or SetWarning.
        /// </summary>
        private void SetUIState(Control control, bool State) {
            if (!State) {
                SetWarning(control);
            } else {
                SetSuccess(control);
            }
        }

        private void SetWarning(Control d) {
            // Compares colours, not ControlToState, so a control already shown as a warning causes
            // no recount.
            if (d.BackColor != warningback || d.ForeColor != warningfore) {
                ControlToState[d] = false;

                d.BackColor = warningback;
                d.ForeColor = warningfore;

                // Recounts every false entry, for example name and port failing gives 2; if none
                // fail, the count settles at 0.
                mWarnCount = -1;

                foreach (bool b in ControlToState.Values) {
                    if (!b) {
                        if (mWarnCount == -1) mWarnCount = 0;
                        mWarnCount++;
                    }
                }

                if (mWarnCount == -1) {
                    mWarnCount = 0;
                }
            }
        }

        private void SetSuccess(Control d) {

            // Mirrors SetWarning; once the last flagged control turns green the recount gives 0
            // and the timer can enable saving.
            if (d.BackColor != successback || d.ForeColor != successfore) {
                ControlToState[d] = true;

                d.BackColor = successback;
                d.ForeColor = successfore;

                mWarnCount = -1;

                foreach (bool b in ControlToState.Values) {
                    if (!b) {
                        if (mWarnCount == -1) mWarnCount = 0;
                        mWarnCount++;
                    }
                }

                if (mWarnCount == -1) {
                    mWarnCount = 0;
                }
            }
        }

        private void ExitApplication() {

            // From here on Notify shows no more toasts.
            mAppExit = true;

            if (!ResultSet) this.DialogResult = DialogResult.Cancel;
        }

        private void BasicInstanzConfiguration_FormClosing(object sender, FormClosingEventArgs e) {

            // Releases the tab drawing helper before the form goes away.
            if (_tabExtender != null) _tabExtender.Dispose();

            ExitApplication();
        }

        private void BasicInstanzConfiguration_Load(object sender, EventArgs e) {

            tabControl1.Multiline = true;            

            // Needs the native handle, which exists only once the form is loading.
            _tabExtender = new cTabControl(tabControl1.Handle);
            _tabExtender.TabDrawingStyle     = Navigator.TabControl.TabRenderStyle.Custom;
            _tabExtender.TabBorderColor      = mbga;
            _tabExtender.TabFocusedColor     = Color.White;
            _tabExtender.TabFocusedForeColor = Color.Black;

            _tabExtender.TabSelectedColor    = Color.White;
            _tabExtender.TabForeColor        = Color.Black;
            _tabExtender.TabGradientBegin    = Color.White;
            _tabExtender.TabGradientEnd      = Color.White;

            // Fills the fields and runs every check; a new record ends with mWarnCount 3 (name,
            // host, port).
            SetUIConfig();

            b_save_text         = b_save.Text;
            // Saving stays off until the first timer tick sees a warning count of 0.
            b_save.Enabled      = false;
            b_save.ForeColor    = Color.Red;
            b_save.FlatAppearance.BorderColor = Color.Red;

            t_chstate.Enabled   = true;
        }

        private void SetUIConfig() {

            t_instname.Text = Cfg.Name;
            // Setting Text to the value it already has raises no TextChanged, for example "" on a
            // new record, so the checks are called directly.
            t_instname_TextChanged(null, null);

            cb_ac.Checked   = Cfg.Active;

            t_desc.Text     = Cfg.Desc;
            v_host.Text     = Cfg.Host;
            v_port.Text     = Cfg.Port.ToString();

            v_port_TextChanged(null, null);
            v_host_TextChanged(null, null);

            t_authkey.Text  = "";

            // A null Auth leaves the key field empty instead of assigning null.
            if(Cfg.Auth != null) t_authkey.Text = Cfg.Auth;

            if (Cfg.UID != "")
            {
                l_profiluid.Text = Cfg.UID;

            }
            else
            {
                l_profiluid.Text = "-";

            }

            string set_date     = T._(" am {value}");
            string set_m        = T._(" auf {value}");
            string set_u        = T._(" von {value}");
            string set_v        = T._(" mit Version {value}");

            // Each present value fills its slot and empty slots are removed later; for example,
            // with only SaveUser "u1" this becomes "Zuletzt bearbeitet von u1".
            string setStr       = T._("Zuletzt bearbeitet{set_u}{set_m}{set_date}{set_v}");

            bool set = false;

            if (Cfg.SaveDate != null)
            {
                if (Cfg.SaveDate > DateTime.MinValue)
                {
                    set = true;

                    setStr      = setStr.Replace("{set_date}", set_date.Replace("{value}", Cfg.SaveDate.ToString()));
                }
            }

            if (Cfg.SaveUser != null)
            {
                if (!String.IsNullOrEmpty(Cfg.SaveUser))
                {
                    set = true;

                    setStr      = setStr.Replace("{set_u}", set_u.Replace("{value}", Cfg.SaveUser));
                }

            }

            if (Cfg.SaveMachine != null)
            {
                if (!String.IsNullOrEmpty(Cfg.SaveMachine))
                {
                    set = true;

                    setStr      = setStr.Replace("{set_m}", set_m.Replace("{value}", Cfg.SaveMachine));
                }

            }
            if (Cfg.SaveVersion != null)
            {
                if (!String.IsNullOrEmpty(Cfg.SaveVersion))
                {
                    set = true;

                    setStr      = setStr.Replace("{set_v}", set_v.Replace("{value}", Cfg.SaveVersion));
                }

            }

            // Values that are not there leave no placeholder behind.
            setStr = setStr.Replace("{set_u}", "").Replace("{set_m}", "").Replace("{set_date}", "").Replace("{set_v}", "");
            // With no save metadata at all, the label keeps its designer text.
            if (set)
            {
                l_lastedit.Text   = setStr;
            }
        }


        private void t_instname_TextChanged(object sender, EventArgs e) {

            // Length is checked before trimming, so leading or trailing spaces count toward the
            // three characters.
            if (t_instname.Text == "" || t_instname.Text.Length < 3) {
                SetWarning(t_instname);
                return;
            } else {
                string instname = t_instname.Text.Trim();

                // The external check runs only when a handler is attached and the trimmed name is
                // not empty; otherwise the name passes.
                if (OnCheckTextField != null && instname != "") {
                    if (OnCheckTextField(Cfg.UID, "name", instname) != true) {
                        SetWarning(t_instname);
                        return;
                    } else {
                        SetSuccess(t_instname);
                    }
                } else {
                    SetSuccess(t_instname);
                }
            }
        }

        private void t_chstate_Tick(object sender, EventArgs e) {
            // Runs every 1000 ms; a count of 0 enables saving, while a positive count disables it,
            // for example the text becomes "Speichern (2)".
            if (mWarnCount > 0 || mWarnCount == -1) {
                if (mWarnCount != -1 && mLastFCount != mWarnCount) {
                    b_save.Text = b_save_text + " (" + mWarnCount.ToString() + ")";
                    mLastFCount = mWarnCount;
                }

                if (b_save.Enabled) {
                    b_save.ForeColor = Color.Red;
                    b_save.FlatAppearance.BorderColor = Color.Red;
                    b_save.Enabled = false;
                }
            } else {
                // Only the switch from disabled to enabled restores the text and colours, so
                // repeated ticks change nothing.
                if (!b_save.Enabled) {
                    b_save.Text = b_save_text;
                    b_save.Enabled = true;

                    b_save.ForeColor = Color.Green;
                    b_save.FlatAppearance.BorderColor = Color.Green;
                }
            }
        }
        private void v_port_TextChanged(object sender, EventArgs e) {
            // Accepts only numbers 1 through 65535: "70000" or a value read as 0 is flagged.
            if (v_port.Text == "" || Internal.TryGetNumber(v_port.Text) == 0 || Internal.TryGetNumber(v_port.Text) > 65535) {
                SetWarning(v_port);
                return;
            } else {
                SetSuccess(v_port);
            }
        }

        private void v_host_TextChanged(object sender, EventArgs e) {
            if (v_host.Text == "") {
                SetWarning(v_host);
                l_Ip.ForeColor = Color.Red;
                l_Host.ForeColor = Color.Red;
            } else {
                // Any non-empty host passes; this only sets whether the IP label or the Hostname
                // label turns green.
                if(NavValidate.IsIP(v_host.Text))
                {
                    l_Ip.ForeColor      = Color.Green;
                    l_Host.ForeColor    = Color.Black;
                }
                else
                {
                    l_Ip.ForeColor      = Color.Black;
                    l_Host.ForeColor    = Color.Green;
                }

                SetSuccess(v_host);
            }
        }

        private void b_save_Click(object sender, EventArgs e) {

            // Cfg is updated before the subscriber answers, so it holds the edited values even if
            // saving is rejected.
            Cfg.Auth            = t_authkey.Text;
            Cfg.Name            = t_instname.Text;
            Cfg.Desc            = t_desc.Text;
            Cfg.Host            = v_host.Text;
            Cfg.Port            = (int)Internal.TryGetNumber(v_port.Text);
            Cfg.Active          = cb_ac.Checked;
            Cfg.SaveVersion     = Application.ProductVersion;
            Cfg.SaveDate        = DateTime.Now.ToUniversalTime();
            Cfg.SaveUser        = Environment.UserName;
            Cfg.SaveMachine     = Environment.MachineName;

            // Without an OnPresaveConfig subscriber this message stays and the save always fails.
            string Feedback     = T._("Allgemeiner Fehler");

            if (OnPresaveConfig != null) Feedback = OnPresaveConfig(Cfg);

            // Setting DialogResult closes a modal dialog; ResultSet keeps the closing handler from
            // replacing OK with Cancel.
            if (Feedback == "OK") {
                ResultSet         = true;
                this.DialogResult = DialogResult.OK;
            } else {
                Notify(T._("Fehler"), Feedback);
            }
        }

        private delegate void NotifyDelegate(string Title, string Body);

        private void Notify(string Title, string Body) {
            if (mAppExit == false) {
                // Calls back on the UI thread when it is invoked from another thread.
                if (this.InvokeRequired) {
                    this.Invoke(new NotifyDelegate(Notify), new object[] { Title, Body });
                    return;
                } else {
                    // Shows a toast with the title and body, passing 5 and slide-up animation
                    // settings.
                    Toast.Notification _Notification = new Toast.Notification(
                        Title,
                        Body,
                        5,
                        Toast.FormAnimator.AnimationMethod.Slide,
                        Toast.FormAnimator.AnimationDirection.Up
                    );
                    _Notification.Show();
                }
            }
        }

        private void b_close_Click(object sender, EventArgs e) {
            // Goes through the closing handler, so the dialog ends as Cancel unless a save
            // succeeded.
            Close();
        }
    }
}
