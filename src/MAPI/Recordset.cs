/*
 * Declares structs whose memory layout matches native MAPI row data: a row set holds a row count
 * and an inline row, each row points to its property values, and the unions place alternative
 * value forms at one address.
 */
using System.Runtime.InteropServices;

namespace MAPI
{
    [StructLayout(LayoutKind.Explicit)]
    struct Union_Kind
    {
        [FieldOffset(0)]
        public int lID;
        [FieldOffset(0)]
        public unsafe void* lpwstrName;
    }

    /// <summary>
    /// Every member starts at offset zero, so writing one form overwrites the bytes the other forms
    /// read.
    /// </summary>
    [StructLayout(LayoutKind.Explicit)]
    struct Union_PV
    {
        [FieldOffset(0)]
        public int l;
        [FieldOffset(0)]
        public System.IntPtr lpszA;
        [FieldOffset(0)]
        public SBinary bin;
        [FieldOffset(0)]
        public SLPSTRArray MVszA;
    }

    struct SRow
    {
        public uint ulAdrEntryPad;
        public uint cValues;
        public unsafe SPropValue* lpProps;
    }

    struct SRowSet
    {
        public uint cRows;
        public SRow aRow;
    }
}
