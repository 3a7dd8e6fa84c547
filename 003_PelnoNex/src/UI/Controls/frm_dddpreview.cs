using System.IO;
using System.Windows.Forms;
using System.Xml;
using PelnoNex.Service;

namespace PelnoNex.UI
{
    /// <summary>
    /// Shows a parsed tachograph file: what the upload list knows of it, and the parsed model as a
    /// tree.
    /// </summary>
    public class frm_dddpreview : Form
    {
        private readonly Label header = new Label() { Dock = DockStyle.Top, Height = 48, Padding = new Padding(6) };
        private readonly TreeView tree = new TreeView() { Dock = DockStyle.Fill };

        public frm_dddpreview()
        {
            Icon = Program.DefaultAppIcon;
            Size = new System.Drawing.Size(700, 600);
            Controls.Add(tree);
            Controls.Add(header);
        }

        internal void SetContent(UploadHelperItem item, nav.DDD.Parser.DDDParser parser)
        {
            Text = Program.DSPSERVICE_NAME + " " + T._("Datenanzeige") + " - " + item.File;
            header.Text = item.Type + " " + item.Number + "  " + item.Surname + " " + item.FirstName + " " + item.Name + "\r\n" + item.FirstData.ToString("g") + " - " + item.LastData.ToString("g");
            var xml = new XmlDocument();
            xml.Load(new MemoryStream(parser.GenerateXmlFile()));
            tree.BeginUpdate();
            tree.Nodes.Clear();
            Add(tree.Nodes, xml.DocumentElement);
            tree.EndUpdate();
            tree.ExpandAll();
        }

        private static void Add(TreeNodeCollection nodes, XmlElement element)
        {
            bool leaf = element.ChildNodes.Count == 1 && element.FirstChild is XmlText;
            var node = nodes.Add(leaf ? element.Name + ": " + element.InnerText : element.Name);
            foreach (XmlNode child in element.ChildNodes)
                if (child is XmlElement) Add(node.Nodes, (XmlElement)child);
        }
    }
}
