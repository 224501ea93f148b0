/*
 * Opens address-book entries by ID. OpenEntry copies the EntryID bytes into unmanaged memory,
 * passes that buffer to IAddrBook.OpenEntry and wraps the returned object in an AddressEntry.
 */
using System;

namespace MAPI
{
    class AddressBook : MapiProp
    {
        IAddrBook mapiAddressBook;

        public AddressBook(object mapiAddressBook)
            : base(mapiAddressBook)
        {
            this.mapiAddressBook = (IAddrBook)mapiAddressBook;
        }

        public AddressEntry OpenEntry(EntryID id)
        {
            uint type;
            
            IntPtr ptr = System.Runtime.InteropServices.Marshal.AllocHGlobal(id.Length);
            System.Runtime.InteropServices.Marshal.Copy(id.Bytes, 0, ptr, id.Length);
            IMAPIProp entry;
            try
            {
                entry = (IMAPIProp)mapiAddressBook.OpenEntry((uint)id.Length, ptr, IntPtr.Zero, 0, out type);
            }
            finally
            {
                // The buffer is freed in finally so the copied ID bytes are released even when
                // OpenEntry throws.
                System.Runtime.InteropServices.Marshal.FreeHGlobal(ptr);
            }

            return new AddressEntry(entry);
        }
    }
}
