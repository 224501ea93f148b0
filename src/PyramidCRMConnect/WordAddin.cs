/*
 * Handles the add-in's Word ribbon actions: copying the active document to Pyramid and inserting
 * standard fields as text form fields. OnConnection stores the Word application that the copy
 * callback uses, and OnDisconnection drops it. StandardField looks up field ids and labels in the
 * ribbon XML resource for the user's language.
 */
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
                if (connect.MakeSureIsStartedAndLoggedIn())
                {
                    Word.Document document = wordApplication.ActiveDocument;
                    // A document with unsaved changes, or with no path because it was never saved,
                    // first goes through Save As, so that there is a file on disk to copy.
                    if (!document.Saved || document.Path == "")
                    {   // Spara om o.s.v:
                        Word.Dialog saveAsDLG = wordApplication.Dialogs.Item(Word.constants.wdDialogFileSaveAs);
                        // Word's dialog Show returns -1 when the user confirms. Any other result,
                        // such as a cancel, returns without copying.
                        if (saveAsDLG.Show() != -1) return;
                    }

                    // I fillistan:
                    string fileToCopy = Path.Combine(document.Path, document.Name);

                    // The handle of this thread's active window is passed as the parent window.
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

                string text;
                string newid = StandardField(control.Id, selectedId, out text);

                int newnum = 0;
                // Word collections are 1-based. Every existing field whose name starts with the
                // new id is counted, so fields Phone and Phone_1 give newnum 2 and the new field
                // is named Phone_2.
                for (int i = 1; i <= formFields.Count; i++)
                {
                    if (formFields.Item(i).Name.StartsWith(newid)) newnum++;
                }

                Word.FormField formField = document.FormFields.Add(range, Word.WdFieldType.wdFieldFormTextInput);
                formField.Name = (newnum == 0) ? newid : newid + "_" + newnum;
                formField.Result = text;
            }
            catch (Exception ex)
            {
                ExceptionBox.Show(ex);
            }
        }

        /// <summary>
        /// Letar upp standardfältet i ribbonen WordOrExcel. Ger fältets id och dess text "fält(galleri)".
        /// </summary>
        internal static string StandardField(string galleryId, string itemId, out string text)
        {
            string language = new UserSettings().Language;
            // Any language other than "sv" uses the English ribbon XML.
            string ribbonXml = (language == "sv") ? Resources.WordOrExcel : Resources.WordOrExcel_en;

            XmlDocument doc = new XmlDocument();
            doc.LoadXml(ribbonXml);
            XmlNamespaceManager namespaceManager = new XmlNamespaceManager(doc.NameTable);
            // XPath needs a prefix to match namespaced elements, so ui is bound to whatever
            // namespace the root element has.
            namespaceManager.AddNamespace("ui", doc.DocumentElement.NamespaceURI);

            XmlElement itemNode = (XmlElement)doc.SelectSingleNode(
                "/ui:customUI/ui:ribbon/ui:tabs/ui:tab[@id='PyramidTab']/ui:group[@id='InsertStandardField']/" +
                "ui:gallery[@id='" + galleryId + "']/" +
                "ui:item[@id='" + itemId + "']", namespaceManager);

            XmlElement galleryNode = (XmlElement)doc.SelectSingleNode(
                "/ui:customUI/ui:ribbon/ui:tabs/ui:tab[@id='PyramidTab']/ui:group[@id='InsertStandardField']/" +
                "ui:gallery[@id='" + galleryId + "']", namespaceManager);

            // If either node is not found, the lookup gives null and this line throws, and the
            // exception reaches the caller's catch. For example, item label Name in gallery
            // Customer gives the text "Name(Customer)". The returned id equals itemId, because the
            // XPath matched on it.
            text = itemNode.Attributes["label"].Value + "(" + galleryNode.Attributes["label"].Value + ")";
            return itemNode.Attributes["id"].Value;
        }
    }
}
