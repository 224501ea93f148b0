/*
 * Reads single MAPI properties of a wrapped IMAPIProp for derived wrappers such as AddressBook.
 * Each getter fetches one property with HrGetOneProp and maps the returned buffer onto an
 * SPropValue. It copies the value out into managed data and only then frees the buffer with
 * MAPIFreeBuffer.
 */
using System;

namespace MAPI
{
    class MapiProp
    {
        /// <summary>
        /// This value is compared with COMException.ErrorCode. The string getters turn a match into
        /// an empty result instead of an exception.
        /// </summary>
        protected const int MAPI_E_NOT_FOUND = unchecked((int)0x8004010F);

        private IMAPIProp propInterface;

        public MapiProp(object propInterface)
        {
            this.propInterface = (IMAPIProp)propInterface;
        }

        internal string GetStringProperty(Mapi32.PR property)
        {
            IntPtr value;

            try
            {
                value = Mapi32.HrGetOneProp(propInterface, property);
            }
            catch (System.Runtime.InteropServices.COMException ex)
            {
                // A missing property yields "", so callers need no try/catch. Any other COM
                // failure is rethrown unchanged.
                if (ex.ErrorCode == MAPI_E_NOT_FOUND)
                    return "";
                else
                    throw;
            }

            SPropValue val = (SPropValue)System.Runtime.InteropServices.Marshal.PtrToStructure(value, typeof(SPropValue));
            string str = System.Runtime.InteropServices.Marshal.PtrToStringAnsi(val.Value.lpszA);

            // PtrToStringAnsi has already copied the string, so the MAPI buffer can be released
            // here.
            Mapi32.MAPIFreeBuffer(value);
            return str;
        }

        internal System.Collections.Generic.List<string> GetManyStringsProperty(Mapi32.PR property)
        {
            IntPtr value;
            try
            {
                value = Mapi32.HrGetOneProp(propInterface, property);
            }
            catch (System.Runtime.InteropServices.COMException ex)
            {
                if (ex.ErrorCode == MAPI_E_NOT_FOUND)
                    return new System.Collections.Generic.List<string>();
                else
                    throw;
            }
            
            SPropValue val = (SPropValue)System.Runtime.InteropServices.Marshal.PtrToStructure(value, typeof(SPropValue));
            // cValues is the number of entries in the ANSI string array at lppszA. Zero gives an
            // empty list.
            int count = (int)val.Value.MVszA.cValues;

            IntPtr ptr = val.Value.MVszA.lppszA;
            System.Collections.Generic.List<string> list = new System.Collections.Generic.List<string>();

            // Each entry is read as a pointer at byte offset i*4. With three values the offsets
            // are 0, 4 and 8.
            for (int i = 0; i < count; i++)
                list.Add(System.Runtime.InteropServices.Marshal.PtrToStringAnsi(System.Runtime.InteropServices.Marshal.ReadIntPtr(ptr, i*4)));
            
            Mapi32.MAPIFreeBuffer(value);
            return list;
        }
        internal EntryID GetEntryIDProperty(Mapi32.PR property)
        {
            IntPtr value = Mapi32.HrGetOneProp(propInterface, property);
            
            SPropValue val = (SPropValue)System.Runtime.InteropServices.Marshal.PtrToStructure(value, typeof(SPropValue));
            EntryID id = new EntryID(val.Value.bin);
            
            Mapi32.MAPIFreeBuffer(value);
            return id;
        }
    }
}
