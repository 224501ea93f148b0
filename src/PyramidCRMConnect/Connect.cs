/*
 * Acts as the COM-visible entry point that an Office host loads, and picks a host-specific add-in
 * object from the application type passed to OnConnection. Outlook gets an OutlookAddin plus an
 * immediately created CRMKrut, while Word and Excel get their own add-in and create CRMKrut later
 * through MakeSureIsStartedAndLoggedIn. GetCustomUI chooses ribbon XML per ribbon ID and user
 * language, and the button callbacks are forwarded to the active add-in. A user-defined-field
 * feature keeps the current text and data number from two combo boxes and remembers earlier
 * entries for their drop-down lists. Most callbacks catch their own exceptions and show them in
 * ExceptionBox, and many end with forced garbage collection.
 */
using System;
using System.Runtime.InteropServices;
using System.Windows.Forms;

using Extensibility;
using Microsoft.Win32;
using PyramidCRMConnect.Properties;

namespace PyramidCRMConnect
{
    /// <summary>
    /// The fixed GUID is also the CLSID under which PyramidFolder reads its registry value, so
    /// changing it changes where that setting is looked up.
    /// </summary>
    [
        Guid("C900A6BB-C9E8-4986-8DD7-D473E2BCF24D"),
        ComVisible(true)
    ]

    public class Connect : IDTExtensibility2, Office.IRibbonExtensibility
    {
        /// <summary>
        /// Host-specific add-in chosen in OnConnection; it stays null if OnConnection fails before
        /// assigning it, and the dispatching callbacks then end in their catch blocks.
        /// </summary>
        private OfficeAddin addin;

        /// <summary>
        /// Set by the host through OnLoad; InsertOwnFieldCallback uses it to invalidate the combo
        /// boxes so their lists are read again.
        /// </summary>
        private Office.IRibbonUI ribbon;

        /// <summary>
        /// Created in OnConnection for Outlook and on demand for Word and Excel; null until then
        /// and again after OnDisconnection.
        /// </summary>
        internal Pyramid.CRMKrut Krut;

        internal string PyramidFolder
        {
            get
            {
                // The "B" format gives the braced GUID form used in the CLSID key path.
                string pyramidFolderRegKey = "HKEY_CLASSES_ROOT\\CLSID\\" + typeof(Connect).GUID.ToString("B") + "\\InProcServer32";
                // A missing key makes Registry.GetValue return null, which Convert.ToString turns
                // into an empty string; a missing value yields the empty default.
                return Convert.ToString(Registry.GetValue(pyramidFolderRegKey, "PyramidFolder", ""));
            }
        }

        /// <summary>
        /// Text shown in the FieldText combo and written as the inserted field's content; it holds
        /// a default caption until the user edits it.
        /// </summary>
        private string ownFieldCurrentText = "Eget fält";

        /// <summary>
        /// Data number typed in the FieldDataNbr combo; while it is empty, InsertOwnFieldCallback
        /// refuses to insert.
        /// </summary>
        private string ownFieldCurrentDataNbr = "";

        /// <summary>
        /// Earlier used texts offered as drop-down items; grown only by successful inserts, without
        /// duplicates, and kept only for the lifetime of this instance.
        /// </summary>
        private System.Collections.Generic.List<string> ownFieldTexts = new System.Collections.Generic.List<string>();

        /// <summary>
        /// Earlier used data numbers, stored as typed (with any D or # prefix), for the
        /// FieldDataNbr drop-down.
        /// </summary>
        private System.Collections.Generic.List<string> ownFieldDataNbrs = new System.Collections.Generic.List<string>();

        public Connect()
        {
            try
            {
                // Enables themed controls for the WinForms dialogs this add-in opens; a failure
                // here is only reported.
                Application.EnableVisualStyles();
            }

            catch (Exception ex)
            {
                ExceptionBox.Show(ex);
            }
        }


        #region IDTExtensibility2

        /// <summary>
        /// When the Pyramid folder is missing, Outlook aborts with a message, but Word and Excel
        /// continue and meet the check later in MakeSureIsStartedAndLoggedIn. When it exists,
        /// UpdateManager first tries to replace this assembly, its symbols and two interop
        /// assemblies in the install folder.
        /// </summary>
        public void OnConnection(Object application, Extensibility.ext_ConnectMode connectMode, Object addInInst, ref Array custom)
        {
            try
            {
                var pyramidFolder = PyramidFolder;

                if (!System.IO.Directory.Exists(pyramidFolder))
                {
                    if (application is Outlook9.Application)
                    {
                        MessageBox.Show("Pyramidmappen (" + pyramidFolder + ") kan inte hittas.\n\nStart av Pyramid CRM Connect avbryts.", "Pyramid CRM Connect");
                        return;
                    }
                }
                else
                {
                    bool liveUpgraded = false; // Halvkass variabel för att kolla om senaste uppdateringen lyckades med någon filuppdatering
                    var um = new UpdateManager();
                    // CodeBase is a URI, so Uri.LocalPath is used to get a file-system path from
                    // which the install folder and base name are derived.
                    var codeBase = new Uri(this.GetType().Assembly.CodeBase);
                    um.InstallFolder = System.IO.Path.GetDirectoryName(codeBase.LocalPath);
                    um.TryToRemoveOldTmpFiles();
                    // Base name of this assembly, so the .dll and .pdb updates follow whatever the
                    // assembly is called.
                    var thisFnameNoExt = System.IO.Path.GetFileNameWithoutExtension(codeBase.LocalPath);

                    // The non-short-circuit |= means all four updates are attempted even after one
                    // has returned true.
                    liveUpgraded |= um.TryToUpdateSingleFile(thisFnameNoExt + ".dll");
                    liveUpgraded |= um.TryToUpdateSingleFile(thisFnameNoExt + ".pdb");
                    liveUpgraded |= um.TryToUpdateSingleFile("Interop.mso9.dll");
                    liveUpgraded |= um.TryToUpdateSingleFile("Interop.msoutl9.dll");
                }

                // Instantiera vald version av addin.
                if (application is Outlook9.Application)
                {
                    // Outlook creates CRMKrut at once; reaching here for Outlook means the folder
                    // exists, since a missing folder returned earlier.
                    this.Krut = new Pyramid.CRMKrut(pyramidFolder);
                    addin = new OutlookAddin(this);
                }
                else if (application is Word.Application) addin = new WordAddin(this); 
                else if (application is Excel.Application) addin = new ExcelAddin(this); 
                else throw new Exception("Okänd värdapplikation");

                // Utför skräddarsydda delar av OnConnection.
                addin.OnConnection(application);
            }

            catch (Exception ex)
            {
                // Errors, including the unknown-host exception, are shown rather than rethrown, so
                // the host keeps running with addin possibly unset.
                ExceptionBox.Show(ex);
            }

            finally
            {
                // The first collection queues unreachable objects such as COM wrappers for
                // finalization, the wait lets those finalizers run, and the second collection
                // reclaims what they freed.
                GC.Collect();
                GC.WaitForPendingFinalizers();
                GC.Collect();
            }
        }

        /// <summary>
        /// Lets the add-in clean up first, logs out only when a session is active, and drops Krut
        /// so a later MakeSureIsStartedAndLoggedIn would create a new one.
        /// </summary>
        public void OnDisconnection(Extensibility.ext_DisconnectMode disconnectMode, ref Array custom)
        {
            try
            {
                if (addin != null) addin.OnDisconnection();
                if (Krut != null && Krut.IsLoggedIn) Krut.Logout();
                Krut = null;
            }

            catch (Exception ex)
            {
                ExceptionBox.Show(ex);
            }

            finally
            {
                GC.Collect();
                GC.WaitForPendingFinalizers();
                GC.Collect();
            }

        }

        /// <summary>
        /// The remaining IDTExtensibility2 events need no action.
        /// </summary>
        public void OnAddInsUpdate(ref Array custom)
        {
        }

        public void OnStartupComplete(ref Array custom)
        {
        }

        public void OnBeginShutdown(ref Array custom)
        {
        }

        /// <summary>
        /// Requires Krut to be non-null, which Outlook has after OnConnection and Word or Excel get
        /// through MakeSureIsStartedAndLoggedIn. Login options come from fresh UserSettings on each
        /// call, and the result rechecks IsLoggedIn, so a login that does not succeed returns
        /// false.
        /// </summary>
        internal bool MakeSureIsLoggedIn()
        {
            if (!Krut.IsLoggedIn)
            {
                UserSettings userSettings = new UserSettings();
                bool remember = userSettings.RememberPassword;
                bool hideLogin = userSettings.HideLogin;
                Krut.Login(remember, hideLogin, userSettings.Language);
            }
            return Krut.IsLoggedIn;
        }

        /// <summary>
        /// Word och Excel startar Pyramid först när det behövs.
        /// </summary>
        internal bool MakeSureIsStartedAndLoggedIn()
        {
            // Krut is created only once; later calls go straight to the login check. A missing
            // folder returns false without creating it, so the next call checks the folder again.
            if (Krut == null)
            {
                string pyramidFolder = PyramidFolder;
                if (!System.IO.Directory.Exists(pyramidFolder))
                {
                    MessageBox.Show("Pyramidmappen (" + pyramidFolder + ") kan inte hittas.\n\nStart av Pyramid CRM Connect avbryts.", "Pyramid CRM Connect");
                    return false;
                }

                Krut = new Pyramid.CRMKrut(pyramidFolder);
            }

            return MakeSureIsLoggedIn();
        }
        #endregion

        #region Office.IRibbonExtensibility
        public void OnLoad(Office.IRibbonUI ribbon)
        {
            // Kept for InvalidateControl calls when the combo box lists change.
            this.ribbon = ribbon;
        }

        public string GetCustomUI(string ribbonID)
        {
            try
            {
                // Language is read on each call; only "sv" selects the Swedish XML, and any other
                // value selects the English one.
                string language = new UserSettings().Language;

                switch (ribbonID)
                {
                    case "Microsoft.Outlook.Mail.Compose":
                        return (language == "sv") ? Resources.MailComposeRibbon : Resources.MailComposeRibbon_en;
                    case "Microsoft.Outlook.Mail.Read":
                        return (language == "sv")? Resources.MailReadRibbon: Resources.MailReadRibbon_en;
                    case "Microsoft.Outlook.Appointment":
                        return (language == "sv") ? Resources.AppointmentRibbon : Resources.AppointmentRibbon_en;
                    case "Microsoft.Outlook.Contact":
                        // Contact ribbons and unknown IDs get an empty string, so no markup is
                        // supplied for them; Word documents and Excel workbooks share one ribbon.
                        return "";
                    case "Microsoft.Outlook.Task":
                        return (language == "sv") ? Resources.TaskRibbon : Resources.TaskRibbon_en;
                    case "Microsoft.Word.Document":
                    case "Microsoft.Excel.Workbook":
                        return (language == "sv") ? Resources.WordOrExcel : Resources.WordOrExcel_en;
                    default:
                        return "";
                }
            }

            catch (Exception e)
            {
                ExceptionBox.Show(e);
                return "";
            }
        }

        public object LoadImage(string imageName)
        {
            // Maps image names used in the ribbon XML to resources; unknown names give null.
            switch (imageName)
            {
                case "Copy":
                    return Resources.Copy_32; 
                case "Pick":
                    return Resources.Pick; 
                default:
                    return null; 
            }


        }
        #endregion

        #region Ribbonmetoder.
        //
        // Ribbonmetoder i Connect.cs.
        //
        public void CopyToPyramidRibbonCallback(Office.IRibbonControl control)
        {
            try
            {
                // Dispatch goes by runtime type because each add-in class has its own
                // CopyToPyramidRibbonCallback; a null addin falls through to the exception.
                if (addin is OutlookAddin) ((OutlookAddin)addin).CopyToPyramidRibbonCallback(control);
                else if (addin is WordAddin) ((WordAddin)addin).CopyToPyramidRibbonCallback(control);
                else if (addin is ExcelAddin) ((ExcelAddin)addin).CopyToPyramidRibbonCallback(control);
                else throw new Exception("Okänt/inget objekt i addin.");
            }

            catch (Exception e)
            {
                ExceptionBox.Show(e);
            }

            finally
            {
                GC.Collect();
                GC.WaitForPendingFinalizers();
                GC.Collect();
            }
        }

        public void InfoLauncherCallback(Office.IRibbonControl control)
        {
            try
            {
                // Shows product, version and company with the configured Pyramid folder and the
                // path of the loaded assembly.
                string title = AssemblyInformation.AssemblyProduct;
                string text = string.Format("Version {0}", AssemblyInformation.AssemblyVersion) + '\n' +
                    AssemblyInformation.AssemblyCompany + '\n' + 
                    PyramidFolder + '\n' + 
                    GetType().Assembly.Location;
                MessageBox.Show(text, title);
            }

            catch (Exception e)
            {
                ExceptionBox.Show(e);
            }
        }

        public void InsertFieldCallback(Office.IRibbonControl control, string selectedId, int selectedIndex)
        {
            try
            {
                // Only the Word and Excel add-ins handle field insertion; in Outlook this reaches
                // the exception.
                if (addin is WordAddin) ((WordAddin)addin).InsertFieldCallback(control, selectedId, selectedIndex);
                else if (addin is ExcelAddin) ((ExcelAddin)addin).InsertFieldCallback(control, selectedId, selectedIndex);
                else throw new Exception("Okänt/inget objekt i addin.");
            }

            catch (Exception e)
            {
                ExceptionBox.Show(e);
            }

            finally
            {
                GC.Collect();
                GC.WaitForPendingFinalizers();
                GC.Collect();
            }
        }

        /// <summary>
        /// These Pick callbacks and SendAndCopyRibbonCallback cast straight to OutlookAddin, so
        /// they assume the Outlook host.
        /// </summary>
        public void PickContactRibbonCallback(Office.IRibbonControl control)
        {
            try
            {
                ((OutlookAddin)addin).PickContactRibbonCallback(control);
            }

            catch (Exception e)
            {
                ExceptionBox.Show(e);
            }

            finally
            {
                GC.Collect();
                GC.WaitForPendingFinalizers();
                GC.Collect();
            }
        }

        public void PickCustomerRibbonCallback(Office.IRibbonControl control)
        {
            try
            {
                ((OutlookAddin)addin).PickCustomerRibbonCallback(control);
            }

            catch (Exception e)
            {
                ExceptionBox.Show(e);
            }

            finally
            {
                GC.Collect();
                GC.WaitForPendingFinalizers();
                GC.Collect();
            }
        }

        public void PickStaffRibbonCallback(Office.IRibbonControl control)
        {
            try
            {
                ((OutlookAddin)addin).PickStaffRibbonCallback(control);
            }

            catch (Exception e)
            {
                ExceptionBox.Show(e);
            }

            finally
            {
                GC.Collect();
                GC.WaitForPendingFinalizers();
                GC.Collect();
            }
        }

        public void SendAndCopyRibbonCallback(Office.IRibbonControl control) // Lägg mail i väntmapp och kopiera sedan till Pyramid.
        {
            try
            {
                ((OutlookAddin)addin).SendAndCopyRibbonCallback(control);
            }

            catch (Exception e)
            {
                ExceptionBox.Show(e);
            }

            finally
            {
                GC.Collect();
                GC.WaitForPendingFinalizers();
                GC.Collect();
            }
        }
        //
        // Ribbonmetoder för användardefinierat fält.
        //
        public string GetFieldText(Office.IRibbonControl control)
        {
            // Returns the stored text so the FieldText combo keeps what the user typed after it is
            // invalidated.
            return ownFieldCurrentText;
        }

        public void OwnFieldComboChange(Office.IRibbonControl control, string text)
        {
            try
            {
                // One handler serves both combos, told apart by control Id; text is stored as
                // typed and only validated in InsertOwnFieldCallback.
                switch (control.Id)
                {
                    case "FieldText":
                        ownFieldCurrentText = text;
                        break;
                    case "FieldDataNbr":
                        ownFieldCurrentDataNbr = text;
                        break;
                    default:
                        throw new Exception("Oväntat kontroll-id: " + control.Id);
                }
            }

            catch (Exception e)
            {
                ExceptionBox.Show(e);
            }

            finally
            {
                GC.Collect();
                GC.WaitForPendingFinalizers();
                GC.Collect();
            }
        }

        public int GetItemCount(Office.IRibbonControl control)
        {
            try
            {
                // The host calls GetItemCount and then GetItemLabel for indexes 0 to count minus 1
                // to fill each drop-down.
                switch (control.Id)
                {
                    case "FieldText":
                        return ownFieldTexts.Count;
                    case "FieldDataNbr":
                        return ownFieldDataNbrs.Count;
                    default:
                        throw new Exception("Oväntat kontroll-id: " + control.Id);
                }
            }

            catch (Exception e)
            {
                ExceptionBox.Show(e);
                return 0;
            }
        }

        public string GetItemLabel(Office.IRibbonControl control, int index)
        {
            try
            {
                switch (control.Id)
                {
                    case "FieldText":
                        // An out-of-range index throws, is caught below, and yields an empty
                        // label.
                        return ownFieldTexts[index];
                    case "FieldDataNbr":
                        return ownFieldDataNbrs[index];
                    default:
                        throw new Exception("Oväntat kontroll-id: " + control.Id);
                }
            }

            catch (Exception e)
            {
                ExceptionBox.Show(e);
                return "";
            }
        }

        /// <summary>
        /// Validates the data number, inserts a named field in Word or Excel, then remembers the
        /// text and number for the drop-downs.
        /// </summary>
        public void InsertOwnFieldCallback(Office.IRibbonControl control)
        {
            try
            {
                string fieldNameString = ownFieldCurrentDataNbr;
                if (fieldNameString == "")
                {
                    System.Windows.Forms.MessageBox.Show("Ange ett datanummer.", "Pyramid CRM Connect");
                    return;
                }

                // A leading D or # is dropped only when something follows, so "D123" and "#123"
                // become "123", while a lone "D" stays and fails the digit check.
                if (fieldNameString.Length > 1 && (fieldNameString.StartsWith("D") || fieldNameString.StartsWith("#"))) fieldNameString = fieldNameString.Substring(1);

                foreach (char c in fieldNameString)
                    if (!Char.IsDigit(c))
                    {
                        System.Windows.Forms.MessageBox.Show(ownFieldCurrentDataNbr + " är inte ett giltigt datanummer.", "Pyramid CRM Connect");
                        return;
                    }

                if (addin is WordAddin)
                {
                    // The ribbon passes the Word window as control.Context, and the field is
                    // inserted at its current selection.
                    Word.Window window = (Word.Window)control.Context;
                    Word.Document doc = window.Document;
                    Word.Selection selection = window.Selection;
                    Word.Range range = selection.Range;

                    Word.FormFields formFields = doc.FormFields;

                    fieldNameString = "D" + fieldNameString;
                    int c = 0;
                    // Counts existing form fields whose names start with the D-prefixed number to
                    // build a unique name: with D12 and D12_1 present, c is 2 and the new field
                    // becomes D12_2; with none, it is D12.
                    for (int i = 1; i <= formFields.Count; ++i) if (formFields.Item(i).Name.StartsWith(fieldNameString)) ++c;
                    Word.FormField formField = doc.FormFields.Add(range, Word.WdFieldType.wdFieldFormTextInput);
                    formField.Name = (c == 0) ? fieldNameString : fieldNameString + "_" + c;
                    formField.Result = ownFieldCurrentText;
                }
                else if (addin is ExcelAddin)
                {
                    // Excel uses the D_ prefix, and naming is left to ExcelInsertField.
                    fieldNameString = "D_" + fieldNameString;
                    ((ExcelAddin)addin).ExcelInsertField(fieldNameString, ownFieldCurrentText);
                }
                else throw new Exception("Okänd addinklass.");

                // Text and number are remembered only after a successful insert; Contains keeps
                // the lists free of duplicates, and invalidation makes the host call GetItemCount
                // and GetItemLabel again.
                if (!ownFieldTexts.Contains(ownFieldCurrentText))
                {
                    ownFieldTexts.Add(ownFieldCurrentText);
                    ribbon.InvalidateControl("FieldText");
                }

                if (!ownFieldDataNbrs.Contains(ownFieldCurrentDataNbr))
                {
                    ownFieldDataNbrs.Add(ownFieldCurrentDataNbr);
                    ribbon.InvalidateControl("FieldDataNbr");
                }
            }

            catch (Exception e)
            {
                ExceptionBox.Show(e);
            }

            finally
            {
                GC.Collect();
                GC.WaitForPendingFinalizers();
                GC.Collect();
            }
        }
        #endregion
    }
}
