/*
 * Maps chosen fields of a large native record at fixed byte offsets, leaves gaps for the bytes it
 * doesn't name, and links back to a UI record.
 */
using System.Runtime.InteropServices;

namespace Pyramid
{
    [StructLayout(LayoutKind.Explicit)]
    unsafe struct VA
    {
        public const int WMAXDIM = 44;
        public const int WCC_DIM = 66;
        public const int WCI_DIM = 64;

        [FieldOffset(44)]
        public ushort dwFlags;

        [FieldOffset(56)]
        public System.IntPtr MainhWnd;

        [FieldOffset(1203)]
        public fixed byte szCwd[255];

        [FieldOffset(7743)]
        public fixed uint W_w[WMAXDIM];

        /// <summary>
        /// W_w fills 176 bytes from 7743 to 7918. Wcc's 66 shorts take 132 bytes from 7919, so Wci
        /// starts at 8051.
        /// </summary>
        [FieldOffset(7919)]
        public fixed short Wcc[WCC_DIM];

        [FieldOffset(8051)]
        public fixed int Wci[WCI_DIM];

        [FieldOffset(8307)]
        public UI* uip;
    }
}
