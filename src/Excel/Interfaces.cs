/*
 * Declares the part of the Excel object model the add-in calls through late-bound IDispatch. From
 * Application it reaches the active cell, the active workbook, the workbook names, the built-in
 * dialogs and the language settings. Each member carries the DispId that Excel dispatches on, so
 * calls are resolved by that number and not by position in the declaration.
 */
namespace Excel
{
    using System;
    using System.Runtime.InteropServices;

    [ComImport]
    [InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    [Guid("000208D5-0000-0000-C000-000000000046")]
    internal interface Application
    {
        [DispId(305)]
        Range ActiveCell { get; }

        [DispId(308)]
        Workbook ActiveWorkbook { get; }

        [DispId(442)]
        Names Names { get; }

        [DispId(761)]
        Dialogs Dialogs { get; }

        [DispId(1801)]
        Office9.LanguageSettings LanguageSettings { get; }
    }

    [ComImport]
    [InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    [Guid("0002087A-0000-0000-C000-000000000046")]
    internal interface Dialog
    {
        /// <summary>
        /// Shows the dialog and returns the int result that Excel reports for it.
        /// </summary>
        [DispId(496)]
        int Show();

        string Name { get; set; }
    }

    [ComImport]
    [Guid("00020879-0000-0000-C000-000000000046")]
    [InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    internal interface Dialogs
    {
        /// <summary>
        /// Dispatch ID 0 is the default member, so this indexer maps to the collection's default
        /// lookup by dialog number.
        /// </summary>
        [DispId(0)]
        Dialog this[int index] { get; }
    }

    [InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    [Guid("000208B8-0000-0000-C000-000000000046")]
    [ComImport]
    internal interface Names
    {
        /// <summary>
        /// All eleven arguments are typed object, which matches a dispatch method whose arguments
        /// are variants.
        /// </summary>
        [DispId(181)]
        object Add(object Name, object RefersTo, object Visible, object MacroType, object ShortcutKey, object Category, object NameLocal, object RefersToLocal, object CategoryLocal, object RefersToR1C1, object RefersToR1C1Local);
    }

    [InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    [Guid("00020846-0000-0000-C000-000000000046")]
    [ComImport]
    internal interface Range
    {
        /// <summary>
        /// Only the setter is declared, so a value can be written to the range here but not read
        /// back.
        /// </summary>
        [DispId(6)]
        object Value { set; }
    }

    [InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    [Guid("000208DA-0000-0000-C000-000000000046")]
    [ComImport]
    internal interface Workbook
    {
        [DispId(110)]
        string Name { get; }

        [DispId(289)]
        string FullName { get; }

        [DispId(291)]
        string Path { get; }

        [DispId(298)]
        bool Saved { get; set; }

        [DispId(283)]
        void Save();
    }
}
