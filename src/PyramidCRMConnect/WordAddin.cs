using System;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using PyramidCRMConnect.Properties;
using System.Xml;
using System.IO;

namespace PyramidCRMConnect
{
    class WordAddin : OfficeAddin
    {
        private Connect connect;
        private Word.Application wordApplication;

        [DllImport("user32.dll")]
        private static extern IntPtr GetActiveWindow();

        public WordAddin(Connect connect)
        {
            this.connect = connect;
        }

        public void OnConnection(object application)
        {
            wordApplication = (Word.Application)application;
        }

        public void OnDisconnection()
        {
            wordApplication = null;
        }

        public void CopyToPyramidRibbonCallback(Office.IRibbonControl control)
        {
            try
            {
                if (connect.Krut == null)
                {
                    string pyramidFolder = connect.PyramidFolder;
                    if (!Directory.Exists(pyramidFolder))
                    {
                        MessageBox.Show("Pyramidmappen (" + pyramidFolder + ") kan inte hittas.\n\nStart av Pyramid CRM Connect avbryts.", "Pyramid CRM Connect");
                        return;
                    }

                    connect.Krut = new Pyramid.CRMKrut(pyramidFolder);
                }

                if (connect.MakeSureIsLoggedIn())
                {
                    Word.Document document = wordApplication.ActiveDocument;
                    if (!document.Saved || document.Path == "")
                    {   // Spara om o.s.v:
                        Word.Dialog saveAsDLG = wordApplication.Dialogs.Item(Word.constants.wdDialogFileSaveAs);
                        if (saveAsDLG.Show() != -1) return;
                    }

                    // I fillistan:
                    string fileToCopy = Path.Combine(document.Path, document.Name);

                    connect.Krut.CopyDocNoReference(GetActiveWindow(), fileToCopy);
                }
            }
            catch (Exception ex)
            {
                ExceptionBox.Show(ex);
            }
        }

        public void InsertFieldCallback(Office.IRibbonControl control, string selectedId, int selectedIndex)
        {
            try
            {
                Word.Window wordWindow = (Word.Window)control.Context;
                Word.Document document = wordWindow.Document;
                Word.Selection selection = wordWindow.Selection;
                Word.Range range = selection.Range;
                Word.FormFields formFields = document.FormFields;

                string language = new UserSettings().Language;
                string ribbonXml = (language == "sv") ? Resources.WordOrExcel : Resources.WordOrExcel_en;

                XmlDocument doc = new XmlDocument();
                doc.LoadXml(ribbonXml);
                XmlNamespaceManager namespaceManager = new XmlNamespaceManager(doc.NameTable);
                namespaceManager.AddNamespace("ui", doc.DocumentElement.NamespaceURI);

                XmlElement itemNode = (XmlElement)doc.SelectSingleNode(
                    "/ui:customUI/ui:ribbon/ui:tabs/ui:tab[@id='PyramidTab']/ui:group[@id='InsertStandardField']/" +
                    "ui:gallery[@id='" + control.Id + "']/" +
                    "ui:item[@id='" + selectedId + "']", namespaceManager);

                XmlElement galleryNode = (XmlElement)doc.SelectSingleNode(
                    "/ui:customUI/ui:ribbon/ui:tabs/ui:tab[@id='PyramidTab']/ui:group[@id='InsertStandardField']/" +
                    "ui:gallery[@id='" + control.Id + "']", namespaceManager);

                string newid = itemNode.Attributes["id"].Value;

                int newnum = 0;
                for (int i = 1; i <= formFields.Count; i++)
                {
                    if (formFields.Item(i).Name.StartsWith(newid)) newnum++;
                }

                Word.FormField formField = document.FormFields.Add(range, Word.WdFieldType.wdFieldFormTextInput);
                formField.Name = (newnum == 0) ? newid : newid + "_" + newnum;
                formField.Result = itemNode.Attributes["label"].Value + "(" + galleryNode.Attributes["label"].Value + ")";
            }
            catch (Exception ex)
            {
                ExceptionBox.Show(ex);
            }
        }
    }
}
