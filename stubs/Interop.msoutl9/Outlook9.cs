// Stand-in för Outlook 2000:s typbiblioteks-interop (Interop.msoutl9.dll), inte Microsofts egen.
// Bara de medlemmar som Pyramid CRM Connect anropar, som gränssnitt som värdprogrammets
// stand-in (stubs/OfficeHost) implementerar.
namespace Outlook9
{
    using System;
    using Office9;

    public delegate void ApplicationEvents_OptionsPagesAddEventHandler(PropertyPages Pages);

    public delegate void ApplicationEvents_QuitEventHandler();

    public interface ApplicationEvents_Event
    {
        event ApplicationEvents_OptionsPagesAddEventHandler OptionsPagesAdd;

        event ApplicationEvents_QuitEventHandler Quit;
    }

    public interface Application : ApplicationEvents_Event
    {
        string Version { get; }

        Explorers Explorers { get; }

        Inspectors Inspectors { get; }

        NameSpace Session { get; }

        Explorer ActiveExplorer();

        Inspector ActiveInspector();
    }

    /// <summary>
    /// Outlook numbers olFolderSentMail 5; here it is the only member and so has the value 0.
    /// </summary>
    public enum OlDefaultFolders
    {
        olFolderSentMail
    }

    public interface NameSpace
    {
        MAPIFolder GetDefaultFolder(OlDefaultFolders FolderType);
    }

    public interface MAPIFolder
    {
        string EntryID { get; }

        Application Application { get; }

        Items Items { get; }
    }

    public delegate void ItemsEvents_ItemAddEventHandler(object Item);

    /// <summary>
    /// Items has only ItemAdd here; Outlook's Items also enumerates the folder's items and raises
    /// ItemChange and ItemRemove.
    /// </summary>
    public interface Items
    {
        event ItemsEvents_ItemAddEventHandler ItemAdd;
    }

    public delegate void ExplorersEvents_NewExplorerEventHandler(Explorer Explorer);

    public interface Explorers
    {
        int Count { get; }

        Explorer Item(object Index);

        event ExplorersEvents_NewExplorerEventHandler NewExplorer;
    }

    public delegate void ExplorerEvents_ActivateEventHandler();

    public interface ExplorerEvents_Event
    {
        event ExplorerEvents_ActivateEventHandler Activate;
    }

    public interface Explorer : ExplorerEvents_Event
    {
        CommandBars CommandBars { get; }

        Selection Selection { get; }
    }

    public interface Selection
    {
        int Count { get; }

        object Item(object Index);
    }

    public delegate void InspectorsEvents_NewInspectorEventHandler(Inspector Inspector);

    public interface Inspectors
    {
        event InspectorsEvents_NewInspectorEventHandler NewInspector;
    }

    public interface _Inspector
    {
        object CurrentItem { get; }

        Application Application { get; }

        CommandBars CommandBars { get; }
    }

    public interface Inspector : _Inspector
    {
    }

    public enum OlImportance
    {
        olImportanceLow,
        olImportanceNormal,
        olImportanceHigh
    }

    public interface MailItem
    {
        object MAPIOBJECT { get; }

        object Parent { get; }

        NameSpace Session { get; }

        string EntryID { get; }

        string Subject { get; }

        string HTMLBody { get; }

        Recipients Recipients { get; }

        bool DeleteAfterSubmit { get; set; }

        bool Sent { get; }

        void Save();

        void Send();

        void Delete();
    }

    public interface Recipients
    {
        Recipient Add(string Name);
    }

    public interface Recipient
    {
        int Type { get; set; }

        bool Resolve();
    }

    public interface ContactItem
    {
        object MAPIOBJECT { get; }
    }

    public interface TaskItem
    {
        string EntryID { get; }

        string Subject { get; }

        string Body { get; }

        OlImportance Importance { get; }

        DateTime StartDate { get; }
    }

    public interface AppointmentItem
    {
        string EntryID { get; }

        string Subject { get; }

        string Body { get; }

        OlImportance Importance { get; }

        string Location { get; }

        bool AllDayEvent { get; }

        DateTime Start { get; }

        DateTime End { get; }
    }

    /// <summary>
    /// NoteItem has no members here, unlike Outlook's note item, which has Body, Color and other
    /// properties.
    /// </summary>
    public interface NoteItem
    {
    }

    public interface PropertyPages
    {
        void Add(object Page, string Title);
    }

    public interface PropertyPage
    {
        void Apply();

        bool Dirty { get; }

        void GetPageInfo(ref string HelpFile, ref int HelpContext);
    }

    public interface PropertyPageSite
    {
        void OnStatusChange();
    }
}
