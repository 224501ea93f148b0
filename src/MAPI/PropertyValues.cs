/*
 * Declares the MAPI value structures, laid out sequentially to match the native ones, that the
 * pointers passed to and from the MAPI interfaces refer to.
 */
namespace MAPI
{
    using System;
    using System.Runtime.InteropServices;

    [StructLayout(LayoutKind.Sequential, CharSet=CharSet.Unicode)]
    internal struct SBinary
    {
        public uint cb;
        public IntPtr lpb;
    }

    [StructLayout(LayoutKind.Sequential, CharSet=CharSet.Unicode)]
    internal struct SLPSTRArray
    {
        public uint cValues;
        public IntPtr lppszA;
    }

    [StructLayout(LayoutKind.Sequential, CharSet=CharSet.Unicode)]
    internal struct SPropTagArray
    {
        public uint cValues;
        /// <summary>
        /// This is the first tag of a counted array. The remaining cValues minus one tags follow it
        /// directly in memory.
        /// </summary>
        public Mapi32.PR aulPropTag;
    }

    [StructLayout(LayoutKind.Sequential, CharSet=CharSet.Unicode)]
    internal struct SPropValue
    {
        public Mapi32.PR ulPropTag;
        public uint dwAlignPad;
        internal Union_PV Value;
    }
}
