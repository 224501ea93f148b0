using System.Runtime.CompilerServices;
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
        public FixedSizeBuffer_255 szCwd;

        [FieldOffset(7743)]
        public FixedSizeBuffer_176 W_w;

        [FieldOffset(7919)]
        public FixedSizeBuffer_132 Wcc;

        [FieldOffset(8051)]
        public FixedSizeBuffer_256 Wci;

        [FieldOffset(8307)]
        public UI* uip;

        [UnsafeValueType]
        [StructLayout(LayoutKind.Sequential, Size = 176)]
        public struct FixedSizeBuffer_176
        {
            public uint FixedElementField;
        }

        [UnsafeValueType]
        [StructLayout(LayoutKind.Sequential, Size = 132)]
        public struct FixedSizeBuffer_132
        {
            public short FixedElementField;
        }

        [UnsafeValueType]
        [StructLayout(LayoutKind.Sequential, Size = 256)]
        public struct FixedSizeBuffer_256
        {
            public int FixedElementField;
        }

        [StructLayout(LayoutKind.Sequential, Size = 255)]
        [UnsafeValueType]
        public struct FixedSizeBuffer_255
        {
            public byte FixedElementField;
        }
    }
}
