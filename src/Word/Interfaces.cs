using System;
using System.Runtime.InteropServices;

namespace Word
{
    // -------------------------------------------------------------------------
    // Window
    // -------------------------------------------------------------------------
    /// <summary>
    /// Represents a window.
    /// </summary>
    [ComImport]
    [Guid("00020962-0000-0000-C000-000000000046")]
    [InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    internal interface Window
    {
        /// <summary>
        /// Calls go through IDispatch by the DispId on each member, so these numbers must match
        /// Word's; the order of members here does not matter.
        /// </summary>
        [DispId(2)]
        Document Document { get; }

        [DispId(4)]
        Selection Selection { get; }
    }

    // -------------------------------------------------------------------------
    // Application
    // -------------------------------------------------------------------------
    /// <summary>
    /// Represents the entire Word application.
    /// </summary>
    [ComImport]
    [Guid("00020970-0000-0000-C000-000000000046")]
    [InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    internal interface Application
    {
        [DispId(3)]
        Document ActiveDocument { get; }

        [DispId(19)]
        Dialogs Dialogs { get; }
    }

    // -------------------------------------------------------------------------
    // Document
    // -------------------------------------------------------------------------
    /// <summary>
    /// Represents a document.
    /// </summary>
    [ComImport]
    [Guid("0002096B-0000-0000-C000-000000000046")]
    [InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    internal interface Document
    {
        [DispId(0)]
        string Name { get; }

        [DispId(3)]
        string Path { get; }

        [DispId(21)]
        FormFields FormFields { get; }

        /// <summary>
        /// Setting Saved to true marks the document as unchanged, so Word will not ask to save it
        /// on close.
        /// </summary>
        [DispId(40)]
        bool Saved { get; set; }
    }

    // -------------------------------------------------------------------------
    // Selection
    // -------------------------------------------------------------------------
    /// <summary>
    /// Represents the current selection in the document window.
    /// </summary>
    [ComImport]
    [Guid("00020975-0000-0000-C000-000000000046")]
    [InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    internal interface Selection
    {
        /// <summary>
        /// Range declares no members: it is only fetched here and handed back to FormFields.Add.
        /// </summary>
        [DispId(400)]
        Range Range { get; }
    }

    // -------------------------------------------------------------------------
    // Dialog
    // -------------------------------------------------------------------------
    /// <summary>
    /// Represents a built-in Word dialog box.
    /// </summary>
    [ComImport]
    [Guid("000209B8-0000-0000-C000-000000000046")]
    [InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    internal interface Dialog
    {
        /// <summary>
        /// Show returns the button that closed the dialog (in Word, -1 for OK and 0 for Cancel).
        /// </summary>
        [DispId(336)]
        int Show();

        string Name
        {
            get;
            set;
        }
    }

    // -------------------------------------------------------------------------
    // FormField
    // -------------------------------------------------------------------------
    /// <summary>
    /// Represents a form field.
    /// </summary>
    [ComImport]
    [Guid("00020928-0000-0000-C000-000000000046")]
    [InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    internal interface FormField
    {
        [DispId(2)]
        string Name { get; set; }

        [DispId(10)]
        string Result { get; set; }
    }

    // -------------------------------------------------------------------------
    // FormFields
    // -------------------------------------------------------------------------
    /// <summary>
    /// Represents the collection of all form fields in a document.
    /// </summary>
    [ComImport]
    [Guid("00020929-0000-0000-C000-000000000046")]
    [InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    internal interface FormFields
    {
        [DispId(1)]
        int Count { get; }

        /// <summary>
        /// The index is marshalled as a VARIANT, so either a position or a field name can be passed
        /// as object.
        /// </summary>
        [DispId(0)]
            FormField Item([MarshalAs(UnmanagedType.Struct)] object index);

         /// <summary>
         /// The type crosses as its int value, so WdFieldType must hold Word's own number.
         /// </summary>
         [DispId(101)]
        FormField Add(Range range, WdFieldType type);
    }

    // -------------------------------------------------------------------------
    // Range
    // -------------------------------------------------------------------------
    /// <summary>
    /// Represents a contiguous area in a document.
    /// </summary>
    [ComImport]
    [Guid("0002095E-0000-0000-C000-000000000046")]
    [InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    internal interface Range
    {
    }

    /// <summary>
    /// Field types (only the form text field is used).
    /// </summary>
    internal enum WdFieldType
    {
        /// <summary>
        /// Only the numeric value reaches Word, so it must stay equal to Word's value for a form
        /// text field.
        /// </summary>
        wdFieldFormTextInput = 70
    }

    /// <summary>
    /// Built-in dialog numbers (only Save As is used).
    /// </summary>
    internal static class constants
    {
        /// <summary>
        /// A plain int rather than an enum because Dialogs.Item takes an int.
        /// </summary>
        public const int wdDialogFileSaveAs = 84;
    }

    // -------------------------------------------------------------------------
    // Dialogs
    // -------------------------------------------------------------------------
    /// <summary>
    /// Represents the collection of built-in Word dialog boxes.
    /// </summary>
    [ComImport]
    [Guid("00020910-0000-0000-C000-000000000046")]
    [InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    internal interface Dialogs
    {
        /// <summary>
        /// DispId 0 makes Item the default member, the one used to index the collection by a dialog
        /// number such as wdDialogFileSaveAs.
        /// </summary>
        [DispId(0)]
            Dialog Item(int index);
    }
}
