using System.Collections.Generic;
using System.Windows.Forms;
using System.Drawing;
using System.Reflection;

namespace PelnoNex.UI {
	public class MdiClientPanel : Panel {
		private Form mdiForm = null;
		MdiClient ctlClient = new MdiClient();

		public MdiClientPanel() {
			base.Controls.Add(ctlClient);
		}

		public Form MdiForm {
			get {
				if (mdiForm == null) {
					mdiForm = new Form();
					// Form keeps its MDI client in a private field ("ctlClient" in .NET, "mdi_container"
					// in Mono); setting it by reflection makes this hidden form use the panel's
					// MdiClient, so children given this form as MdiParent appear inside the panel.
					(typeof(Form).GetField("ctlClient", BindingFlags.Instance | BindingFlags.NonPublic) ?? typeof(Form).GetField("mdi_container", BindingFlags.Instance | BindingFlags.NonPublic)).SetValue(mdiForm, ctlClient);
				}
				return mdiForm;
			}
		}

		internal void StyleNavMDI() {
			ctlClient.BackColor = Color.White;
			MDIClientSupport.SetBevel(this, false);
		}

		internal void AddMDIForm(Form ctl) {
			ClearControls();
			ctlClient.Visible = true;
			ctl.AutoScroll = true;
			// MdiParent rejects top-level forms, so this must be set first.
			ctl.TopLevel = false;
			ctl.FormBorderStyle = FormBorderStyle.None;
			ctl.MdiParent = MdiForm;
			ctl.StartPosition = FormStartPosition.CenterScreen;
			ctl.Show();
		}

		private void ClearControls() {
			List<Control> lst = new List<Control>();
			// Removal is collected first because removing from Controls while enumerating it would
			// break the loop.
			foreach(Control c in this.Controls) {
				// The MdiClient stays so later AddMDIForm calls can reuse it.
				if (!(c is MdiClient)) {
					lst.Add(c);
				}
			}

			foreach(Control c in lst) {
				this.Controls.Remove(c);
			}

			foreach (Form form in this.MdiForm.MdiChildren) {
				form.Close();
			}
		}

		internal void AddUserControl(UserControl ctl) {
			ClearControls();
			ctlClient.Visible = false;
			Controls.Add(ctl);
		}
	}
}
