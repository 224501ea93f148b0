// Stand-in för Office 2000:s typbiblioteks-interop (Interop.mso9.dll), inte Microsofts egen.
// Bara de medlemmar som Pyramid CRM Connect anropar, som gränssnitt som värdprogrammets
// stand-in (stubs/OfficeHost) implementerar.
namespace Office9
{
    public interface CommandBars
    {
        int Count { get; }

        CommandBar this[object Index] { get; }

        CommandBar ActiveMenuBar { get; }

        CommandBar Add(object Name, object Position, object MenuBar, object Temporary);
    }

    public interface CommandBar
    {
        string Name { get; }

        bool Visible { get; set; }

        CommandBarControls Controls { get; }

        void Delete();
    }

    public interface CommandBarControls
    {
        int Count { get; }

        CommandBarControl this[object Index] { get; }

        CommandBarControl Add(object Type, object Id, object Parameter, object Before, object Temporary);
    }

    public interface CommandBarControl
    {
        string Caption { get; set; }

        void Delete(object Temporary);
    }

    public interface CommandBarPopup : CommandBarControl
    {
        CommandBarControls Controls { get; }
    }

    public interface _CommandBarButton : CommandBarControl
    {
        MsoButtonStyle Style { get; set; }
    }

    public delegate void _CommandBarButtonEvents_ClickEventHandler(CommandBarButton Ctrl, ref bool CancelDefault);

    public interface _CommandBarButtonEvents_Event
    {
        event _CommandBarButtonEvents_ClickEventHandler Click;
    }

    public interface CommandBarButton : _CommandBarButton, _CommandBarButtonEvents_Event
    {
    }

    /// <summary>
    /// These enums hold only the members used, numbered from 0 by position, whereas Office numbers
    /// msoControlButton 1, msoControlPopup 10, msoBarTop 1 and msoButtonCaption 2.
    /// </summary>
    public enum MsoControlType
    {
        msoControlButton,
        msoControlPopup
    }

    public enum MsoBarPosition
    {
        msoBarTop
    }

    public enum MsoButtonStyle
    {
        msoButtonCaption
    }

    public interface LanguageSettings
    {
    }
}
