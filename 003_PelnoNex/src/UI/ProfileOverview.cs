/*
 * Shows profile events as rows of a virtual, filterable object list, with controls for text
 * filtering, view mode, grouping and a right-click menu that opens a source-data window for each
 * selected row. AddItem, ChangeItem, DelItem and ClearObjects move onto the UI thread first, and
 * match rows by their profile string. Column layout is turned into an
 * "index=visible:displayIndex:width;" string. One copy is taken at construction as the default,
 * and per-type copies are kept in the user settings. SetPerformSet writes the layout only after
 * OnLoad has run, and PerformSet or ResetUIToDefault read it back.
 */
namespace PelnoNex.UI
{
	using System;
	using System.Collections.Generic;
	using System.ComponentModel;
	using System.Diagnostics;
	using System.Drawing;
	using System.Windows.Forms;
	using nav.ui;
	using nav.listv;
	using static PelnoNex.Service.InterCom.InterStructcs.JsonData;

	public class ProfileOverview : UserControl
	{
		/// <summary>
		/// Set in OnLoad; SetPerformSet checks it so that no layout is written to the settings
		/// before the control has loaded.
		/// </summary>
		private bool IsLoaded;
		private IContainer components;
		private CollapsibleSplitter collapsibleSplitter1;
		private Panel PluginListPanel;
		private ComboBox comboBox10;
		private CheckBox checkBox20;
		private Label label2;
		private ComboBox comboBox16;
		private Label label1;
		private TextBox textBoxFilterData;
		private Panel PluginTabsPanel;
		private FastObjectListView fastList;
		private ContextMenuStrip ListStrip;
		private ToolStripMenuItem qmb_srcdata;
		private OLVColumn sName;
		private OLVColumn sCon;
		private OLVColumn sLoginAs;
		private OLVColumn sReader;
		private OLVColumn sSerial;
		private OLVColumn sInstance;
		private OLVColumn sInfoName;
		private OLVColumn sGeneration;
		private OLVColumn sInfoNumber;
		private OLVColumn sExpiryDate;
		private OLVColumn sVehicle;
		private OLVColumn sProfileId;
		private OLVColumn sReaderId;
		internal string ConIndex { get; set; }

		/// <summary>
		/// Adds the display-only vloginas property, which the sLoginAs column reads through its
		/// AspectName.
		/// </summary>
		public class VisibleProfileEvent : ProfileEvent
		{
			public VisibleProfileEvent() : base() { }
			public string vloginas { get; set; }

			internal void FillView()
			{
				// Example: loginname "op1" and loginmail "m1" give "op1 (m1)". A blank mail gives
				// just "op1". A blank loginname gives an empty string, even when a mail is
				// present.
				vloginas = (!string.IsNullOrWhiteSpace(loginname) ? loginname + (!string.IsNullOrWhiteSpace(loginmail) ? " (" + loginmail + ")" : "") : "");
			}
		}

		/// <summary>
		/// Default layout string, taken at the end of the constructor and replayed by
		/// ResetUIToDefault.
		/// </summary>
		private string _initUi_List = "";
		public ProfileOverview()
		{
			InitializeComponent();

			ListHelper.InitListViewSelect(comboBox10);
			ListHelper.InitListSearchFilterSelect(comboBox16);
			checkBox20.Text = "&" + T._("Gruppen");

			label2.Text = T._("Anzeige:");
			label1.Text = T._("Filter:");

			fastList.EmptyListMsg = T._("Es wurden leider keine Daten gefunden.");
			sName.Text = T._("Profilname");
			sLoginAs.Text = T._("Angemeldet als");

			sCon.Text = T._("Verbindung");

			sReader.Text = T._("Kartenleser");
			sInstance.Text = T._("Verbunden über");
			sSerial.Text = T._("SN");
			sReaderId.Text = T._("Kartenleser") + " (ID)";

			sInfoName.Text = T._("Unternehmenskarte");
			sGeneration.Text = T._("Generation");
			sInfoNumber.Text = T._("Nummer");
			sExpiryDate.Text = T._("Gültig bis");

			sVehicle.Text = T._("Kennzeichen");
			sProfileId.Text = T._("Konfigurationsprofil") + " (ID)";


			qmb_srcdata.Text = T._("Quelldaten");

			ListHelper.InitLanguage(fastList);
			fastList.SmallImageList = ListHelper.glob_imglist_small;
			fastList.LargeImageList = ListHelper.glob_imglist_large;
			fastList.UseHotItem = false;

			// Starts with match kind 0, which TimedFilter treats as a "contains" search.
			comboBox16.SelectedIndex = 0;

			// The two ID columns are hidden and the columns rebuilt before SaveInitUIStr, so the
			// default layout stores them as hidden.
			sReaderId.IsVisible = false;
			sProfileId.IsVisible = false;
			fastList.RebuildColumns();
			SaveInitUIStr();
		}
		protected override void OnLoad(EventArgs e)
		{
			IsLoaded = true;
			base.OnLoad(e);
		}

		public void ClearObjects()
		{
			if (this.InvokeRequired)
			{
				this.Invoke(new EmptyDelegate(ClearObjects));
			}
			else
			{

				try
				{
					Cursor = Cursors.WaitCursor;
					fastList.ClearObjects();
				}
				finally
				{
					Cursor = Cursors.Default;
				}
			}
		}

		public void DelItem(object obj)
		{
			if (this.InvokeRequired)
			{
				AddChangeDelItemInvoker b = new AddChangeDelItemInvoker(DelItem);
				this.Invoke(b, new object[] { obj });
			}
			else
			{
				// The cast throws if obj is not a VisibleProfileEvent.
				VisibleProfileEvent DelObj = (VisibleProfileEvent)obj;
				try
				{
					Cursor = Cursors.WaitCursor;
					// This placeholder's profile stays empty unless a row matches, and an empty
					// profile means nothing is removed. If several rows share the profile, only
					// the last one found is removed.
					VisibleProfileEvent exitobj = new VisibleProfileEvent();
					foreach (VisibleProfileEvent o in fastList.Objects)
					{
						if (o.profile == DelObj.profile)
						{
							exitobj = o;
						}
					}
					if (!string.IsNullOrEmpty(exitobj.profile))
					{
						fastList.RemoveObject(exitobj);
					}
				}
				finally
				{
					Cursor = Cursors.Default;
				}
			}
		}
		public void ChangeItem(object obj)
		{
			if (this.InvokeRequired)
			{
				AddChangeDelItemInvoker b = new AddChangeDelItemInvoker(ChangeItem);
				this.Invoke(b, new object[] { obj });
			}
			else
			{
				// A list replaces rows: the distinct profile ids are collected, every existing row
				// with one of those ids is removed, and the whole new list is added. Unlike
				// AddItem, the rows are not re-sorted afterwards.
				if (obj is List<VisibleProfileEvent>)
				{
					List<VisibleProfileEvent> newObj = (List<VisibleProfileEvent>)obj;

					try
					{
						Cursor = Cursors.WaitCursor;
						List<string> newobjr = new List<string>();
						foreach (VisibleProfileEvent n in newObj)
						{
							if(!newobjr.Contains(n.profile))
								newobjr.Add(n.profile);
						}

						List<VisibleProfileEvent> exitobjlist = new List<VisibleProfileEvent>();
						foreach (VisibleProfileEvent o in fastList.Objects)
						{
							if (newobjr.Contains(o.profile))
							{
								exitobjlist.Add(o);
							}
						}

						fastList.RemoveObjects(exitobjlist);
					}
					finally
					{
						Cursor = Cursors.Default;
					}

					try
					{
						Cursor = Cursors.WaitCursor;

						fastList.AddObjects(newObj);
					}
					finally
					{
						Cursor = Cursors.Default;
					}
				}
				else
				{
					// A single object replaces the last row with the same profile, or is simply
					// appended if none matches.
					VisibleProfileEvent newObj = (VisibleProfileEvent)obj;

					try
					{
						Cursor = Cursors.WaitCursor;
						VisibleProfileEvent exitobj = new VisibleProfileEvent();
						foreach (VisibleProfileEvent o in fastList.Objects)
						{
							if (o.profile == newObj.profile)
							{
								exitobj = o;
							}
						}
						if (!string.IsNullOrEmpty(exitobj.profile))
						{
							fastList.RemoveObject(exitobj);
						}
					}
					finally
					{
						Cursor = Cursors.Default;
					}

					try
					{
						Cursor = Cursors.WaitCursor;

						fastList.AddObject(newObj);
					}
					finally
					{
						Cursor = Cursors.Default;
					}
				}
			}
		}
		public void AddItem(object obj)
		{
			if (this.InvokeRequired)
			{
				AddChangeDelItemInvoker b = new AddChangeDelItemInvoker(AddItem);
				this.Invoke(b, new object[] { obj });
			}
			else
			{
				// No duplicate check is made here, so adding a profile that is already listed
				// gives a second row. The list is sorted after each add.
				if (obj is List<VisibleProfileEvent>)
				{
					List<VisibleProfileEvent> newObj = (List<VisibleProfileEvent>)obj;
					try
					{
						Cursor = Cursors.WaitCursor;

						fastList.AddObjects(newObj);
						fastList.Sort();
					}
					finally
					{
						Cursor = Cursors.Default;
					}
				}
				else
				{
					VisibleProfileEvent newObj = (VisibleProfileEvent)obj;
					try
					{
						Cursor = Cursors.WaitCursor;

						fastList.AddObject(newObj);
						fastList.Sort();

					}
					finally
					{
						Cursor = Cursors.Default;
					}
				}
			}
		}

		private void textBoxFilterData_TextChanged(object sender, EventArgs e)
		{
			TimedFilter(fastList, textBoxFilterData.Text, comboBox16.SelectedIndex);
		}
		/// <summary>
		/// Match kind 0 searches for the text anywhere, 1 matches a prefix and 2 uses a regex.
		/// Empty text or any other index leaves the filter null, which clears both the filtering
		/// and the highlighting.
		/// </summary>
		private void TimedFilter(ObjectListView olv, String txt, int matchKind)
		{
			TextMatchFilter filter = null;
			if (!String.IsNullOrEmpty(txt))
			{
				switch (matchKind)
				{
					case 0: filter = TextMatchFilter.Contains(olv, txt); break;
					case 1: filter = TextMatchFilter.Prefix(olv, txt); break;
					case 2: filter = TextMatchFilter.Regex(olv, txt); break;
				}
			}

			if (filter == null)
				olv.DefaultRenderer = null;
			else
				olv.DefaultRenderer = new HighlightTextRenderer(filter) { };

			// The highlight filter is also pushed into column 0 when that column has its own
			// HighlightTextRenderer.
			HighlightTextRenderer rr = olv.GetColumn(0).Renderer as HighlightTextRenderer;
			if (rr != null)
				rr.Filter = filter;

			Stopwatch sw = new Stopwatch();
			sw.Start();
			olv.ModelFilter = filter;
			sw.Stop();
		}
		/// <summary>
		/// Re-runs the filter with the current text under the newly chosen match kind.
		/// </summary>
		private void comboBox16_SelectedIndexChanged(object sender, EventArgs e)
		{
			textBoxFilterData_TextChanged(null, null);
		}

		private void checkBox20_CheckedChanged(object sender, EventArgs e)
		{
			// Grouping a virtual list needs Vista or later. On older systems only a message is
			// shown and the checkbox state is not applied.
			if (ObjectListView.IsVistaOrLater || ObjectListView.IsWin7OrLater)
			{
				fastList.ShowGroups = checkBox20.Checked;
				fastList.BuildList();
			}
			else
			{
				MessageBox.Show("Sorry. Groups on virtual lists only works on Vista and later", "Info", MessageBoxButtons.OK, MessageBoxIcon.Information);
			}
		}
		private void comboBox10_SelectedIndexChanged(object sender, EventArgs e)
		{
			this.ChangeView(fastList, (ComboBox)sender);
		}
		/// <summary>
		/// Index 3 is Tile. fastList is created with VirtualMode true, so picking Tile here always
		/// shows the message and leaves the view unchanged.
		/// </summary>
		private void ChangeView(ObjectListView listview, ComboBox comboBox)
		{
			if (comboBox.SelectedIndex == 3 && listview.VirtualMode)
			{
				MessageBox.Show("Sorry, Microsoft says that virtual lists can't use Tile view.", "Object List View Demo", MessageBoxButtons.OK, MessageBoxIcon.Information);
				return;
			}
			else
			{
				if (comboBox.SelectedIndex == 3 && listview.CheckBoxes)
				{
					MessageBox.Show("Microsoft says that Tile view can't have checkboxes, so CheckBoxes have been turned off on this list.", "Object List View Demo", MessageBoxButtons.OK, MessageBoxIcon.Information);
					listview.CheckBoxes = false;
				}
			}
			switch (comboBox.SelectedIndex)
			{
				case 0: listview.View = View.SmallIcon; return;
				case 1: listview.View = View.LargeIcon; return;
				case 2: listview.View = View.List; return;
				case 3: listview.View = View.Tile; return;
				case 4: listview.View = View.Details; return;
			}
		}

		internal void SetPerformSet()
		{
			if (!IsLoaded) return;

			string thistype = this.GetType().FullName;
			int i = 0;
			string r = "";
			foreach (OLVColumn c in fastList.AllColumns)
			{
				// Example: a visible column at position 0 with display index 0 and width 170 adds
				// "0=1:0:170;". The position is the column's index in AllColumns.
				r += i.ToString() + "=" + (c.IsVisible ? "1" : "0") + ":" + c.LastDisplayIndex.ToString() + ":" + c.Width.ToString() + ";";
				i++;
			}
			// Stored under the control's full type name, the same key that PerformSet() reads.
			ClientInternal.myUserSettings.StyleColums[thistype] = r;
		}

		private void SaveInitUIStr()
		{
			int i = 0;
			string r = "";
			foreach (OLVColumn c in fastList.AllColumns)
			{
				r += i.ToString() + "=" + (c.IsVisible ? "1" : "0") + ":" + c.LastDisplayIndex.ToString() + ":" + c.Width.ToString() + ";";
				i++;
			}
			_initUi_List = r;

		}
		public void ResetUIToDefault()
		{
			PerformSetList(_initUi_List);
		}
		internal void PerformSet()
		{
			PerformSet(this.GetType().FullName);
		}
		/// <summary>
		/// An empty string changes nothing. An entry without "=" or with a non-numeric index makes
		/// int.Parse or the split throw here, outside the try. Errors for a single column, such as
		/// an index out of range or missing parts, are swallowed, and the other columns are still
		/// applied.
		/// </summary>
		internal void PerformSetList(string p)
		{
			if (p != "")
			{
				string[] m = p.Split(';');
				Dictionary<int, string[]> ms = new Dictionary<int, string[]>();
				foreach (string l in m)
				{
					if (l != "")
					{
						string[] g = l.Split('=');
						ms[int.Parse(g[0])] = g[1].Split(':');
					}
				}
				// A repeated index in the string keeps only its last entry, because the dictionary
				// overwrites it.
				foreach (int i in ms.Keys)
				{
					try
					{
						fastList.AllColumns[i].IsVisible = (ms[i][0] == "1" ? true : false);
						fastList.AllColumns[i].LastDisplayIndex = int.Parse(ms[i][1]);
						fastList.AllColumns[i].Width = int.Parse(ms[i][2]);
					}
					catch { }
				}
				fastList.RebuildColumns();
			}
		}
		internal void PerformSet(string p)
		{
			// Sorting always resets to name ascending. Any saved layout is then applied on top;
			// without one, the current columns stay as they are.
			fastList.PrimarySortColumn = sName;
			fastList.PrimarySortOrder = SortOrder.Ascending;

			if (ClientInternal.myUserSettings.StyleColums.ContainsKey(p))
			{
				PerformSetList(ClientInternal.myUserSettings.StyleColums[p]);
			}
		}
		private void qmb_srcdata_Click(object sender, EventArgs e)
		{
			// Opens one separate source-data window per selected row, titled with the row's
			// profile id.
			if (fastList.SelectedObjects.Count > 0)
			{
				foreach (object o in fastList.SelectedObjects)
				{
					VisibleProfileEvent obj = (VisibleProfileEvent)o;
					frm_srcdata FormSrcData = new frm_srcdata("[PROFILE] " + obj.profile, o, null, true, false);
					FormSrcData.Show(); FormSrcData.Focus();
				}
			}
		}
		private void fastList_CellRightClick(object sender, CellRightClickEventArgs e)
		{
			// An index of -1 means the click was outside a cell, and then no menu is attached. The
			// source-data item is shown only while rows are selected.
			if (e.RowIndex != -1 && e.ColumnIndex != -1)
			{
				if (fastList.SelectedObjects.Count > 0)
				{
					qmb_srcdata.Visible = true;
				}
				else
				{
					qmb_srcdata.Visible = false;
				}

				e.MenuStrip = this.ListStrip;
			}
		}

		/// <summary>
		/// Disposes the designer container, which owns the context menu strip.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null))
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		/// <summary>
		/// The order of AllColumns.Add below fixes the column indices used in the saved layout
		/// strings. Changing that order makes stored layouts apply to the wrong columns.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new Container();
			this.PluginListPanel = new Panel();
			this.comboBox10 = new ComboBox();
			this.checkBox20 = new CheckBox();
			this.label2 = new Label();
			this.comboBox16 = new ComboBox();
			this.label1 = new Label();
			this.textBoxFilterData = new TextBox();
			this.PluginTabsPanel = new Panel();
			this.fastList = new FastObjectListView();
			this.sName = new OLVColumn();
			this.sCon = new OLVColumn();
			this.sLoginAs = new OLVColumn();
			this.sReader = new OLVColumn();
			this.sSerial = new OLVColumn();
			this.sInstance = new OLVColumn();
			this.sReaderId = new OLVColumn();
			this.sInfoName = new OLVColumn();
			this.sGeneration = new OLVColumn();
			this.sInfoNumber = new OLVColumn();
			this.sExpiryDate = new OLVColumn();
			this.sVehicle = new OLVColumn();
			this.sProfileId = new OLVColumn();
			this.ListStrip = new ContextMenuStrip(this.components);
			this.qmb_srcdata = new ToolStripMenuItem();
			this.collapsibleSplitter1 = new CollapsibleSplitter();
			this.PluginListPanel.SuspendLayout();
			this.PluginTabsPanel.SuspendLayout();
			((ISupportInitialize)(this.fastList)).BeginInit();
			this.ListStrip.SuspendLayout();
			this.SuspendLayout();
			// 
			// PluginListPanel
			// 
			this.PluginListPanel.AutoScroll = true;
			this.PluginListPanel.Controls.Add(this.comboBox10);
			this.PluginListPanel.Controls.Add(this.checkBox20);
			this.PluginListPanel.Controls.Add(this.label2);
			this.PluginListPanel.Controls.Add(this.comboBox16);
			this.PluginListPanel.Controls.Add(this.label1);
			this.PluginListPanel.Controls.Add(this.textBoxFilterData);
			this.PluginListPanel.Dock = DockStyle.Top;
			this.PluginListPanel.Location = new Point(0, 0);
			this.PluginListPanel.Margin = new Padding(0);
			this.PluginListPanel.Name = "PluginListPanel";
			this.PluginListPanel.Size = new Size(1207, 30);
			this.PluginListPanel.TabIndex = 3;
			// 
			// comboBox10
			// 
			this.comboBox10.DropDownStyle = ComboBoxStyle.DropDownList;
			this.comboBox10.FlatStyle = FlatStyle.Flat;
			this.comboBox10.FormattingEnabled = true;
			this.comboBox10.Items.AddRange(new object[] {
				T._("Kleine Symbole"),
				T._("Große Symbole"),
				T._("Liste"),
				T._("Tilel"),
				T._("Details")});
			this.comboBox10.Location = new Point(559, 5);
			this.comboBox10.Name = "comboBox10";
			this.comboBox10.Size = new Size(83, 21);
			this.comboBox10.TabIndex = 21;
			this.comboBox10.Visible = false;
			this.comboBox10.SelectedIndexChanged += new EventHandler(this.comboBox10_SelectedIndexChanged);
			// 
			// checkBox20
			// 
			this.checkBox20.FlatStyle = FlatStyle.Flat;
			this.checkBox20.Location = new Point(648, 6);
			this.checkBox20.Name = "checkBox20";
			this.checkBox20.Size = new Size(69, 21);
			this.checkBox20.TabIndex = 22;
			this.checkBox20.Text = "&" + T._("Gruppen");
			this.checkBox20.UseVisualStyleBackColor = true;
			this.checkBox20.Visible = false;
			this.checkBox20.CheckedChanged += new EventHandler(this.checkBox20_CheckedChanged);
			// 
			// label2
			// 
			this.label2.AutoSize = true;
			this.label2.Location = new Point(505, 8);
			this.label2.Name = "label2";
			this.label2.Size = new Size(48, 13);
			this.label2.TabIndex = 25;
			this.label2.Text = T._("Anzeige:");
			this.label2.Visible = false;
			// 
			// comboBox16
			// 
			this.comboBox16.DropDownStyle = ComboBoxStyle.DropDownList;
			this.comboBox16.FlatStyle = FlatStyle.Flat;
			this.comboBox16.FormattingEnabled = true;
			this.comboBox16.Items.AddRange(new object[] {
				T._("Jeder Text (Alles durchsuchen)"),
				T._("Prefix (Fängt an mit)"),
				T._("Regex (Fortgeschrittene Benutzer)")});
			this.comboBox16.Location = new Point(293, 5);
			this.comboBox16.Name = "comboBox16";
			this.comboBox16.Size = new Size(190, 21);
			this.comboBox16.TabIndex = 2;
			this.comboBox16.SelectedIndexChanged += new EventHandler(this.comboBox16_SelectedIndexChanged);
			// 
			// label1
			// 
			this.label1.AutoSize = true;
			this.label1.Location = new Point(3, 8);
			this.label1.Name = "label1";
			this.label1.Size = new Size(32, 13);
			this.label1.TabIndex = 24;
			this.label1.Text = T._("Filter:");
			// 
			// textBoxFilterData
			// 
			this.textBoxFilterData.BorderStyle = BorderStyle.FixedSingle;
			this.textBoxFilterData.Location = new Point(41, 5);
			this.textBoxFilterData.Name = "textBoxFilterData";
			this.textBoxFilterData.Size = new Size(246, 20);
			this.textBoxFilterData.TabIndex = 0;
			this.textBoxFilterData.TextChanged += new EventHandler(this.textBoxFilterData_TextChanged);
			// 
			// PluginTabsPanel
			// 
			this.PluginTabsPanel.AutoScroll = true;
			this.PluginTabsPanel.Controls.Add(this.fastList);
			this.PluginTabsPanel.Dock = DockStyle.Fill;
			this.PluginTabsPanel.Location = new Point(0, 38);
			this.PluginTabsPanel.Name = "PluginTabsPanel";
			this.PluginTabsPanel.Size = new Size(1207, 494);
			this.PluginTabsPanel.TabIndex = 5;
			// 
			// fastList
			// 
			this.fastList.AllColumns.Add(this.sName);
			this.fastList.AllColumns.Add(this.sCon);
			this.fastList.AllColumns.Add(this.sLoginAs);
			this.fastList.AllColumns.Add(this.sVehicle);
			this.fastList.AllColumns.Add(this.sReader);
			this.fastList.AllColumns.Add(this.sSerial);
			this.fastList.AllColumns.Add(this.sInstance);
			this.fastList.AllColumns.Add(this.sReaderId);
			this.fastList.AllColumns.Add(this.sGeneration);
			this.fastList.AllColumns.Add(this.sInfoName);
			this.fastList.AllColumns.Add(this.sInfoNumber);
			this.fastList.AllColumns.Add(this.sExpiryDate);
			this.fastList.AllColumns.Add(this.sProfileId);
			this.fastList.AllowColumnReorder = true;
			this.fastList.AllowDrop = true;
			this.fastList.AlternateRowBackColor = Color.FromArgb(192, 255, 192);
			this.fastList.BackgroundImageTiled = true;
			this.fastList.BorderStyle = BorderStyle.None;
			this.fastList.CellEditEnterChangesRows = true;
			this.fastList.CellEditTabChangesRows = true;
			this.fastList.CheckBoxes = false;
			this.fastList.Columns.AddRange(new ColumnHeader[] {
				this.sName,
				this.sCon,
				this.sLoginAs,
				this.sVehicle,
				this.sReader,
				this.sSerial,
				this.sInstance,
				this.sReaderId,
				this.sGeneration,
				this.sInfoName,
				this.sInfoNumber,
				this.sExpiryDate,
				this.sProfileId});
			this.fastList.Cursor = Cursors.Default;
			this.fastList.Dock = DockStyle.Fill;
			this.fastList.EmptyListMsg = T._("Es wurden leider keine Daten gefunden.");
			this.fastList.FullRowSelect = true;
			this.fastList.GridLines = true;
			this.fastList.HideSelection = false;
			this.fastList.Location = new Point(0, 0);
			this.fastList.Name = "fastList";
			this.fastList.OwnerDraw = true;
			this.fastList.SelectedColumnTint = Color.FromArgb(35, 0, 255, 0);
			this.fastList.ShowCommandMenuOnRightClick = true;
			this.fastList.ShowGroups = false;
			this.fastList.Size = new Size(1207, 494);
			this.fastList.TabIndex = 1;
			this.fastList.UseAlternatingBackColors = true;
			this.fastList.UseCompatibleStateImageBehavior = false;
			this.fastList.UseFiltering = true;
			this.fastList.UseHotItem = true;
			this.fastList.View = View.Details;
			this.fastList.VirtualMode = true;
			this.fastList.CellRightClick += new EventHandler<CellRightClickEventArgs>(this.fastList_CellRightClick);
			// 
			// sName
			// 
			this.sName.AspectName = "name";
			this.sName.Text = T._("Name");
			this.sName.Width = 170;
			// 
			// sLoginAs
			// 
			this.sLoginAs.AspectName = "vloginas";
			this.sLoginAs.Text = T._("Angemeldet als");
			this.sLoginAs.Width = 140;
			// 
			// sCon
			// 
			this.sCon.AspectName = "state";
			this.sCon.Text = "Verbindung";
			this.sCon.Width = 70;
			// 
			// sReader
			// 
			this.sReader.AspectName = "ccreadername";
			this.sReader.Text = "Kartenleser";
			this.sReader.Width = 140;
			// 
			// sSerial
			// 
			this.sSerial.AspectName = "ccreadersn";
			this.sSerial.Text = T._("SN");
			this.sSerial.Width = 140;
			// 
			// sInstance
			// 
			this.sInstance.AspectName = "ccreaderep";
			this.sInstance.Text = T._("Verbunden über");
			this.sInstance.Width = 100;
			// 
			// sInfoName
			// 
			this.sInfoName.AspectName = "ccname";
			this.sInfoName.Text = T._("Unternehmenskarte");
			this.sInfoName.Width = 140;
			// 
			// sGeneration
			// 
			this.sGeneration.AspectName = "ccgen";
			this.sGeneration.Text = T._("Generation");
			this.sGeneration.Width = 25;
			// 
			// sInfoNumber
			// 
			this.sInfoNumber.AspectName = "ccno";
			this.sInfoNumber.Text = T._("Nummer");
			this.sInfoNumber.Width = 140;
			// 
			// sExpiryDate
			// 
			this.sExpiryDate.AspectName = "ccexp";
			this.sExpiryDate.Text = T._("Gültig bis");
			this.sExpiryDate.Width = 70;
			// 
			// sReaderId
			// 
			this.sReaderId.AspectName = "ccreader";
			this.sReaderId.Text = T._("Kartenleser") + " (ID)";
			this.sReaderId.Width = 160;
			// 
			// sProfileId
			// 
			this.sProfileId.AspectName = "profile";
			this.sProfileId.Text = T._("Konfigurationsprofil") + " (ID)";
			this.sProfileId.Width = 160;
			// 
			// sVehicle
			// 
			this.sVehicle.AspectName = "vehname";
			this.sVehicle.Text = T._("Kennzeichen");
			this.sVehicle.Width = 140;
			// 
			// ListStrip
			// 
			this.ListStrip.Items.AddRange(new ToolStripItem[] {
				this.qmb_srcdata});
			this.ListStrip.Name = "ListStrip";
			this.ListStrip.Size = new Size(133, 26);
			// 
			// qmb_srcdata
			// 
			this.qmb_srcdata.Name = "qmb_srcdata";
			this.qmb_srcdata.Size = new Size(132, 22);
			this.qmb_srcdata.Text = T._("Quelldaten");
			this.qmb_srcdata.Click += new EventHandler(this.qmb_srcdata_Click);
			// 
			// collapsibleSplitter1
			// 
			this.collapsibleSplitter1.AnimationDelay = 20;
			this.collapsibleSplitter1.AnimationStep = 20;
			this.collapsibleSplitter1.BorderStyle3D = Border3DStyle.Etched;
			this.collapsibleSplitter1.ControlToHide = this.PluginListPanel;
			this.collapsibleSplitter1.Dock = DockStyle.Top;
			this.collapsibleSplitter1.ExpandParentForm = false;
			this.collapsibleSplitter1.Location = new Point(0, 30);
			this.collapsibleSplitter1.Name = "collapsibleSplitter1";
			this.collapsibleSplitter1.Size = new Size(1207, 8);
			this.collapsibleSplitter1.TabIndex = 3;
			this.collapsibleSplitter1.TabStop = false;
			this.collapsibleSplitter1.UseAnimations = true;
			this.collapsibleSplitter1.VisualStyle = VisualStyles.DoubleDots;
			// 
			// ProfileOverview
			// 
			this.AutoScaleDimensions = new SizeF(6F, 13F);
			this.AutoScaleMode = AutoScaleMode.Font;
			this.Controls.Add(this.PluginTabsPanel);
			this.Controls.Add(this.collapsibleSplitter1);
			this.Controls.Add(this.PluginListPanel);
			this.Name = "ConfigProfiles";
			this.Size = new Size(1207, 532);
			this.PluginListPanel.ResumeLayout(false);
			this.PluginListPanel.PerformLayout();
			this.PluginTabsPanel.ResumeLayout(false);
			((ISupportInitialize)(this.fastList)).EndInit();
			this.ListStrip.ResumeLayout(false);
			this.ResumeLayout(false);
		}
	}
}
