/*
 * Mirrors a native record at explicit byte offsets. It links to another record of its own type, to
 * two module headers and to a stack structure, and holds one inline word array and four
 * pointer-based arrays.
 */
using System.Runtime.InteropServices;

namespace Pyramid
{
    [StructLayout(LayoutKind.Explicit)]
    unsafe struct UI
    {
        public const int WMAXDIM = 44;

        [FieldOffset(0)]
        public int sign;

        [FieldOffset(4)]
        public UI* uip;

        [FieldOffset(8)]
        public MH* mhp;

        [FieldOffset(12)]
        public MH* mhpp;

        [FieldOffset(16)]
        public VSTStruct* vstp;

        /// <summary>
        /// W_w is stored inline: 44 uints take 176 bytes from offset 72 and end at 247, so the next
        /// field starts at 248.
        /// </summary>
        [FieldOffset(72)]
        public fixed uint W_w[WMAXDIM];

        [FieldOffset(248)]
        public short* Wcc_alloc;

        [FieldOffset(252)]
        public int* Wci_alloc;

        [FieldOffset(256)]
        public short* Wcc;

        [FieldOffset(260)]
        public int* Wci;
    }

    /// <summary>
    /// Without an explicit layout, these fields stay in declaration order.
    /// </summary>
    struct t_object
    {
        public unsafe void* pUnknown;
        public unsafe void* pDispatch;
        public int nStatus;
        public int nFlags;
    }

    struct t_oletype
    {
        public int vt_type;
        public int iVal;
        public unsafe char* adr;
    }

    struct t_prop
    {
        /// <summary>
        /// One ushort carries packed flags; no bit is named here.
        /// </summary>
        public ushort bitfield;
    }

    struct t_string
    {
        public unsafe int* len_ptr;
        public int dim;
        public int len;
        public unsafe char* adr;
    }
}
