/*
 * Declares the MAPI and OLE interfaces and structures used to open address book entries, read
 * recipient tables, modify recipients, copy and submit messages, and commit storage. The
 * interfaces are IUnknown-based, so the runtime calls each method by its position in the
 * declaration. Every native method is therefore listed in vtable order, and the ones declared
 * without parameters only hold their slot. None of the methods is marked PreserveSig, so a failing
 * HRESULT becomes an exception, and a declared return value stands for the native method's last
 * out parameter.
 */
namespace MAPI
{
    using System;
    using System.Runtime.InteropServices;

    [Guid("00020309-0000-0000-C000-000000000046")]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    [ComImport]
    internal interface IAddrBook
    {
        void GetLastError();
        void SaveChanges();
        void GetProps();
        void GetPropList();
        void OpenProperty();
        void SetProps();
        void DeleteProps();
        void CopyTo();
        void CopyProps();
        void GetNamesFromIDs();
        /// <summary>
        /// Returns the tag array that the native call writes to its last out parameter, as a raw
        /// pointer to memory allocated by MAPI.
        /// </summary>
        unsafe SPropTagArray* GetIDsFromNames(uint cPropNames, MAPINAMEID** lppPropNames, uint ulFlags);
        [return: MarshalAs(UnmanagedType.Interface)]
        object OpenEntry(uint cbEntryID, IntPtr lpEntryID, IntPtr lpInterface, uint ulFlags, out uint lpulObjType);
    }

    [Guid("00020303-0000-0000-C000-000000000046")]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    [ComImport]
    internal interface IMAPIProp
    {
        void GetLastError();
        void SaveChanges();
        void GetProps();
        void GetPropList();
        [return: MarshalAs(UnmanagedType.Interface)]
        object OpenProperty(Mapi32.PR ulPropTag, [MarshalAs(UnmanagedType.LPStruct)] Guid lpiid, uint ulInterfaceOptions, uint ulFlags);
        void SetProps();
        void DeleteProps();
        void CopyTo();
        void CopyProps();
        void GetNamesFromIDs();
        unsafe SPropTagArray* GetIDsFromNames(uint cPropNames, MAPINAMEID** lppPropNames, uint ulFlags);
    }

    [Guid("00020300-0000-0000-C000-000000000046")]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    [ComImport]
    internal interface IMAPISession
    {
        IntPtr GetLastError();
        IntPtr GetMsgStoresTable();
        IntPtr OpenMsgStore();
        /// <summary>
        /// The address book comes back through the native call's last out parameter.
        /// </summary>
        IAddrBook OpenAddressBook(IntPtr Handle, IntPtr StandardInterface, int Flags);
        IntPtr OpenProfileSection();
        IntPtr GetStatusTable();
        IntPtr OpenEntry();
        IntPtr CompareEntryIDs();
        IntPtr Advise();
        IntPtr Unadvise();
        IntPtr MessageOptions();
        IntPtr QueryDefaultMessageOpt();
        IntPtr EnumAdrTypes();
        IntPtr QueryIdentity();
        int Logoff(int zero1, int zero2, int zero3);
        IntPtr SetDefaultStore();
        IntPtr AdminServices();
        IntPtr ShowForm();
        IntPtr PrepareForm();
    }

    [Guid("00020301-0000-0000-C000-000000000046")]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    [ComImport]
    internal interface IMAPITable
    {
        void GetLastError();
        void Advise();
        void Unadvise();
        void GetStatus();
        void SetColumns();
        void QueryColumns();
        void GetRowCount();
        void SeekRow();
        void SeekRowApprox();
        void QueryPosition();
        void FindRow();
        void Restrict();
        void CreateBookmark();
        void FreeBookmark();
        void SortTable();
        void QuerySortOrder();
        /// <summary>
        /// lRowCount is the most rows to read. The returned row set is the native out parameter,
        /// allocated by MAPI.
        /// </summary>
        unsafe SRowSet* QueryRows(int lRowCount, uint ulFlags);
        void Abort();
        void ExpandRow();
        void CollapseRow();
        void WaitForCompletion();
        void GetCollapsedState();
        void SetCollapsedState();
    }

    [Guid("0000000B-0000-0000-C000-000000000046")]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    [ComImport]
    internal interface IStorage
    {
        void CreateStream();
        void OpenStream();
        void CreateStorage();
        void OpenStorage();
        void CopyTo();
        void MoveElementTo();
        void Commit(Ole32.STGC grfCommitFlags);
        void Revert();
        void EnumElements();
        void DestroyElement();
        void RenameElement();
        void SetElementTime();
        void SetClass();
        void SetStateBits();
        void Stat();
    }

    [Guid("00000002-0000-0000-C000-000000000046")]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    [ComImport]
    internal interface IMalloc
    {
        void Alloc();
        void Realloc();
        void Free();
        void GetSize();
        void DidAlloc();
        void HeapMinimize();
    }

    [Guid("00020307-0000-0000-C000-000000000046")]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    [ComImport]
    internal interface IMessage
    {
        void GetLastError();
        void SaveChanges(uint ulFlags);
        void GetProps();
        void GetPropList();
        [return: MarshalAs(UnmanagedType.Interface)]
        object OpenProperty(Mapi32.PR ulPropTag, [MarshalAs(UnmanagedType.LPStruct)] Guid lpiid, uint ulInterfaceOptions, uint ulFlags);
        void SetProps();
        void DeleteProps();
        /// <summary>
        /// lpDestObj receives the copy. lpInterface names the destination's interface and is
        /// marshaled as a GUID pointer.
        /// </summary>
        unsafe void CopyTo(uint ciidExclude, IntPtr rgiidExclude, SPropTagArray* lpExcludeProps, IntPtr ulUIParam, IntPtr lpProgress, [MarshalAs(UnmanagedType.LPStruct)] Guid lpInterface, IMessage lpDestObj, uint ulFlags, IntPtr ppProblems);
        void CopyProps();
        void GetNamesFromIDs();
        unsafe SPropTagArray* GetIDsFromNames(uint cPropNames, MAPINAMEID** lppPropNames, uint ulFlags);
        void GetAttachmentTable();
        void OpenAttach();
        void CreateAttach();
        void DeleteAttach();
        IMAPITable GetRecipientsTable(uint ulFlags);
        /// <summary>
        /// lpMods points to an AdrList whose entries hold each recipient's property values, and
        /// ulFlags selects the kind of change.
        /// </summary>
        unsafe void ModifyRecipients(uint ulFlags, AdrList* lpMods);
        void SubmitMessage(uint ulFlags);
        void SetReadFlag();
    }

    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
    internal struct AdrEntry
    {
        public uint ulReserved1;
        /// <summary>
        /// Counts the SPropValue items stored one after another at rgPropVals.
        /// </summary>
        public uint cValues;
        public unsafe SPropValue* rgPropVals;
    }

    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
    internal struct AdrList
    {
        public uint cEntries;
        /// <summary>
        /// Only the first entry is declared inline, as in the native variable-length array. A list
        /// of n entries needs memory for cEntries followed by n consecutive AdrEntry structs.
        /// </summary>
        public AdrEntry aEntries;
    }

    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
    internal struct MAPINAMEID
    {
        /// <summary>
        /// Points to the 16 bytes of the property set GUID. ulKind says which member of Kind holds
        /// the name.
        /// </summary>
        public unsafe byte* lpguid;
        public uint ulKind;
        public Union_Kind Kind;
    }
}
