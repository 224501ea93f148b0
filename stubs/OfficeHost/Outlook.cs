// Outlook för Pyramid CRM Connect (stand-in, inte Microsofts): programmet, utforskare och inspektorer,
// mappar och objekt, mottagare, verktygsrader och dialogen Alternativ, med de medlemmar som tillägget anropar.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Windows.Forms;
using Outlook9;
using PyramidCRMConnect;

namespace OfficeHost
{
    class OutlookApp : Outlook9.Application, Explorers, Inspectors, NameSpace, PropertyPages
    {
        readonly Connect connect;
        readonly string version;
        readonly List<ExplorerWindow> explorers = new List<ExplorerWindow>();
        readonly List<Control> optionPages = new List<Control>();
        readonly Folder inbox, drafts, sentItems;
        ExplorerWindow activeExplorer;
        InspectorWindow activeInspector;
        int inspectorCount, entryCount;

        public OutlookApp(Connect connect, string version)
        {
            this.connect = connect;
            this.version = version;
            inbox = new Folder(this, "Inbox");
            drafts = new Folder(this, "Drafts");
            sentItems = new Folder(this, "Sent Items");
            explorers.Add(activeExplorer = new ExplorerWindow(1));
        }

        public string Version { get { return version; } }

        /// <summary>Outlook 2007 and later answer this; the add-in asks for it by name. This Outlook trusts the add-in.</summary>
        public bool IsTrusted { get { return true; } }

        public Explorers Explorers { get { return this; } }

        public Inspectors Inspectors { get { return this; } }

        public NameSpace Session { get { return this; } }

        public Explorer ActiveExplorer()
        {
            return activeExplorer;
        }

        public Inspector ActiveInspector()
        {
            return activeInspector;
        }

        public event ApplicationEvents_OptionsPagesAddEventHandler OptionsPagesAdd;

        public event ApplicationEvents_QuitEventHandler Quit;

        public event ExplorersEvents_NewExplorerEventHandler NewExplorer;

        public event InspectorsEvents_NewInspectorEventHandler NewInspector;

        public int Count { get { return explorers.Count; } }

        public Explorer Item(object Index)
        {
            return explorers[(int)Index - 1];
        }

        /// <summary>
        /// Ignores FolderType and always gives Sent Items, unlike Outlook, which returns the folder
        /// asked for.
        /// </summary>
        public MAPIFolder GetDefaultFolder(OlDefaultFolders FolderType)
        {
            return sentItems;
        }

        /// <summary>
        /// Page must be a Control; a ProgID string, which Outlook also accepts, throws
        /// InvalidCastException here.
        /// </summary>
        public void Add(object Page, string Title)
        {
            optionPages.Add((Control)Page);
            Host.Print("options page " + Title);
        }

        internal Ribbon InspectorRibbon
        {
            get { return (activeInspector == null) ? null : activeInspector.Ribbon; }
        }

        internal void ShowExplorer()
        {
            Host.Print("explorer " + explorers.Count + " (window " + activeExplorer.GetWindow() + ")");
            activeExplorer.RaiseActivate();
        }

        internal void RaiseQuit()
        {
            if (Quit != null) Quit();
        }

        /// <summary>A mail was sent: its inspector closes and, unless it is to be deleted, it lands in Sent Items.</summary>
        internal void Sent(Mail mail)
        {
            if (activeInspector != null && activeInspector.CurrentItem == mail) activeInspector = null;
            if (!mail.DeleteAfterSubmit) sentItems.AddItem(mail);
        }

        internal bool Execute(string command, string rest, string[] fields)
        {
            // Entry IDs are E followed by one more than the number of items selected so far, e.g.
            // E3 after two selections. Only Select raises the count, so compose leaves it
            // unchanged. Outlook's entry IDs are long identifier strings instead.
            string entryID = "E" + (entryCount + 1);
            switch (command)
            {
                case "task":
                    Select(new TaskEntry(entryID, fields), command + " " + entryID);
                    break;
                case "appointment":
                    Select(new AppointmentEntry(entryID, fields), command + " " + entryID);
                    break;
                case "mail":
                    Select(new Mail(this, entryID, inbox, rest, true), command + " " + entryID);
                    break;
                case "contact":
                    Select(new ContactEntry(), command + " " + entryID);
                    break;
                case "note":
                    Select(new NoteEntry(), command + " " + entryID);
                    break;
                case "open":
                    Open(activeExplorer.Selected.Single());
                    break;
                case "compose":
                    Open(new Mail(this, entryID, drafts, rest, false));
                    break;
                case "send":
                    ((Mail)activeInspector.CurrentItem).Send();
                    break;
                case "close":
                    activeInspector = null;
                    break;
                case "explorer":
                    explorers.Add(activeExplorer = new ExplorerWindow(explorers.Count + 1));
                    if (NewExplorer != null) NewExplorer(activeExplorer);
                    ShowExplorer();
                    break;
                case "click":
                    ActiveBars().Click(rest);
                    break;
                case "bars":
                    ActiveBars().Print();
                    break;
                case "options":
                    ShowOptions();
                    break;
                case "set":
                    SetOption(rest);
                    break;
                case "apply":
                    foreach (PropertyPage page in optionPages)
                    {
                        Host.Print("dirty: " + page.Dirty);
                        if (page.Dirty) page.Apply();
                    }
                    break;
                default:
                    return false;
            }
            return true;
        }

        Bars ActiveBars()
        {
            return (activeInspector != null) ? activeInspector.Bars : activeExplorer.Bars;
        }

        void Select(object item, string name)
        {
            entryCount++;
            activeExplorer.Selected.Clear();
            activeExplorer.Selected.Add(item);
            Host.Print(name + " selected");
        }

        void Open(object item)
        {
            activeInspector = new InspectorWindow(this, ++inspectorCount, item);
            Host.Print("inspector " + inspectorCount + " (window " + activeInspector.GetWindow() + ")");
            if (NewInspector != null) NewInspector(activeInspector);

            // Från Outlook 2007 visar inspektorn tilläggets ribbon för sin sorts objekt.
            string ribbonID = (item is Mail) ? (((Mail)item).Sent ? "Microsoft.Outlook.Mail.Read" : "Microsoft.Outlook.Mail.Compose")
                : (item is TaskEntry) ? "Microsoft.Outlook.Task" : (item is AppointmentEntry) ? "Microsoft.Outlook.Appointment"
                : (item is ContactEntry) ? "Microsoft.Outlook.Contact" : null;
            if (new Version(version).Major >= 12 && ribbonID != null)
                activeInspector.Ribbon = new Ribbon(connect, ribbonID, activeInspector);
        }

        void ShowOptions()
        {
            optionPages.Clear();
            if (OptionsPagesAdd != null) OptionsPagesAdd(this);
            foreach (Control page in optionPages)
            {
                var form = new Form { Text = "Options" };
                form.Controls.Add(page);
                form.Show();
                foreach (Control c in page.Controls.Cast<Control>().OrderBy(c => c.Top).ThenBy(c => c.Left))
                {
                    CheckBox check = c as CheckBox;
                    RadioButton radio = c as RadioButton;
                    ComboBox combo = c as ComboBox;
                    Host.Print((check != null) ? (check.Checked ? "[x] " : "[ ] ") + c.Text
                        : (radio != null) ? (radio.Checked ? "(o) " : "( ) ") + c.Text
                        : (combo != null) ? "[" + combo.Text + " v] " + string.Join("/", combo.Items.Cast<object>())
                        : c.Text);
                }
            }
        }

        /// <summary>The user ticks a check box, picks a radio button or a combo box item on the Options pages.</summary>
        void SetOption(string text)
        {
            foreach (Control c in optionPages.SelectMany(p => p.Controls.Cast<Control>()))
            {
                CheckBox check = c as CheckBox;
                RadioButton radio = c as RadioButton;
                ComboBox combo = c as ComboBox;
                try
                {
                    if (check != null && check.Text.Trim() == text) check.Checked = !check.Checked;
                    else if (radio != null && radio.Text.Trim() == text) radio.Checked = true;
                    else if (combo != null && combo.Items.Contains(text)) combo.SelectedItem = text;
                    else continue;
                }
                catch (Exception e)
                {
                    Host.Print("the page's status callback failed: " + e.Message);
                }
                return;
            }
            Host.Print("no option " + text);
        }
    }

    class ExplorerWindow : Explorer, IOleWindow
    {
        readonly int number;

        public ExplorerWindow(int number)
        {
            this.number = number;
        }

        public readonly Bars Bars = new Bars();

        public readonly SelectionList Selected = new SelectionList();

        public Office9.CommandBars CommandBars { get { return Bars; } }

        public Selection Selection { get { return Selected; } }

        public event ExplorerEvents_ActivateEventHandler Activate;

        internal void RaiseActivate()
        {
            if (Activate != null) Activate();
        }

        /// <summary>
        /// The handle is 256 plus the explorer's number, e.g. 257 for the first, not a window that
        /// exists; Outlook returns the explorer's real window handle.
        /// </summary>
        public IntPtr GetWindow()
        {
            return (IntPtr)(256 + number);
        }

        public void ContextSensitiveHelp(bool fEnterMode)
        {
        }
    }

    class SelectionList : List<object>, Selection
    {
        public object Item(object Index)
        {
            return this[(int)Index - 1];
        }
    }

    class InspectorWindow : Inspector, IOleWindow
    {
        readonly OutlookApp application;
        readonly int number;

        public InspectorWindow(OutlookApp application, int number, object item)
        {
            this.application = application;
            this.number = number;
            CurrentItem = item;
        }

        public readonly Bars Bars = new Bars();

        internal Ribbon Ribbon;

        public object CurrentItem { get; private set; }

        public Outlook9.Application Application { get { return application; } }

        public Office9.CommandBars CommandBars { get { return Bars; } }

        /// <summary>
        /// 512 plus the inspector's number, e.g. 513 for the first; like an explorer's, it is not a
        /// real window handle.
        /// </summary>
        public IntPtr GetWindow()
        {
            return (IntPtr)(512 + number);
        }

        public void ContextSensitiveHelp(bool fEnterMode)
        {
        }
    }

    class Folder : MAPIFolder, Items
    {
        readonly OutlookApp application;

        public Folder(OutlookApp application, string name)
        {
            this.application = application;
            // EntryID is the folder's name, e.g. Sent Items, whereas Outlook's is an opaque
            // identifier string.
            EntryID = name;
        }

        public string EntryID { get; private set; }

        public Outlook9.Application Application { get { return application; } }

        public Items Items { get { return this; } }

        public event ItemsEvents_ItemAddEventHandler ItemAdd;

        internal void AddItem(object item)
        {
            Host.Print("moved to " + EntryID);
            if (ItemAdd != null) ItemAdd(item);
        }
    }

    /// <summary>mail SUBJECT (received, in the Inbox) or compose SUBJECT (new, in Drafts). It has no MAPI object here.</summary>
    class Mail : MailItem, Recipients
    {
        readonly OutlookApp application;
        readonly List<Person> recipients = new List<Person>();
        Folder folder;

        public Mail(OutlookApp application, string entryID, Folder folder, string subject, bool sent)
        {
            this.application = application;
            this.folder = folder;
            EntryID = entryID;
            Subject = subject;
            Sent = sent;
        }

        public object MAPIOBJECT { get { return null; } }

        public object Parent { get { return folder; } }

        public NameSpace Session { get { return application; } }

        public string EntryID { get; private set; }

        public string Subject { get; private set; }

        /// <summary>
        /// Always empty, unlike Outlook, which returns the mail's HTML body.
        /// </summary>
        public string HTMLBody { get { return ""; } }

        public Recipients Recipients { get { return this; } }

        public bool DeleteAfterSubmit { get; set; }

        public bool Sent { get; private set; }

        /// <summary>
        /// Does nothing here, whereas Outlook stores the item.
        /// </summary>
        public void Save()
        {
        }

        public void Send()
        {
            if (recipients.Count == 0) throw new InvalidOperationException("There must be at least one name in the To, Cc or Bcc box.");
            Sent = true;
            Host.Print("mail \"" + Subject + "\" sent");
            application.Sent(this);
        }

        /// <summary>
        /// Only prints: the mail stays in its folder and no ItemAdd fires, while Outlook moves a
        /// deleted item to Deleted Items.
        /// </summary>
        public void Delete()
        {
            Host.Print("mail \"" + Subject + "\" deleted");
        }

        public Recipient Add(string Name)
        {
            var recipient = new Person(Name);
            recipients.Add(recipient);
            return recipient;
        }
    }

    class Person : Recipient
    {
        readonly string address;

        public Person(string address)
        {
            this.address = address;
            Type = 1;
        }

        public int Type { get; set; }

        /// <summary>
        /// Always succeeds without looking the address up, unlike Outlook, which returns false for
        /// a name it cannot resolve. A Type outside 1 to 3 throws IndexOutOfRangeException here.
        /// </summary>
        public bool Resolve()
        {
            Host.Print(new[] { "To", "Cc", "Bcc" }[Type - 1] + ": " + address + " (resolved)");
            return true;
        }
    }

    /// <summary>task SUBJECT | BODY | high|normal|low | START DATE or none</summary>
    class TaskEntry : TaskItem
    {
        public TaskEntry(string entryID, string[] fields)
        {
            EntryID = entryID;
            Subject = fields[0];
            Body = fields.ElementAtOrDefault(1) ?? "";
            Importance = Parse.Importance(fields.ElementAtOrDefault(2));
            string start = fields.ElementAtOrDefault(3) ?? "none";
            StartDate = (start == "none") ? new DateTime(4501, 1, 1) : Parse.Time(start); // Outlooks "inget datum".
        }

        public string EntryID { get; private set; }

        public string Subject { get; private set; }

        public string Body { get; private set; }

        public OlImportance Importance { get; private set; }

        public DateTime StartDate { get; private set; }
    }

    /// <summary>appointment SUBJECT | LOCATION | START | END [| allday]</summary>
    class AppointmentEntry : AppointmentItem
    {
        public AppointmentEntry(string entryID, string[] fields)
        {
            EntryID = entryID;
            Subject = fields[0];
            Location = fields[1];
            Start = Parse.Time(fields[2]);
            End = Parse.Time(fields[3]);
            AllDayEvent = fields.ElementAtOrDefault(4) == "allday";
            Body = "";
            Importance = OlImportance.olImportanceNormal;
        }

        public string EntryID { get; private set; }

        public string Subject { get; private set; }

        public string Body { get; private set; }

        public OlImportance Importance { get; private set; }

        public string Location { get; private set; }

        public bool AllDayEvent { get; private set; }

        public DateTime Start { get; private set; }

        public DateTime End { get; private set; }
    }

    /// <summary>contact: a contact with no MAPI object here.</summary>
    class ContactEntry : ContactItem
    {
        public object MAPIOBJECT { get { return null; } }
    }

    class NoteEntry : NoteItem
    {
    }

    static class Parse
    {
        public static DateTime Time(string text)
        {
            return DateTime.Parse(text, CultureInfo.InvariantCulture);
        }

        public static OlImportance Importance(string text)
        {
            return (text == "high") ? OlImportance.olImportanceHigh : (text == "low") ? OlImportance.olImportanceLow : OlImportance.olImportanceNormal;
        }
    }
}
