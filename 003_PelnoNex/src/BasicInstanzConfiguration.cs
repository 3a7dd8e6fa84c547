/*
 * Shows and edits one profile's settings, held in an InstanzConfig. The constructor uses the
 * config it is given, or builds a blank one from the parent's defaults. On Load, SetUIConfig
 * copies the values into the controls. Change handlers then check each field and colour it through
 * SetWarning or SetSuccess, which keep a count of failing controls in ControlToState and
 * mWarnCount. A one-second timer enables the save button only when that count is zero and no
 * credential re-check is pending; a re-check is cleared when the websocket test closes with reason
 * "authok". b_save_Click writes the controls back into appSettings, passes the config to
 * OnPresaveConfig, and closes with DialogResult.OK only when that hook returns "OK".
 */
using System;
using Navigator.TabControl;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using FenveNor;
using FenveNor.Tacho;
using FenveNor.Tacho.Commands;
using PelnoNex.Service;
using PelnoNex.Service.Config;
using static PelnoNex.Service.InterCom.InterStructcs.JsonData;
using PelnoNex.Toast;
using Newtonsoft.Json.Linq;
using NGettext;
using ReaderStateEvent = PelnoNex.Service.InterCom.InterStructcs.JsonData.ReaderStateEvent;

namespace PelnoNex
{
    public partial class BasicInstanzConfiguration : Form
    {

        /// <summary>
        /// The profile being edited. A config passed to the constructor is kept by reference, so
        /// b_save_Click writes straight into the caller's object.
        /// </summary>
        internal InstanzConfig appSettings
        {
            get; set;
        }

        /// <summary>
        /// Parent-level defaults and the reader list. They are read for new-profile defaults, the
        /// SMTP switch and the company-card choices.
        /// </summary>
        private BasicParentInfo ParentConfig
        {
            get; set;
        }

        #region Delegates
        private delegate void BoolDelegate(bool p);
        private delegate void EmptyDelegate();
        private delegate void NotifyDelegate(string Title, string Body);
        private delegate void TxtDelegate(string txt);

        /// <summary>
        /// Optional hook that judges whether a user/client pair is allowed for profile pid. It is
        /// called only when both trimmed values are non-empty.
        /// </summary>
        internal delegate bool OnCheckAllowUserDelegate(string pid,string Usr, string Mno);
        internal event OnCheckAllowUserDelegate OnCheckAllowUser;

        /// <summary>
        /// Optional hook used to check a field value for uniqueness or validity. Only the profile
        /// name is checked here, with key "name".
        /// </summary>
        internal delegate bool OnCheckTextFieldDelegate(string pid, string key, string val);
        internal event OnCheckTextFieldDelegate OnCheckTextField;

        /// <summary>
        /// Hook that receives the filled config before the dialog closes. The string "OK" accepts
        /// it; any other text is shown to the user as the error.
        /// </summary>
        internal delegate string OnPresaveConfigDelegate(InstanzConfig Config);
        internal event OnPresaveConfigDelegate OnPresaveConfig;
        #endregion

        #region GUI-State Colors
        private cTabControl _tabExtender;

        private Color _selectedColor = Color.CadetBlue;
        private Color _offsetColor = Color.White;
        private Color _foreColor = Color.Black;

        /// <summary>
        /// mbga is the tab border colour given to the tab extender in Load.
        /// </summary>
        private Color mbga = Color.FromArgb(0, 76, 147);
        private Color mbgb = Color.FromArgb(244, 224, 181);
        private Color mbgx = Color.FromArgb(251, 243, 227);

        /// <summary>
        /// The success and warning colour pairs do two jobs: they are what the user sees, and
        /// SetWarning/SetSuccess compare them to skip a control already in that state.
        /// </summary>
        private Color successfore = Color.FromArgb(60, 118, 61);
        private Color successback = Color.FromArgb(223, 240, 216);

        private Color warningfore = Color.FromArgb(169, 68, 66);
        private Color warningback = Color.FromArgb(242, 222, 222);
        #endregion

        /// <summary>
        /// Last known state of each validated control, where false means a warning. mWarnCount is
        /// recomputed from this after every change.
        /// </summary>
        private Dictionary<Control, bool> ControlToState = new Dictionary<Control, bool>();
        /// <summary>
        /// Number of controls currently marked false in ControlToState. The timer disables saving
        /// while it is above zero.
        /// </summary>
        private int mWarnCount = 0;
        /// <summary>
        /// Save button caption captured in Load after translation. The timer appends the warning
        /// count to it, e.g. "Speichern (2)", and restores it when everything is valid.
        /// </summary>
        private string b_save_text = "";

        public BasicInstanzConfiguration(InstanzConfig InstanzConfig, BasicParentInfo ParentConfig)
        {
            // The designer texts are set first and then overwritten with translated strings below.
            InitializeComponent();

            #region Gettext Translations
            b_save.Text = T._("Speichern");
            tabPage1.Text = T._("Allgemeine Einstellungen");
            label2.Text = T._("Beschreibung");
            label1.Text = T._("Profilname");
            tabPage2.Text = T._("Anmeldung");
            label11.Text = T._("Neues Passwort (wiederholen)");
            label12.Text = T._("Neues Passwort");
            label13.Text = T._("Benutzername");
            label14.Text = T._("Mandant");
            b_checkuser.Text = T._("Überprüfen");
            emailtabpage.Text = T._("Email Benachrichtigungen");
            smtp_ac.Text = T._("Email Benachrichtigungen Aktiv");
            emw_3.Text = T._("Authentifizierung am Fahrzeug Erfolgreich");
            emw_4.Text = T._("Authentifizierung am Fahrzeug Fehlgeschlagen");
            emw_2.Text = T._("Kartenleser nicht mehr verbunden");
            label19.Text = T._("Empfänger (Mehrfachauswahl mit ; möglich)");
            emw_1.Text = T._("Anmeldedaten nicht gültig");
            tabPage3.Text = T._("Informationen");
            l_profiluid.Text = T._("Profil UID: ");
            label10.Text = T._("Kartenleser: ");
            label8.Text = T._("Profil UID: ");
            cb_ac.Text = T._("Aktiv");
            label3.Text = T._("Unternehmenskarte");
            // {0} is filled with the platform directory separator, so the archive folder is shown
            // the way the OS writes it.
            cb_localarchiv.Text = T._("Lokale Archivierung im Datenverzeichnis ({0}Archiv)\r\n- Fahrerkarten über Kartenleser\r\n- Importierte Daten",Program.DirectorySeparatorChar);
            label4.Text = T._("Die Unternehmenskartenzuweisung funktioniert nicht bei Kartenlesern mit fester Profilzuordung.");
            #endregion
            // A supplied config is edited in place. Without one, a blank profile takes its SMTP
            // recipients, SMTP switch and archive flag from the parent, with archiving on only
            // when t2wafac equals 1.
            if (InstanzConfig != null)
            {
                appSettings = InstanzConfig;
            }
            else
            {
                appSettings = new InstanzConfig()
                {
                    desc = "",
                    pid = "",
                    name = "",
                    login_usr = "",
                    login_mno = "",
                    login_pw = "",
                    SmtpRecipients = ParentConfig.smtp_replicant,
                    SmtpActiv = ParentConfig.smtp_ac,
                    Archiv = ParentConfig.t2wafac == 1
                };
            }

            // An empty name marks a new profile, which needs its own password. An existing
            // profile's password fields only hold an optional different password.
            if (appSettings.name != "")
            {
                Text = Program.DSPSERVICE_NAME +  " - "+T._("Profil")+" \"" + appSettings.name + "\"";
                label12.Text = T._("Abweichendes Passwort");
                label11.Text = T._("Abweichendes Passwort (wiederholen)");
            }
            else
            {
                Text = Program.DSPSERVICE_NAME + " - " + T._("Neues Profil");
                label12.Text = T._("Passwort");
                label11.Text = T._("Passwort (wiederholen)");
            }

            this.Icon = Program.DefaultAppIcon;

            // Stored only after the null branch above, which reads the parameter directly rather
            // than the property.
            this.ParentConfig = ParentConfig;

            // The handlers are attached here so that SetUIConfig runs from Load, when the window
            // handle the tab extender needs exists.
            Load += BasicInstanzConfiguration_Load;
            FormClosing += BasicInstanzConfiguration_FormClosing;
        }

        /// <summary>
        /// Routes a pass/fail result to the matching colour and state bookkeeping.
        /// </summary>
        private void SetUIState(Control control, bool State)
        {
            if (State == false)
            {
                SetWarning(control);
            }
            else
            {
                SetSuccess(control);
            }
        }

        /// <summary>
        /// Marks a control as failing and recounts the failures. Example: opt_pwd1 and opt_pwd2
        /// warned while opt_mno is successful gives mWarnCount = 2.
        /// </summary>
        private void SetWarning(Control d)
        {
            // A control already showing warning colours is left alone, so repeated calls on every
            // keystroke cost no recount.
            if (d.BackColor != warningback || d.ForeColor != warningfore)
            {
                ControlToState[d] = false;

                d.BackColor = warningback;
                d.ForeColor = warningfore;

                // Starts at -1 and turns into a real count at the first failing entry. If no entry
                // fails, it is set back to 0 after the loop.
                mWarnCount = -1;
                foreach (bool s in ControlToState.Values)
                {
                    if (s == false)
                    {
                        if (mWarnCount == -1)
                        {
                            mWarnCount = 0;
                        }
                        mWarnCount += 1;
                    }
                }
                if (mWarnCount == -1)
                {
                    mWarnCount = 0;
                }
            }
        }

        /// <summary>
        /// Same bookkeeping as SetWarning, but records the control as passing. The recount can drop
        /// to 0, and the timer then enables saving.
        /// </summary>
        private void SetSuccess(Control d)
        {
            // Skipped when success colours are already set, which also means the dictionary is not
            // touched again.
            if (d.BackColor != successback || d.ForeColor != successfore)
            {
                ControlToState[d] = true;

                d.BackColor = successback;
                d.ForeColor = successfore;

                mWarnCount = -1;
                foreach (bool s in ControlToState.Values)
                {
                    if (s == false)
                    {
                        if (mWarnCount == -1)
                        {
                            mWarnCount = 0;
                        }
                        mWarnCount += 1;
                    }
                }
                if (mWarnCount == -1)
                {
                    mWarnCount = 0;
                }
            }
        }

        /// <summary>
        /// Runs both for the close button and for the close triggered by setting DialogResult in
        /// b_save_Click.
        /// </summary>
        private void BasicInstanzConfiguration_FormClosing(object sender, FormClosingEventArgs e)
        {
            if (_tabExtender != null)
            {
                _tabExtender.Dispose();
            }
            // Must run on every close so that Notify stops showing toasts and a cancelled dialog
            // reports Cancel.
            ExitApplication();
        }

        /// <summary>
        /// Styles the tabs, fills the controls, then starts with saving disabled until the first
        /// timer tick finds no warnings.
        /// </summary>
        private void BasicInstanzConfiguration_Load(object sender, EventArgs e)
        {

            tabControl1.Multiline = true;
            // Built from tabControl1.Handle, which is why this happens in Load and not in the
            // constructor.
            _tabExtender = new cTabControl(tabControl1.Handle)
            {
                TabDrawingStyle = TabRenderStyle.Custom,
                TabBorderColor = mbga,
                TabFocusedColor = Color.White,
                TabFocusedForeColor = Color.Black,
                TabSelectedColor = Color.White,
                TabForeColor = Color.Black,
                TabGradientBegin = Color.White,
                TabGradientEnd = Color.White
            };

            SetUIConfig();

            // Captured before the timer first runs, so the count suffix is never baked into the
            // base caption.
            b_save_text = b_save.Text;
            b_save.Enabled = false;
            b_save.ForeColor = Color.Red;
            b_save.FlatAppearance.BorderColor = Color.Red;
            t_chstate.Enabled = true;
        }

        /// <summary>
        /// Copies appSettings into the controls in a fixed order. Setting a text box's Text fires
        /// its TextChanged validator. Because the stored values equal appSettings, those validators
        /// do not raise NeedNewCheckUserData.
        /// </summary>
        private void SetUIConfig()
        {
            cb_ac.Checked = !appSettings.Inactive;
            t_instname.Text = appSettings.name;
            // Called directly as well, because an empty stored name equals the empty designer
            // text, so no TextChanged fires. Without this call the name field would never be
            // marked.
            t_instname_TextChanged(null,null);

            if (appSettings.SmtpRecipients != "")
            {
                char c = ';';
                if (appSettings.SmtpRecipients.Contains(";"))
                {
                    c = ';';
                }
                else if (appSettings.SmtpRecipients.Contains(","))
                {
                    c = ',';
                }
                else if (appSettings.SmtpRecipients.Contains("|"))
                {
                    c = '|';
                }

                string s1 = "";
                foreach (string s in appSettings.SmtpRecipients.Split(c))
                {
                    if (NavValidate.EMAIL(s))
                    {
                        s1 = s1 + (s1 != "" ? ";" : "") + s;
                    }
                }
                smtp_replicant.Text = s1;
                
            }
            else
            {
                smtp_replicant.Text = appSettings.SmtpRecipients;
            }

            // With no stored password both password fields start as warnings, so a new profile
            // cannot be saved without one. With a stored password they start as passing.
            if (appSettings.login_pw == "")
            {
                SetWarning(opt_pwd1);
                SetWarning(opt_pwd2);
            }
            else
            {
                SetSuccess(opt_pwd1);
                SetSuccess(opt_pwd2);
            }

            // The stored password is never shown. The fields stay empty unless a new one is typed.
            opt_pwd1.Text = "";
            opt_pwd2.Text = "";

            // A client value that is empty or for which Internal.TryGetNumber returns 0 is cleared
            // and flagged.
            if (appSettings.login_mno == "" || Internal.TryGetNumber(appSettings.login_mno) == 0)
            {
                opt_mno.Text = "";
                SetWarning(opt_mno);
            }
            else
            {
                opt_mno.Text = appSettings.login_mno;
                SetSuccess(opt_mno);
            }

            if (appSettings.login_usr == "")
            {
                opt_usr.Text = "";
                SetWarning(opt_usr);
            }
            else
            {
                opt_usr.Text = appSettings.login_usr;
                SetSuccess(opt_usr);
            }

            // Runs the external user/client check once both fields are loaded, which may override
            // the per-field colours.
            CheckLoginData();

            // Loaded here, as b_save_Click stores them back.
            t_desc.Text = appSettings.desc;
            // Setting Checked fires smtp_ac_CheckedChanged as well. The explicit call also covers
            // the case where the value does not change.
            smtp_ac.Checked = appSettings.SmtpActiv;
            PendingSMTPState(smtp_ac.Checked);

            // When the parent has notifications switched off, the profile is forced off too, its
            // recipients are cleared and the email panel is disabled.
            if (ParentConfig.smtp_ac == false)
            {
                smtp_ac.Checked = false;
                PendingSMTPState(false, true);
            }

            cb_localarchiv.Checked = appSettings.Archiv;

            if (appSettings.pid != "")
            {
                l_profiluid.Text = appSettings.pid;
            }
            else
            {
                l_profiluid.Text = "-";
            }

            // Each fragment replaces its placeholder in the template only when the value exists.
            // Example: only set_m = "PC1" and a date give "Zuletzt bearbeitet auf PC1 am <date>",
            // with the other placeholders removed below.
            string i1 = T._(" am {value}");
            string i2 = T._(" auf {value}");
            string i3 = T._(" von {value}");
            string i4 = T._(" mit Version {value}");

            string val = T._("Zuletzt bearbeitet{set_u}{set_m}{set_date}{set_v}");
            bool f1 = false;

            if (appSettings.set_date > DateTime.MinValue)
            {
                f1 = true;
                val = val.Replace("{set_date}", i1.Replace("{value}",appSettings.set_date.ToString()));
            }
            if (string.IsNullOrEmpty(appSettings.set_u) == false)
            {
                f1 = true;
                val = val.Replace("{set_u}", i3.Replace("{value}", appSettings.set_u));
            }
            if (string.IsNullOrEmpty(appSettings.set_m) == false)
            {
                f1 = true;
                val = val.Replace("{set_m}", i2.Replace("{value}", appSettings.set_m));
            }
            if (string.IsNullOrEmpty(appSettings.set_v) == false)
            {
                f1 = true;
                val = val.Replace("{set_v}", i4.Replace("{value}", appSettings.set_v));
            }

            // Values that are not there leave no placeholder behind.
            val = val.Replace("{set_u}", "").Replace("{set_m}", "").Replace("{set_date}", "").Replace("{set_v}", "");
            // The label keeps its empty designer text when none of date, user, machine or version
            // is recorded.
            if (f1 == true)
            {
                l_lastedit.Text = val;
            }

            // Item 0 is the "use fixed reader link" entry with an empty hash. Eligible cards
            // follow from index 1, and i ends up as the index to select.
            cb_lockcard.Items.Clear();
            if (ParentConfig.anyreader)
            {
                cb_lockcard.Items.Add(new LockCardObject() { card_hash = "", zero_value = true, display_name = T._("Feste Kartenleserverknüpfung benutzen") });
                int i = 0;
                int c = 1;
                // A reader qualifies only if it has a state with a non-blank card hash that is not
                // already in alocated_cards, i.e. assigned elsewhere.
                foreach (KeyValuePair<string, ReaderStateEvent> kp in ParentConfig.Readers)
                {
                    if (kp.Value.readerstate != null && string.IsNullOrWhiteSpace(kp.Value.readerstate.hash) == false && ParentConfig.alocated_cards.Contains(kp.Value.readerstate.hash) == false)
                    {
                        LockCardObject lco = new LockCardObject()
                        {
                            card_hash = kp.Value.readerstate.hash,
                            display_name =  T._("Unternehmenskarte in Kartenleser:") + " " + kp.Value.reader.Name + (string.IsNullOrEmpty(kp.Value.reader.Instance)==false ? " (" + kp.Value.reader.Instance + ")" : "")
                        };

                        // When card info with a number is present, the reader-based label is
                        // replaced by "name (number) - expiry", and the card details are kept for
                        // saving.
                        if (kp.Value.readerstate.ShouldSerializeInfo() && string.IsNullOrEmpty(kp.Value.readerstate.Info.Number) == false)
                        {
                            lco.fcc_name = kp.Value.readerstate.ShouldSerializeInfo() && string.IsNullOrEmpty(kp.Value.readerstate.Info.Name) == false ? kp.Value.readerstate.Info.Name : "";
                            lco.fcc_number = string.IsNullOrEmpty(kp.Value.readerstate.Info.Number) ==false ?  kp.Value.readerstate.Info.Number : "";
                            lco.fcc_expirydate = string.IsNullOrEmpty(kp.Value.readerstate.Info.ExpiryDate) == false ? kp.Value.readerstate.Info.ExpiryDate : "";
                            lco.fcc_issuedate = string.IsNullOrEmpty(kp.Value.readerstate.Info.IssueDate) == false ? kp.Value.readerstate.Info.IssueDate : "";
                            lco.fcc_validitybegin = string.IsNullOrEmpty(kp.Value.readerstate.Info.ValidityBegin) == false ? kp.Value.readerstate.Info.ValidityBegin : "";
                            lco.display_name = (kp.Value.readerstate.ShouldSerializeInfo() && string.IsNullOrEmpty(kp.Value.readerstate.Info.Name) == false ? kp.Value.readerstate.Info.Name : "") + " (" + kp.Value.readerstate.Info.Number + ")" + (kp.Value.readerstate.ShouldSerializeInfo() && string.IsNullOrEmpty(kp.Value.readerstate.Info.ExpiryDate) == false ? " - " + kp.Value.readerstate.Info.ExpiryDate : "");
                        }

                        // Selects the reader holding the stored card. Example: the stored hash is
                        // in the second qualifying reader, so c = 2 and i = 2.
                        if (string.IsNullOrWhiteSpace(appSettings.fcc_hash)==false && kp.Value.readerstate.hash == appSettings.fcc_hash)
                        {
                            i = c;
                        }
                        cb_lockcard.Items.Add(lco);
                        c += 1;
                    }
                }
                // A stored card that no reader currently holds is still offered and selected. This
                // keeps the assignment from being silently lost on save; its label is built from
                // the saved card details.
                if (string.IsNullOrWhiteSpace(appSettings.fcc_hash)==false && i ==0)
                {
                    LockCardObject lco = new LockCardObject()
                    {
                        card_hash = appSettings.fcc_hash,
                        display_name =  T._("Nicht gesteckte Unternehmenskarte")+" " + appSettings.fcc_hash
                    };
                    if (string.IsNullOrEmpty(appSettings.fcc_number) == false)
                    {
                        lco.fcc_name = string.IsNullOrEmpty(appSettings.fcc_name) == false ? appSettings.fcc_name : "";
                        lco.fcc_number = string.IsNullOrEmpty(appSettings.fcc_number) == false ? appSettings.fcc_number : "";
                        lco.fcc_expirydate = string.IsNullOrEmpty(appSettings.fcc_expirydate) == false ? appSettings.fcc_expirydate : "";
                        lco.fcc_issuedate = string.IsNullOrEmpty(appSettings.fcc_issuedate) == false ? appSettings.fcc_issuedate : "";
                        lco.fcc_validitybegin = string.IsNullOrEmpty(appSettings.fcc_validitybegin) == false ? appSettings.fcc_validitybegin : "";
                        lco.display_name = T._("Nicht gesteckte Unternehmenskarte") + ": " + (string.IsNullOrEmpty(appSettings.fcc_name) == false ? appSettings.fcc_name : "") + " (" + appSettings.fcc_number + ")" + (string.IsNullOrEmpty(appSettings.fcc_expirydate) == false ? " - " + appSettings.fcc_expirydate : "");
                    }
                    i = c;
                    cb_lockcard.Items.Add(lco);
                    c += 1;
                }

                // Without a stored card, i stays 0 and the fixed-reader entry is selected.
                cb_lockcard.SelectedItem = cb_lockcard.Items[i];
                cb_lockcard.SelectedIndex = i;

                label3.Visible = true;
                cb_lockcard.Visible = true;
                label4.Visible = true;
            }
            else
            {
                label3.Visible = false;
                cb_lockcard.Visible = false;
                label4.Visible = false;
                // The hidden card controls free their space, so the archive checkbox moves up into
                // the company-card row.
                cb_localarchiv.Location = new Point(cb_localarchiv.Location.X, 138);
            }

            // A profile with no warning flags falls back to the parent's array.
            if (appSettings.SmtpWarnings == null)
            {
                appSettings.SmtpWarnings = ParentConfig.SmtpWarnings;
            }
            // The four checkboxes map to indices 1, 2, 4 and 5 of SmtpWarnings. b_save_Click
            // writes them back to the same indices.
            emw_1.Checked = appSettings.SmtpWarnings[1];
            emw_2.Checked = appSettings.SmtpWarnings[2];
            emw_3.Checked = appSettings.SmtpWarnings[4];
            emw_4.Checked = appSettings.SmtpWarnings[5];
        }

        /// <summary>
        /// Asks the OnCheckAllowUser hook about the trimmed user and client. Both fields turn green
        /// or red together; with no hook or an empty value nothing changes.
        /// </summary>
        private void CheckLoginData()
        {
            string Usr = opt_usr.Text.Trim();
            string Mno = opt_mno.Text.Trim();

            if (OnCheckAllowUser != null && Usr != "" && Mno != "")
            {
                if (OnCheckAllowUser(appSettings.pid,Usr, Mno))
                {
                    SetSuccess(opt_usr);
                    SetSuccess(opt_mno);
                } 
                else
                {
                    SetWarning(opt_usr);
                    SetWarning(opt_mno);
                }
            }
        }

        /// <summary>
        /// Marks the form as closing so that later Notify calls do nothing. A close without a
        /// successful save is reported as Cancel.
        /// </summary>
        private void ExitApplication()
        {
            mAppExit = true;
            if (!ResultSet)
            {
                DialogResult = DialogResult.Cancel;
            }
        }

        /// <summary>
        /// Any difference from the stored client value requires a new credential test before
        /// saving. The value must also parse to a non-zero number.
        /// </summary>
        private void opt_mno_TextChanged(object sender, EventArgs e)
        {
            if (opt_mno.Text != appSettings.login_mno)
            {
                NeedNewCheckUserData = true;
            }
            if (opt_mno.Text == "" || Internal.TryGetNumber(opt_mno.Text) == 0)
            {
                SetWarning(opt_mno);
            }
            else
            {
                SetSuccess(opt_mno);
                // The pair is checked only after the client value itself passes.
                CheckLoginData();
            }
        }

        /// <summary>
        /// A user name counts as valid at three characters or more. Any change from the stored name
        /// requires a new credential test.
        /// </summary>
        private void opt_usr_TextChanged(object sender, EventArgs e)
        {
            if (opt_usr.Text != appSettings.login_usr)
            {
                NeedNewCheckUserData = true;
            }

            if (opt_usr.Text == "" || opt_usr.Text.Length < 3)
            {
                SetWarning(opt_usr);
            }
            else
            {
                SetSuccess(opt_usr);
                CheckLoginData();
            }

        }

        private void opt_pwd1_TextChanged(object sender, EventArgs e)
        {
            ChangePassEV();
        }

        private void opt_pwd2_TextChanged(object sender, EventArgs e)
        {
            ChangePassEV();
        }

        /// <summary>
        /// Validates the two password fields together. With a stored password, both empty means the
        /// old one is kept, which passes; typing anything requires matching fields and a new
        /// credential test. With no stored password, both fields must be non-empty and equal.
        /// </summary>
        private void ChangePassEV()
        {
            if (appSettings.login_pw != "")
            {
                //neu und alt sind befüllt --> zustand testen
                if (opt_pwd1.Text != "" || opt_pwd2.Text != "")
                {
                    NeedNewCheckUserData = true;
                    if (opt_pwd1.Text != opt_pwd2.Text)
                    {
                        SetWarning(opt_pwd1);
                        SetWarning(opt_pwd2);
                    }
                    else
                    {
                        SetSuccess(opt_pwd1);
                        SetSuccess(opt_pwd2);
                    }
                }
                else
                {
                    //neu und alt sind leer --> erfolg
                    if (opt_pwd1.Text == "" && opt_pwd2.Text == "")
                    {
                        SetSuccess(opt_pwd1);
                        SetSuccess(opt_pwd2);
                    }
                }
            }
            else
            {
                // Without a stored password, every keystroke requests a new credential test.
                NeedNewCheckUserData = true;
                //neu/alt ist leer --> fehler
                if (opt_pwd1.Text == "" || opt_pwd2.Text == "")
                {
                    SetWarning(opt_pwd1);
                    SetWarning(opt_pwd2);
                }
                else
                //neu und alt sind befüllt --> zustand testen
                if (opt_pwd1.Text != "" || opt_pwd2.Text != "")
                {
                    if (opt_pwd1.Text == opt_pwd2.Text)
                    {
                        SetSuccess(opt_pwd1);
                        SetSuccess(opt_pwd2);
                    }
                    else
                    {
                        SetWarning(opt_pwd1);
                        SetWarning(opt_pwd2);
                    }
                }
            }
        }

        /// <summary>
        /// Tests the entered credentials over the websocket client. The typed new password is used
        /// when present, otherwise the stored one.
        /// </summary>
        private void b_checkuser_Click(object sender, EventArgs e)
        {
            string usr = opt_usr.Text;
            string mno = opt_mno.Text;
            string pwd = appSettings.login_pw;
            if (opt_pwd1.Text != "")
            {
                pwd = opt_pwd1.Text;
            }

            Notify(T._("Teste Anmeldedaten..."),T._("Teste Anmeldedaten..."));
            // The login is sent as "user@client", e.g. "fleet@123".
            wsClient.SetCredentials(usr + "@" + mno, pwd);

            // Handlers are attached and the connection set up only on the first click, so repeated
            // tests do not fire each handler several times.
            if (wsClientInit == false)
            {
                wsClient.OnReciveLoginAckEvent += wsClient_OnReciveLoginAckEvent;
                wsClient.OnCloseEvent += wsClient_OnCloseEvent;
                wsClient.OnErrorEvent += wsClient_OnErrorEvent;
                wsClient.SetupConnection(true);
                wsClientInit = true;
            }


            // Every click opens a new attempt. The outcome arrives through the close, error and
            // login-ack events.
            wsClient.Open();
        }

        private Client wsClient = new Client();

        private void wsClient_OnErrorEvent(Exception Exception, string Message)
        {
            Notify(T._("Teste Anmeldedaten..."), Message);
            UpdateCurUser(Message);
        }

        /// <summary>
        /// Client events may arrive off the UI thread, so the label update is marshalled through
        /// Invoke when needed.
        /// </summary>
        private void UpdateCurUser(string txt)
        {
            if (InvokeRequired)
            {
                Invoke(new TxtDelegate(UpdateCurUser), txt);
            }
            else
            {
                lcuruser.Text = txt;
            }
        }

        /// <summary>
        /// Shows a toast, marshalled to the UI thread, unless the form is already closing.
        /// </summary>
        private void Notify(string Title,string Body)
        {
            if (mAppExit == false)
            {
                if (InvokeRequired)
                {
                    Invoke(new NotifyDelegate(Notify), Title, Body);
                }
                else
                {
                    var elem = new Notification(Title, Body, 5, FormAnimator.AnimationMethod.Slide, FormAnimator.AnimationDirection.Up);
                    elem.Show();
                }
            }
        }

        /// <summary>
        /// Set once the client's handlers are attached in b_checkuser_Click.
        /// </summary>
        private bool wsClientInit = false;

        /// <summary>
        /// A close reason of "authok" is the only success signal. It sets mAuthTestState, which the
        /// timer then uses to clear the pending re-check.
        /// </summary>
        private void wsClient_OnCloseEvent(ushort Code, string Reason)
        {
            if (Reason == "authok")
            {
                mAuthTestState = true;
            }
            else
            {
                mAuthTestState = false;
                Notify(T._("Teste Anmeldedaten..."), Reason);
                UpdateCurUser(Reason);
            }
        }

        /// <summary>
        /// Becomes true after a successful test. The timer reads it, and it is cleared again
        /// whenever NeedNewCheckUserData is set.
        /// </summary>
        private bool mAuthTestState = false;

        /// <summary>
        /// Shows who logged in as "N2, N1 (Email)"; the N2 and email parts are left out when
        /// missing.
        /// </summary>
        private void wsClient_OnReciveLoginAckEvent(bool State, string Message, LoginAck Data)
        {
            Notify(T._("Teste Anmeldedaten..."), T._("Angemeldet als:")+" " + (string.IsNullOrWhiteSpace(Data.N2) ? "" : Data.N2 + ", ") +Data.N1+ (Data.Email !=null ? " (" + Data.Email + ")":""));
            UpdateCurUser(T._("Angemeldet als:") + " " + (string.IsNullOrWhiteSpace(Data.N2) ? "" : Data.N2 + ", ") + Data.N1 + (Data.Email != null ? " (" + Data.Email + ")" : ""));
        }

        private bool mAppExit = false;

        /// <summary>
        /// Copies every control back into appSettings, stamps who saved it and when, and hands the
        /// config to OnPresaveConfig. The dialog closes only on an "OK" answer.
        /// </summary>
        private void b_save_Click(object sender, EventArgs e)
        {
            appSettings.login_mno = opt_mno.Text;
            appSettings.login_usr = opt_usr.Text;
            // An empty new-password field keeps the stored password.
            if (opt_pwd1.Text != "")
            {
                appSettings.login_pw = opt_pwd1.Text;
            }

            char c = ';';
            if (smtp_replicant.Text.Contains(";")) { c = ';'; }
            else if (smtp_replicant.Text.Contains(",")) { c = ','; }
            else if (smtp_replicant.Text.Contains("|")) { c = '|'; }
            string s1 = "";
            List<string> _unifromtestarr = new List<string>();
            foreach (string s in smtp_replicant.Text.Split(c))
            {
                if (NavValidate.EMAIL(s.Trim()) && (_unifromtestarr.Contains(s.Trim()) == false))
                {
                    s1 = s1 + (s1 != "" ? ";" : "") + s.Trim();
                    _unifromtestarr.Add(s.Trim());
                }
            }
            appSettings.SmtpRecipients = s1;

            // With a card already stored, a different selection replaces it: a non-blank hash
            // copies the card details, and the fixed-reader entry clears them. With no card
            // stored, only a selection with a hash is saved.
            if (ParentConfig.anyreader)
            {
                LockCardObject c1 = (LockCardObject)cb_lockcard.Items[cb_lockcard.SelectedIndex];
                if (string.IsNullOrWhiteSpace(appSettings.fcc_hash) == false)
                {
                    if (c1.card_hash != appSettings.fcc_hash)
                    {
                        appSettings.fcc_hash = c1.card_hash;
                        if (string.IsNullOrWhiteSpace(c1.card_hash) == false)
                        {
                            appSettings.fcc_name = c1.fcc_name;
                            appSettings.fcc_number = c1.fcc_number;
                            appSettings.fcc_expirydate = c1.fcc_expirydate;
                            appSettings.fcc_issuedate = c1.fcc_issuedate;
                            appSettings.fcc_validitybegin = c1.fcc_validitybegin;
                        } else
                        {
                            appSettings.fcc_name = "";
                            appSettings.fcc_number = "";
                            appSettings.fcc_expirydate = "";
                            appSettings.fcc_issuedate = "";
                            appSettings.fcc_validitybegin = "";
                        }
                    }
                }else if (string.IsNullOrWhiteSpace(c1.card_hash) == false){
                    appSettings.fcc_hash = c1.card_hash;
                    appSettings.fcc_name = c1.fcc_name;
                    appSettings.fcc_number = c1.fcc_number;
                    appSettings.fcc_expirydate = c1.fcc_expirydate;
                    appSettings.fcc_issuedate = c1.fcc_issuedate;
                    appSettings.fcc_validitybegin = c1.fcc_validitybegin;
                }
            }

            // The version, UTC time, OS user and machine are read back later by SetUIConfig for
            // the "last edited" line.
            appSettings.set_v = Application.ProductVersion;
            appSettings.set_date = DateTime.Now.ToUniversalTime();
            appSettings.set_u = System.Environment.UserName;
            appSettings.set_m = System.Environment.MachineName;
            appSettings.name = t_instname.Text;

            appSettings.Inactive = !cb_ac.Checked;
            appSettings.desc = t_desc.Text;
            appSettings.Archiv = cb_localarchiv.Checked;
            appSettings.SmtpActiv = smtp_ac.Checked;
            // A missing array is created with 20 slots, so indices 1, 2, 4 and 5 can be written.
            if (appSettings.SmtpWarnings == null)
            {
                appSettings.SmtpWarnings = new bool[20];
            }
            appSettings.SmtpWarnings[1] = emw_1.Checked;
            appSettings.SmtpWarnings[2] = emw_2.Checked;
            appSettings.SmtpWarnings[4] = emw_3.Checked;
            appSettings.SmtpWarnings[5] = emw_4.Checked;

            // Without an OnPresaveConfig handler, res keeps this translated general-error text, so
            // the save is reported as failed and the dialog stays open.
            string res = T._("Allgemeiner Fehler");

            if (OnPresaveConfig != null)
            {
                res = OnPresaveConfig(appSettings);
            }

            if (res == "OK")
            {
                // ResultSet is set before DialogResult so that the close triggered by it, through
                // ExitApplication, keeps OK and does not replace it with Cancel.
                ResultSet = true;
                DialogResult = DialogResult.OK;
            }
            else
            {
                Notify(T._("Fehler"), res);
            }
        }

        /// <summary>
        /// True once a save was accepted, so ExitApplication does not overwrite the result.
        /// </summary>
        private bool ResultSet = false;

        private void b_close_Click(object sender, EventArgs e)
        {
            Close();
        }

        private void smtp_ac_CheckedChanged(object sender, EventArgs e)
        {
            PendingSMTPState(smtp_ac.Checked);
        }

        /// <summary>
        /// Enables or disables the recipient field and warning checkboxes. With Reset and OnOff
        /// false it also clears them and disables the whole email panel, which only happens when
        /// the parent has notifications off.
        /// </summary>
        private void PendingSMTPState(bool OnOff,bool Reset = false)
        {
            if (Reset == true && OnOff == false)
            {
                smtp_replicant.Text = "";
                emw_1.Checked = false;
                emw_2.Checked = false;
                emw_3.Checked = false;
                emw_4.Checked = false;
                emailwarnpanel.Enabled = false;
            }
            emw_1.Enabled = OnOff;
            emw_2.Enabled = OnOff;
            emw_3.Enabled = OnOff;
            emw_4.Enabled = OnOff;
            smtp_replicant.Enabled = OnOff;
        }

        private void smtp_replicant_TextChanged(object sender, EventArgs e)
        {
            if (smtp_ac.Checked)
            {
                if (smtp_replicant.Text != "")
                {
                    l_smtpreperror.Text = "";
                    char c = ';';
                    if (smtp_replicant.Text.Contains(";")) { c = ';'; }
                    else if (smtp_replicant.Text.Contains(",")) { c = ','; }
                    else if (smtp_replicant.Text.Contains("|")) { c = '|'; }
                    List<string> _unifromtestarr = new List<string>();
                    foreach (string s in smtp_replicant.Text.Split(c))
                    {
                        if (NavValidate.EMAIL(s.Trim()) == false && s.Trim() != "")
                        {
                            l_smtpreperror.Text += (l_smtpreperror.Text != "" ? ";" : "") + s.Trim();
                        } else if (s.Trim() != "")
                        {
                            if (_unifromtestarr.Contains(s.Trim()) == false)
                            {
                                _unifromtestarr.Add(s.Trim());
                            } else
                            {
                                l_smtpreperror.Text += (l_smtpreperror.Text != "" ? ";" : "") + s.Trim()+" ("+T._("mehrfach vorhanden")+")";
                            }
                        }
                    }
                    if (l_smtpreperror.Text == "")
                    {
                        SetSuccess(smtp_replicant);
                    }
                    else
                    {
                        SetWarning(smtp_replicant);
                    }
                }
                else
                {
                    l_smtpreperror.Text = "";
                    SetWarning(smtp_replicant);
                }
            }else
            {
                // With notifications off the recipients are not checked and count as passing.
                SetSuccess(smtp_replicant);
                l_smtpreperror.Text = "";
            }
        }

        /// <summary>
        /// Asking for a new check voids a check that passed before it.
        /// </summary>
        public bool NeedNewCheckUserData
        {
            get { return mNeedNewCheckUserData; }
            // Also called from the timer with false, after a successful test.
            set { mNeedNewCheckUserData = value; if (value) { mAuthTestState = false; } }
        }

        private bool mNeedNewCheckUserData = false;

        /// <summary>
        /// Last count written into the save caption, so the text is only rewritten when the count
        /// changes.
        /// </summary>
        private int mLastFCount = 0;

        /// <summary>
        /// Runs every second. It enables saving only when no control is failing and no credential
        /// test is pending, and it mirrors that pending state on the check button.
        /// </summary>
        private void t_chstate_Tick(object sender, EventArgs e)
        {
            if (mWarnCount > 0 || mWarnCount == -1 || NeedNewCheckUserData == true)
            {
                if (mWarnCount != -1)
                {
                    if (mLastFCount != mWarnCount)
                    {
                        // Example: three failing controls turn the caption into "Speichern (3)".
                        b_save.Text = b_save_text + " (" + mWarnCount.ToString() + ")";
                        mLastFCount = mWarnCount;
                    }
                }
                if (b_save.Enabled == true)
                {
                    b_save.ForeColor = Color.Red;
                    b_save.FlatAppearance.BorderColor = Color.Red;
                    b_save.Enabled = false;
                }
            }
            else
            {
                if (b_save.Enabled == false)
                {
                    b_save.Text = b_save_text;
                    b_save.Enabled = true;
                    b_save.ForeColor = Color.Green;
                    b_save.FlatAppearance.BorderColor = Color.Green;
                }
            }
            // While a test is pending, the check button is marked as failing, which adds it to
            // mWarnCount. A received "authok" clears the request and turns it green, so the next
            // tick can enable saving.
            if (NeedNewCheckUserData == true)
            {
                SetWarning(b_checkuser);
                if (mAuthTestState)
                {
                    NeedNewCheckUserData = false;
                    mAuthTestState = false;
                    SetSuccess(b_checkuser);
                }
            }
        }

        /// <summary>
        /// A name under three characters fails. Longer names are trimmed and, if OnCheckTextField
        /// is set, checked under key "name"; without the hook they pass.
        /// </summary>
        private void t_instname_TextChanged(object sender, EventArgs e)
        {
            if (t_instname.Text == "" || t_instname.Text.Length < 3)
            {
                SetWarning(t_instname);
            }
            else
            {
                string name = t_instname.Text.Trim();
                if (OnCheckTextField!=null && name !="")
                {
                    if (OnCheckTextField(appSettings.pid, "name", name))
                    {
                        SetSuccess(t_instname);
                    }
                    else
                    {
                        SetWarning(t_instname);
                    }
                }
                else
                {
                    SetSuccess(t_instname);
                }
            }
        }

        /// <summary>
        /// Data the caller supplies about the parent level: SMTP defaults, the archive switch
        /// value, whether reader-based card assignment is offered, the reader states by key and the
        /// card hashes already assigned.
        /// </summary>
        public class BasicParentInfo
        {
            public int t2wafac { get; set; }
            public bool smtp_ac { get; set; }
            public bool anyreader { get; set; }
            public bool[] SmtpWarnings { get; set; }
            public string smtp_replicant { get; set; }
            public Dictionary<string, ReaderStateEvent> Readers { get; set; }
            public List<string> alocated_cards { get; set; }
        }

        /// <summary>
        /// One entry in the company-card combo box. An empty card_hash stands for the fixed reader
        /// link, and the fcc_* fields carry the card details that b_save_Click copies into the
        /// config.
        /// </summary>
        public class LockCardObject
        {
            public bool zero_value { get; set; }
            public string card_hash { get; set; }
            public string display_name { get; set; }
            public string fcc_name { get; set; }
            public string fcc_number { get; set; }
            public string fcc_expirydate { get; set; }
            public string fcc_validitybegin { get; set; }
            public string fcc_issuedate { get; set; }
            /// <summary>
            /// The combo box shows items through ToString, so this controls the visible label.
            /// </summary>
            public override string ToString()
            {
                return display_name;
            }
        }
    }
}
