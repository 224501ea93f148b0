/*
 * Defines a tagged stack value: st_type names which STUnion member holds the value, and a property
 * bitfield follows. All union members start at offset zero, so reading any member other than the
 * tagged one reinterprets the same bytes.
 */
using System.Runtime.InteropServices;

namespace Pyramid
{
    /// <summary>
    /// The union is as large as its largest member, and writing one member overwrites the others.
    /// </summary>
    [StructLayout(LayoutKind.Explicit)]
    struct STUnion
    {
        [FieldOffset(0)]
        public char st_bool;
        [FieldOffset(0)]
        public char st_char;
        [FieldOffset(0)]
        public int st_int;
        [FieldOffset(0)]
        public uint st_uint;
        [FieldOffset(0)]
        public long st_long;
        [FieldOffset(0)]
        public double st_double;
        [FieldOffset(0)]
        public unsafe int* st_int_ptr;
        [FieldOffset(0)]
        public unsafe char* st_bool_ptr;
        [FieldOffset(0)]
        public t_object st_object;
        [FieldOffset(0)]
        public unsafe t_object* st_object_ptr;
        [FieldOffset(0)]
        public t_string st_string;
        [FieldOffset(0)]
        public t_oletype st_olevar;
    }

    struct STACK
    {
        public STACK_TYPE st_type;
        public STUnion v;
        public t_prop st_prop;
    }

    /// <summary>
    /// The values are explicit and run from 0 to 13, so they can be stored and compared as plain
    /// integers in st_type.
    /// </summary>
    enum STACK_TYPE
    {
        ST_BOOL = 0,
        ST_CHAR = 1,
        ST_INT = 2,
        ST_UINT = 3,
        ST_LONG = 4,
        ST_DOUBLE = 5,
        ST_STRING = 6,
        ST_BLOCK = 7,
        ST_BOOL_PTR = 8,
        ST_INT_PTR = 9,
        ST_STRING_PTR = 10,
        ST_OBJECT = 11,
        ST_OBJECT_PTR = 12,
        ST_OLETYPE = 13
    }
}
