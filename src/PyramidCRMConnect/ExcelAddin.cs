/*
 * Connects the add-in's Excel ribbon buttons to Excel through the application object stored at
 * connection. One callback makes sure the active workbook is saved and then copies its file to
 * Pyramid; the other names the active cell after a standard field and writes the field's text
 * there. OnConnection must run before either callback, because both read the stored application.
 * After OnDisconnection that reference is null, and the resulting exception is caught like any
 * other and shown in ExceptionBox instead of reaching Excel.
 */
using System;
using System.Reflection;
using System.Runtime.InteropServices;

namespace PyramidCRMConnect
{
    class ExcelAddin : OfficeAddin
    {
        /// <summary>
        /// Index of Excel's built-in Save As dialog in the Dialogs collection.
        /// </summary>
        private const int xlDialogSaveAs = 5;

        private Connect connect;
        private Excel.Application excelApplication;

        /// <summary>
        /// Handle of the active window attached to the calling thread, handed to CopyDocNoReference
        /// with the file name.
        /// </summary>
        [DllImport("user32.dll")]
        private static extern IntPtr GetActiveWindow();

        public ExcelAddin(Connect connect)
        {
            this.connect = connect;
        }

        public void OnConnection(object application)
        {
            excelApplication = (Excel.Application)application;
        }

        public void OnDisconnection()
        {
            excelApplication = null;
        }

        public void CopyToPyramidRibbonCallback(Office.IRibbonControl control)
        {
            try
            {
                if (connect.MakeSureIsStartedAndLoggedIn())
                {
                    Excel.Workbook workbook = excelApplication.ActiveWorkbook;
                    // A workbook with unsaved changes, or one never saved (empty Path), has no
                    // current file on disk to copy, so Save As is shown first.
                    if (!workbook.Saved || workbook.Path == "")
                    {   // Spara om o.s.v:
                        Excel.Dialog saveAsDLG = excelApplication.Dialogs[xlDialogSaveAs];
                        // Show gives -1 only when the user saved; any other value, such as 0 for
                        // Cancel, ends the copy silently.
                        if (saveAsDLG.Show() != -1) return;
                    }

                    // FullName is read after Save As, so it holds the path the user just chose.
                    connect.Krut.CopyDocNoReference(GetActiveWindow(), workbook.FullName);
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
                string text;
                // The field name and its text come from WordAddin.StandardField, so Excel offers
                // the same standard fields as Word.
                string id = WordAddin.StandardField(control.Id, selectedId, out text);
                ExcelInsertField(id, text);
            }
            catch (Exception ex)
            {
                ExceptionBox.Show(ex);
            }
        }

        /// <summary>
        /// Namnger den aktiva cellen med fältnamnet och skriver texten i den.
        /// </summary>
        public void ExcelInsertField(string fieldName, string text)
        {
            Excel.Range cell = excelApplication.ActiveCell;
            object missing = Missing.Value;
            // Only Name and RefersTo are given; the nine other optional arguments are
            // Missing.Value, so Excel uses its defaults.
            excelApplication.Names.Add(fieldName, cell, missing, missing, missing, missing, missing, missing, missing, missing, missing);
            cell.Value = text;
        }
    }
}
