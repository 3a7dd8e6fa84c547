/*
 * A form that shows an object's data either as a flat table of property paths, values and types,
 * or as XML text in a browser control. GetXStructInfo walks the object's public readable
 * properties by reflection and turns every directly comparable value into an XiSourceItem row for
 * fastList. The richer constructor can also serialize the object, or take raw bytes, and parse the
 * result into XmlSDDoc. The two buttons switch between the table and XML views. The filter box and
 * the mode combo rebuild the list's text filter on every change.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

namespace PelnoNex.UI {
public class frm_srcdata : Form {
    /// <summary>
    /// XmlAv becomes true only after the XML parses, TabAv only when the table got rows, and
    /// XmlDocIsSet makes button1_Click render the HTML once.
    /// </summary>
    bool XmlAv = false;
    bool TabAv = false;
    bool XmlDocIsSet = false;
    System.Xml.XmlDocument XmlSDDoc;
    /// <summary>
    /// The objects on the current recursion path, compared by reference, so a property chain that
    /// leads back to an ancestor stops instead of recursing forever.
    /// </summary>
    private List<object> xsPath = new List<object>();
    private System.ComponentModel.IContainer components = null;
    private nav.listv.FastObjectListView fastList;
    private nav.listv.OLVColumn olvColumn1;
    private nav.listv.OLVColumn olvColumn2;
    private nav.listv.OLVColumn olvColumn3;
    private System.Windows.Forms.WebBrowser xmlwb;
    private System.Windows.Forms.Panel moptpanel;
    private System.Windows.Forms.ComboBox comboBox16;
    private System.Windows.Forms.Label label1;
    private System.Windows.Forms.TextBox textBoxFilterData;
    private System.Windows.Forms.Panel p_fastfilter;
    private System.Windows.Forms.Panel panel1;
    private System.Windows.Forms.Button button1;
    private System.Windows.Forms.Button bFolder;
	/// <summary>
	/// Data must be non-null because GetType is called on it first; this constructor shows only the
	/// table, with both view buttons disabled.
	/// </summary>
	public frm_srcdata(string Titel, object Data) {
		System.Type	objtype = Data.GetType();
		InitializeComponent();

		this.Text = Program.DSPSERVICE_NAME;
		this.Text = this.Text + " " + T._("Quelldaten") + " - ";
        this.Icon = Icon.ExtractAssociatedIcon(System.Reflection.Assembly.GetExecutingAssembly().Location);

		this.Text = this.Text + Titel;

		ListHelper.InitLanguage(fastList);


		this.fastList.Visible = true;
		this.p_fastfilter.Enabled = true;


        
		this.button1.Enabled=false;
        this.bFolder.Enabled = false;



        XSourceItemResults ds =  GetXStructInfo(Data, "");
        try {
            Cursor = Cursors.WaitCursor;
            fastList.AddObjects(ds.Items);
        } finally {
            Cursor = Cursors.Default;
        }
    }

    /// <summary>
    /// Rows are produced depth-first with dotted paths; e.g. Name="A" plus a class-typed Address
    /// with City="B" gives rows "Name" and "Address.City", and a null Address gives one row
    /// "Address" with null value and type.
    /// </summary>
    public XSourceItemResults GetXStructInfo(object objectA, string parentName) {
        XSourceItemResults results = new XSourceItemResults();

        Type objType = null;
        if (objectA != null) {
            // An object already on the path is skipped, but one reached through two separate
            // branches is listed under both paths.
            if (xsPath.Any(o => ReferenceEquals(o, objectA))) {
                return results;
            }
            xsPath.Add(objectA);
            objType = objectA.GetType();
            foreach (var prop in objType.GetProperties(System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.Instance)
                .Where(p => p.CanRead)) {
                string thisPropName = string.IsNullOrEmpty(parentName) ? prop.Name : string.Format("{0}.{1}", parentName, prop.Name);
                object propValue = null;
                try {
                    propValue = prop.GetValue(objectA);
                } catch {
                    continue;
                }
                // Strings implement IComparable, so this test runs before the IEnumerable branch
                // and keeps a string as one value instead of expanding it into characters.
                if (CanDirectlyCompare(prop.PropertyType)) { //If value method returns if we can directly compare the type 
                    results.Items.Add(new XiSourceItem(thisPropName, propValue, prop.PropertyType));
                } else {
                    if (typeof(System.Collections.IEnumerable).IsAssignableFrom(prop.PropertyType)) {
                        if (propValue == null) {
                            // A null collection still gets a row so the property stays visible.
                            results.Items.Add(new XiSourceItem(thisPropName, propValue, prop.PropertyType));
                        } else if (propValue != null) {
                            var casted = ((System.Collections.IEnumerable)propValue).Cast<object>();
                            int count = casted.Count();
                            for (int i = 0; i < count; i++) {
                                var item = casted.ElementAt(i);
                                Type itemType = item != null ? item.GetType() : null;
                               string thisValName = string.Format("{0}[{1}]", thisPropName, i);

                                // Each element recurses under a name such as "Ids[2]"; it
                                // contributes rows only through its own public properties, or one
                                // null row if the element is null.
                                results += GetXStructInfo(item, thisValName);
                            }
                        }
                    } else if (prop.PropertyType.IsClass || prop.PropertyType.IsValueType) {
                        results += GetXStructInfo(prop.GetValue(objectA), thisPropName);
                    }
                }
            }

            // Popping after the children lets sibling properties that share this object still
            // expand it.
            xsPath.RemoveAt(xsPath.Count - 1);
        } else {
            if (objectA != null) {
                objType = objectA.GetType();
            }
            // At the top level parentName is "", so a null root yields one row with an empty name.
            results.Items.Add(new XiSourceItem(parentName, objectA, objType));
        }

        return results;
    }

    private bool CanDirectlyCompare(Type type) {
        return
            typeof(IComparable).IsAssignableFrom(type) ||
            type.IsPrimitive;
    }

    /// <summary>
    /// DataObject may be null; the table is offered only if it produces rows. The XML source is
    /// OptionalXmlDataObject when given, otherwise DataObject.
    /// </summary>
    public frm_srcdata(string Titel, object DataObject = null, object OptionalXmlDataObject = null, bool ObjectToXML = false,  bool ObjectIsXMLBytes = false) {
        
        InitializeComponent();

		ListHelper.InitListSearchFilterSelect(comboBox16);

        this.fastList.EmptyListMsg = T._("Es wurden leider keine Daten gefunden.");
        this.olvColumn1.Text = T._("Name");
        this.olvColumn2.Text = T._("Wert");
        this.olvColumn3.Text = T._("Type");
        this.label1.Text = T._("Filter:");
        this.bFolder.Text = T._("Tabelle");
        this.button1.Text = T._("XML");
        this.Text = Program.DSPSERVICE_NAME;
        this.Text = this.Text + " " + T._("Quelldaten") + " - ";
        this.Icon = Icon.ExtractAssociatedIcon(System.Reflection.Assembly.GetExecutingAssembly().Location);
        this.Text = this.Text + Titel;
        if (DataObject != null) {
            ListHelper.InitLanguage(fastList);
            TabAv = true;
            XSourceItemResults ds = GetXStructInfo(DataObject, "");
            try {
                Cursor = Cursors.WaitCursor;
                fastList.AddObjects(ds.Items);
            } finally {
                Cursor = Cursors.Default;
            }
            if (ds.Items.Count == 0) {
                TabAv = false;
            }
        }
        if ((ObjectToXML | ObjectIsXMLBytes)==true) {
            byte[] XmlData;
            // For raw bytes inv starts true so they go straight to parsing; when serializing, the
            // out argument of Serialisiere decides.
            bool inv = ObjectIsXMLBytes == true ? true : false;
			if(!ObjectIsXMLBytes)
				XmlData = new XMLSerialize().Serialisiere((OptionalXmlDataObject != null ? OptionalXmlDataObject : DataObject), (OptionalXmlDataObject != null ? OptionalXmlDataObject : DataObject).GetType(), out inv);
			else
				XmlData = (byte[])(OptionalXmlDataObject != null ? OptionalXmlDataObject : DataObject);

            // inv is reused as the parse-success flag; an XmlException shows its message and XmlAv
            // stays false.
            if (inv) {
                inv = false;
                this.XmlSDDoc = new System.Xml.XmlDocument();
                System.IO.MemoryStream MS = new System.IO.MemoryStream(XmlData);
                try {
                    XmlSDDoc.Load(MS);
                    inv = true;
                } catch (System.Xml.XmlException excpt) {
                    MessageBox.Show("The XML file is invalid " + excpt.Message);
                    inv = false;
                }

                MS.Close();
                if (inv) {
                    this.XmlAv = true;
                }
            }
        }
        this.button1.Enabled = this.XmlAv;
        this.bFolder.Enabled = this.TabAv;
        // The table view is preferred when it has rows; XML is shown only if it alone is
        // available.
        if (this.TabAv) {
            bFolder_Click(null, null);
        } else {
            if (this.XmlAv) {
                button1_Click(null, null);
            }
        }
    }


    public class XSourceItemResults {
        public XSourceItemResults() {
            Items = new List<XiSourceItem>();
        }
        public List<XiSourceItem> Items { get; set; }

        /// <summary>
        /// Appends the right operand's rows into the left one's list and returns that same
        /// instance, so results += child grows results in place and keeps depth-first order.
        /// </summary>
        public static XSourceItemResults operator +(XSourceItemResults result, XSourceItemResults other) {
            result.Items.AddRange(other.Items);
            return result;
        }
    }

    public class XiSourceItem {
        public XiSourceItem() { }
        public XiSourceItem(string propName, object value, Type type) {
            this.PropertyName = propName;
            this.Value = value;
            this.PropertyType = type;
        }

        public string PropertyName { get; set; }
        public Type PropertyType { get; set; }
        public object Value { get; set; }
        public override string ToString() {
            return
                string.Format("Property: {0} Value: {1} Type: {2}",
                    PropertyName, Value == null ? "null" : Value, PropertyType != null ? PropertyType.FullName : "null");
        }
    }



    /// <summary>
    /// matchKind is the combo index: 1 selects prefix, 2 regex, and 0 or any other value, including
    /// -1 with nothing selected, selects substring matching. Empty text leaves filter null, which
    /// clears the highlight renderer and the row filter.
    /// </summary>
    private void TimedFilter(nav.listv.ObjectListView olv, string txt, int matchKind) {
		nav.listv.TextMatchFilter filter = null;
		if (!String.IsNullOrEmpty(txt)) {
			switch (matchKind) {
			case 0:
				filter = nav.listv.TextMatchFilter.Contains(olv, txt);
				break;
			case 1:
				filter = nav.listv.TextMatchFilter.Prefix(olv, txt);
				break;
			case 2:
				filter = nav.listv.TextMatchFilter.Regex(olv, txt);
				break;
			default:
				filter = nav.listv.TextMatchFilter.Contains(olv, txt);
				break;
			}
		}
		// Setup the filter to actually draw the text
		if (filter == null)
			olv.DefaultRenderer = null;
		else
			olv.DefaultRenderer = new nav.listv.HighlightTextRenderer(filter);

		// Also, we have to prevent our renderer from drawing selected sub items
		nav.listv.HighlightTextRenderer r = olv.GetColumn(0).Renderer as nav.listv.HighlightTextRenderer;
		if (r != null)
			r.Filter = filter;

		// Finally, set the filter which actually selects the matched rows
		System.Diagnostics.Stopwatch sw = new System.Diagnostics.Stopwatch();
		sw.Start();

		olv.ModelFilter = filter;
		sw.Stop();
	}


	private void textBoxFilterData_TextChanged(object sender, EventArgs e) {
		TimedFilter(this.fastList, textBoxFilterData.Text, comboBox16.SelectedIndex);
	}

	private void comboBox16_SelectedIndexChanged(object sender, EventArgs e) {
		// Changing the match mode re-runs the filter with the current text.
		textBoxFilterData_TextChanged(null, null);
	}

	private void button1_Click(object sender, EventArgs e) {
        // Reached only when XmlAv is true, so XmlSDDoc is loaded; the XML is HTML-encoded inside a
        // pre block so tags show as text, and it is rendered only on the first visit.
        if (!this.XmlDocIsSet) {
            this.XmlDocIsSet = true;
            this.xmlwb.DocumentText = "<pre style=\"white-space:pre-wrap\">" + System.Net.WebUtility.HtmlEncode(this.XmlSDDoc.OuterXml) + "</pre>";
        }
        // The text filter acts only on fastList, so it is disabled while the XML view is shown and
        // enabled again by bFolder_Click.
        this.p_fastfilter.Enabled = false;
        this.fastList.Visible = false;
        this.xmlwb.Visible = true;
	}

	private void bFolder_Click(object sender, EventArgs e) {
        this.p_fastfilter.Enabled = true;
        this.fastList.Visible = true;
        this.xmlwb.Visible = false;
    }

    protected override void Dispose(bool disposing) {
        if (disposing && (components != null)) {
            components.Dispose();
        }
        base.Dispose(disposing);
    }

    private void InitializeComponent() {
        this.fastList = new nav.listv.FastObjectListView();
        this.olvColumn1 = new nav.listv.OLVColumn();
        this.olvColumn2 = new nav.listv.OLVColumn();
        this.olvColumn3 = new nav.listv.OLVColumn();
        this.xmlwb = new System.Windows.Forms.WebBrowser();
        this.moptpanel = new System.Windows.Forms.Panel();
        this.comboBox16 = new System.Windows.Forms.ComboBox();
        this.label1 = new System.Windows.Forms.Label();
        this.textBoxFilterData = new System.Windows.Forms.TextBox();
        this.p_fastfilter = new System.Windows.Forms.Panel();
        this.panel1 = new System.Windows.Forms.Panel();
        this.bFolder = new System.Windows.Forms.Button();
        this.button1 = new System.Windows.Forms.Button();
        ((System.ComponentModel.ISupportInitialize)(this.fastList)).BeginInit();
        this.moptpanel.SuspendLayout();
        this.p_fastfilter.SuspendLayout();
        this.panel1.SuspendLayout();
        this.SuspendLayout();
        // 
        // fastList
        // 
        this.fastList.AllColumns.Add(this.olvColumn1);
        this.fastList.AllColumns.Add(this.olvColumn2);
        this.fastList.AllColumns.Add(this.olvColumn3);
        this.fastList.AllowColumnReorder = true;
        this.fastList.AllowDrop = true;
        this.fastList.AlternateRowBackColor = System.Drawing.Color.FromArgb(192, 255, 192);
        this.fastList.BorderStyle = System.Windows.Forms.BorderStyle.None;
        this.fastList.CellEditEnterChangesRows = true;
        this.fastList.CellEditTabChangesRows = true;
        this.fastList.CheckBoxes = false;
        this.fastList.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.olvColumn1,
            this.olvColumn2,
            this.olvColumn3});
        this.fastList.Cursor = System.Windows.Forms.Cursors.Default;
        this.fastList.Dock = System.Windows.Forms.DockStyle.Fill;
        this.fastList.EmptyListMsg = T._("Es wurden leider keine Daten gefunden.");
        this.fastList.FullRowSelect = true;
        this.fastList.GridLines = true;
        this.fastList.HideSelection = false;
        this.fastList.Location = new System.Drawing.Point(0, 35);
        this.fastList.Name = "fastList";
        this.fastList.OwnerDraw = true;
        this.fastList.SelectedColumnTint = System.Drawing.Color.FromArgb(35, 0, 255, 0);
        this.fastList.ShowCommandMenuOnRightClick = true;
        this.fastList.ShowGroups = false;
        this.fastList.Size = new System.Drawing.Size(811, 359);
        this.fastList.TabIndex = 1;
        this.fastList.UseAlternatingBackColors = true;
        this.fastList.UseCompatibleStateImageBehavior = false;
        this.fastList.UseFiltering = true;
        this.fastList.UseHotItem = true;
        this.fastList.View = System.Windows.Forms.View.Details;
        this.fastList.VirtualMode = true;
        // 
        // olvColumn1
        // 
        this.olvColumn1.AspectName = "PropertyName";
        this.olvColumn1.IsEditable = false;
        this.olvColumn1.Text = T._("Name");
        this.olvColumn1.Width = 250;
        // 
        // olvColumn2
        // 
        this.olvColumn2.AspectName = "Value";
        this.olvColumn2.Text = T._("Wert");
        this.olvColumn2.Width = 250;
        // 
        // olvColumn3
        // 
        this.olvColumn3.AspectName = "PropertyType";
        this.olvColumn3.Text = T._("Type");
        this.olvColumn3.Width = 250;
        // 
        // xmlwb
        // 
        this.xmlwb.Dock = System.Windows.Forms.DockStyle.Fill;
        this.xmlwb.Location = new System.Drawing.Point(0, 35);
        this.xmlwb.MinimumSize = new System.Drawing.Size(20, 20);
        this.xmlwb.Name = "xmlwb";
        this.xmlwb.Size = new System.Drawing.Size(811, 359);
        this.xmlwb.TabIndex = 2;
        // 
        // moptpanel
        // 
        this.moptpanel.BackColor = System.Drawing.Color.WhiteSmoke;
        this.moptpanel.Controls.Add(this.panel1);
        this.moptpanel.Controls.Add(this.p_fastfilter);
        this.moptpanel.Dock = System.Windows.Forms.DockStyle.Top;
        this.moptpanel.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F);
        this.moptpanel.Location = new System.Drawing.Point(0, 0);
        this.moptpanel.Name = "moptpanel";
        this.moptpanel.Size = new System.Drawing.Size(811, 35);
        this.moptpanel.TabIndex = 5;
        // 
        // comboBox16
        // 
        this.comboBox16.FormattingEnabled = true;
        this.comboBox16.Items.AddRange(new object[] {
            T._("Jeder Text (Alles durchsuchen)"),
            T._("Prefix (Fängt an mit)"),
            T._("Regex (Fortgeschrittene Benutzer)")});
        this.comboBox16.Location = new System.Drawing.Point(313, 6);
        this.comboBox16.Name = "comboBox16";
        this.comboBox16.Size = new System.Drawing.Size(217, 24);
        this.comboBox16.TabIndex = 27;
        this.comboBox16.SelectedIndexChanged += new System.EventHandler(this.comboBox16_SelectedIndexChanged);
        // 
        // label1
        // 
        this.label1.AutoSize = true;
        this.label1.Location = new System.Drawing.Point(4, 12);
        this.label1.Name = "label1";
        this.label1.Size = new System.Drawing.Size(40, 16);
        this.label1.TabIndex = 30;
        this.label1.Text = T._("Filter:");
        // 
        // textBoxFilterData
        // 
        this.textBoxFilterData.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
        this.textBoxFilterData.Location = new System.Drawing.Point(45, 7);
        this.textBoxFilterData.Name = "textBoxFilterData";
        this.textBoxFilterData.Size = new System.Drawing.Size(262, 22);
        this.textBoxFilterData.TabIndex = 26;
        this.textBoxFilterData.TextChanged += new System.EventHandler(this.textBoxFilterData_TextChanged);
        // 
        // p_fastfilter
        // 
        this.p_fastfilter.Controls.Add(this.textBoxFilterData);
        this.p_fastfilter.Controls.Add(this.comboBox16);
        this.p_fastfilter.Controls.Add(this.label1);
        this.p_fastfilter.Dock = System.Windows.Forms.DockStyle.Left;
        this.p_fastfilter.Location = new System.Drawing.Point(0, 0);
        this.p_fastfilter.Name = "p_fastfilter";
        this.p_fastfilter.Size = new System.Drawing.Size(538, 35);
        this.p_fastfilter.TabIndex = 6;
        // 
        // panel1
        // 
        this.panel1.Controls.Add(this.button1);
        this.panel1.Controls.Add(this.bFolder);
        this.panel1.Dock = System.Windows.Forms.DockStyle.Fill;
        this.panel1.Location = new System.Drawing.Point(538, 0);
        this.panel1.Name = "panel1";
        this.panel1.Size = new System.Drawing.Size(273, 35);
        this.panel1.TabIndex = 7;
        // 
        // bFolder
        // 
        this.bFolder.Anchor = System.Windows.Forms.AnchorStyles.Right;
        this.bFolder.BackColor = System.Drawing.Color.White;
        this.bFolder.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
        this.bFolder.Location = new System.Drawing.Point(195, 4);
        this.bFolder.Name = "bFolder";
        this.bFolder.Size = new System.Drawing.Size(75, 27);
        this.bFolder.TabIndex = 28;
        this.bFolder.Text = T._("Tabelle");
        this.bFolder.UseVisualStyleBackColor = true;
        this.bFolder.Click += new System.EventHandler(this.bFolder_Click);
        // 
        // button1
        // 
        this.button1.Anchor = System.Windows.Forms.AnchorStyles.Right;
        this.button1.BackColor = System.Drawing.Color.White;
        this.button1.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
        this.button1.Location = new System.Drawing.Point(128, 4);
        this.button1.Name = "button1";
        this.button1.Size = new System.Drawing.Size(65, 27);
        this.button1.TabIndex = 29;
        this.button1.Text = T._("XML");
        this.button1.UseVisualStyleBackColor = true;
        this.button1.Click += new System.EventHandler(this.button1_Click);
        // 
        // frm_srcdata
        // 
        this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
        this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
        this.ClientSize = new System.Drawing.Size(811, 394);
        this.Controls.Add(this.xmlwb);
        this.Controls.Add(this.fastList);
        this.Controls.Add(this.moptpanel);
        this.Name = "frm_srcdata";
        this.Text = "frm_srcdata";
        ((System.ComponentModel.ISupportInitialize)(this.fastList)).EndInit();
        this.moptpanel.ResumeLayout(false);
        this.p_fastfilter.ResumeLayout(false);
        this.p_fastfilter.PerformLayout();
        this.panel1.ResumeLayout(false);
        this.ResumeLayout(false);
    }

}

/// <summary>
/// A plain pair of field-name and value strings, both settable after construction.
/// </summary>
internal class XSourceItem {
	public XSourceItem(string FIELD, string VALUE) {
		this.sFIELD = FIELD;
		this.sVALUE = VALUE;
	}


	public string sFIELD
    {
        get; set;
    }

    public string sVALUE
    {
        get; set;
    }




}
}
