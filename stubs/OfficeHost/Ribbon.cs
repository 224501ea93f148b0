// Office:s ribbon för ett fönster (stand-in, inte Office): laddar tilläggets customUI och anropar
// de metoder i Connect som XML:en namnger, med kontrollens id och fönstret som kontext.
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Xml;
using PyramidCRMConnect;

namespace OfficeHost
{
    class Ribbon : Office.IRibbonUI
    {
        readonly Connect connect;
        readonly object context;
        readonly XmlDocument xml = new XmlDocument();
        readonly XmlNamespaceManager ns;

        public Ribbon(Connect connect, string ribbonId, object context)
        {
            this.connect = connect;
            this.context = context;
            string customUI = connect.GetCustomUI(ribbonId);
            if (customUI == "")
            {
                Host.Print("ribbon " + ribbonId + ": none");
                return;
            }
            xml.LoadXml(customUI);
            ns = new XmlNamespaceManager(xml.NameTable);
            ns.AddNamespace("ui", xml.DocumentElement.NamespaceURI);

            var ids = xml.SelectNodes("//ui:*[@onAction or @onChange]/@id", ns).Cast<XmlNode>().Select(n => n.Value);
            var images = xml.SelectNodes("//@image", ns).Cast<XmlNode>().Select(n => n.Value).Distinct()
                .Select(name => name + " " + Describe(Call(xml.DocumentElement.GetAttribute("loadImage"), name)));
            Host.Print("ribbon " + ribbonId + ": " + string.Join(", ", ids) + "; images: " + string.Join(", ", images));
            Call(xml.DocumentElement.GetAttribute("onLoad"), this);
        }

        static string Describe(object image)
        {
            Bitmap bitmap = image as Bitmap;
            return (bitmap == null) ? "missing" : bitmap.Width + "x" + bitmap.Height;
        }

        object Call(string method, params object[] args)
        {
            return typeof(Connect).GetMethod(method).Invoke(connect, args);
        }

        XmlElement Control(string id)
        {
            XmlElement control = (ns == null) ? null : (XmlElement)xml.SelectSingleNode("//ui:*[@id='" + id + "']", ns);
            if (control == null) throw new KeyNotFoundException("no ribbon control " + id);
            return control;
        }

        public void Press(string id, string itemId)
        {
            XmlElement control = Control(id);
            if (control.LocalName == "gallery")
            {
                var items = control.SelectNodes("ui:item/@id", ns).Cast<XmlNode>().Select(n => n.Value).ToList();
                Call(control.GetAttribute("onAction"), new RibbonControl(id, context), itemId, items.IndexOf(itemId));
            }
            else
                Call(control.GetAttribute("onAction"), new RibbonControl(id, context));
        }

        public void Type(string id, string text)
        {
            Call(Control(id).GetAttribute("onChange"), new RibbonControl(id, context), text);
        }

        /// <summary>
        /// Only comboBox controls are re-read in this stub, whereas Office's Invalidate marks every
        /// control of the ribbon so that all their callbacks are called again.
        /// </summary>
        public void Invalidate()
        {
            foreach (XmlNode id in xml.SelectNodes("//ui:comboBox/@id", ns))
                InvalidateControl(id.Value);
        }

        /// <summary>Office reads the control anew: the host prints what it now shows.</summary>
        public void InvalidateControl(string controlID)
        {
            XmlElement control = Control(controlID);
            var shown = new List<string>();
            var ribbonControl = new RibbonControl(controlID, context);
            if (control.HasAttribute("getText"))
                shown.Add("text \"" + Call(control.GetAttribute("getText"), ribbonControl) + "\"");
            if (control.HasAttribute("getItemCount"))
            {
                int count = (int)Call(control.GetAttribute("getItemCount"), ribbonControl);
                shown.Add("items [" + string.Join(", ", Enumerable.Range(0, count)
                    .Select(i => Call(control.GetAttribute("getItemLabel"), ribbonControl, i))) + "]");
            }
            Host.Print("ribbon " + controlID + ": " + string.Join(", ", shown));
        }
    }

    class RibbonControl : Office.IRibbonControl
    {
        public RibbonControl(string id, object context)
        {
            Id = id;
            Context = context;
        }

        public string Id { get; private set; }

        public object Context { get; private set; }

        /// <summary>
        /// Always an empty string in this stub, unlike Office, which gives the value of the
        /// control's tag attribute from the customUI XML.
        /// </summary>
        public string Tag { get { return ""; } }
    }
}
