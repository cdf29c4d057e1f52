// Stand-in for the MAPI message behind MailItem.MAPIOBJECT: a COM object whose vtable (IUnknown,
// then IMAPIProp in MAPI's slot order) is built here in managed code. GetProps answers
// PR_TRANSPORT_MESSAGE_HEADERS; GetIDsFromNames and SetProps keep named properties of the
// internet-headers set in the mail's InternetHeaders. Other methods answer MAPI_E_NO_SUPPORT.
// Methods that .NET calls through a ComImport interface without PreserveSig get a last
// argument, the retval slot, which receives the value the caller sees.
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;

namespace Microsoft.Office.Interop.Outlook
{
    class MapiMessage
    {
        const int S_OK = 0, E_NOINTERFACE = unchecked((int)0x80004002), MAPI_E_NO_SUPPORT = unchecked((int)0x80040102);
        const int MAPI_W_ERRORS_RETURNED = 0x00040380, MAPI_E_NOT_FOUND = unchecked((int)0x8004010F);
        const uint PR_TRANSPORT_MESSAGE_HEADERS = 0x007D001E, PT_ERROR = 0x000A;
        static readonly Guid IID_IUnknown = new Guid("00000000-0000-0000-C000-000000000046");
        static readonly Guid IID_IMAPIProp = new Guid("00020303-0000-0000-C000-000000000046");
        static readonly Guid PS_INTERNET_HEADERS = new Guid("00020386-0000-0000-C000-000000000046");

        delegate int QueryInterfaceFn(IntPtr self, ref Guid iid, out IntPtr obj);
        delegate int RefFn(IntPtr self);
        delegate int SaveChangesFn(IntPtr self, uint flags, IntPtr retval);
        delegate int GetPropsFn(IntPtr self, IntPtr tags, uint flags, out uint count, out IntPtr props);
        delegate int SetPropsFn(IntPtr self, uint count, IntPtr props, IntPtr problems, IntPtr retval);
        delegate int GetIDsFromNamesFn(IntPtr self, uint count, IntPtr names, uint flags, IntPtr tags, IntPtr retval);

        static readonly List<Delegate> slots = new List<Delegate>();
        static readonly IntPtr vtable = Build();

        readonly _MailItem mail;
        int refs = 1;

        MapiMessage(_MailItem mail)
        {
            this.mail = mail;
        }

        static IntPtr Build()
        {
            RefFn notSupported = self => MAPI_E_NO_SUPPORT;
            slots.AddRange(new Delegate[] {
                (QueryInterfaceFn)QueryInterface, (RefFn)AddRef, (RefFn)Release,
                notSupported, (SaveChangesFn)SaveChanges, (GetPropsFn)GetProps, notSupported, notSupported,
                (SetPropsFn)SetProps, notSupported, notSupported, notSupported, notSupported,
                (GetIDsFromNamesFn)GetIDsFromNames });
            IntPtr table = Marshal.AllocHGlobal(IntPtr.Size * slots.Count);
            for (int i = 0; i < slots.Count; i++)
                Marshal.WriteIntPtr(table, i * IntPtr.Size, Marshal.GetFunctionPointerForDelegate(slots[i]));
            return table;
        }

        /// <summary>A new native object (vtable pointer, then a handle to its state) wrapped as a COM object.</summary>
        public static object Create(_MailItem mail)
        {
            IntPtr native = Marshal.AllocHGlobal(2 * IntPtr.Size);
            Marshal.WriteIntPtr(native, vtable);
            Marshal.WriteIntPtr(native, IntPtr.Size, GCHandle.ToIntPtr(GCHandle.Alloc(new MapiMessage(mail))));
            object com = Marshal.GetObjectForIUnknown(native);
            Release(native);
            return com;
        }

        static MapiMessage Of(IntPtr self)
        {
            return (MapiMessage)GCHandle.FromIntPtr(Marshal.ReadIntPtr(self, IntPtr.Size)).Target;
        }

        /// <summary>
        /// Only IUnknown and IMAPIProp are answered here. A real MAPI message also gives out
        /// IMessage, so a QueryInterface for IMessage fails in this stub.
        /// </summary>
        static int QueryInterface(IntPtr self, ref Guid iid, out IntPtr obj)
        {
            obj = IntPtr.Zero;
            if (iid != IID_IUnknown && iid != IID_IMAPIProp) return E_NOINTERFACE;
            obj = self;
            AddRef(self);
            return S_OK;
        }

        static int AddRef(IntPtr self)
        {
            return ++Of(self).refs;
        }

        static int Release(IntPtr self)
        {
            MapiMessage m = Of(self);
            if (--m.refs > 0) return m.refs;
            GCHandle.FromIntPtr(Marshal.ReadIntPtr(self, IntPtr.Size)).Free();
            Marshal.FreeHGlobal(self);
            return 0;
        }

        /// <summary>
        /// Does nothing in this stub, because SetProps already writes into the mail's
        /// InternetHeaders; on a real MAPI message, changes stay pending until SaveChanges commits
        /// them.
        /// </summary>
        static int SaveChanges(IntPtr self, uint flags, IntPtr retval)
        {
            if (retval != IntPtr.Zero) Marshal.WriteInt32(retval, S_OK);
            return S_OK;
        }

        /// <summary>One SPropValue (16 bytes) a tag, the string values behind them, in one buffer that MAPIFreeBuffer frees.</summary>
        static int GetProps(IntPtr self, IntPtr tags, uint flags, out uint count, out IntPtr props)
        {
            // In MAPI, a null tag array asks for every property; here a tag array is required.
            // Only PR_TRANSPORT_MESSAGE_HEADERS has a value, and every other tag comes back as
            // PT_ERROR with MAPI_E_NOT_FOUND.
            count = (uint)Marshal.ReadInt32(tags);
            List<byte[]> values = new List<byte[]>();
            int size = 16 * (int)count;
            for (int i = 0; i < count; i++)
            {
                uint tag = (uint)Marshal.ReadInt32(tags, 4 + 4 * i);
                values.Add(tag == PR_TRANSPORT_MESSAGE_HEADERS ? System.Text.Encoding.Default.GetBytes(Of(self).mail.TransportHeaders + "\0") : null);
                size += values[i] == null ? 0 : values[i].Length;
            }
            props = Marshal.AllocHGlobal(size);
            IntPtr next = props + 16 * (int)count;
            int hr = S_OK;
            for (int i = 0; i < count; i++)
            {
                uint tag = (uint)Marshal.ReadInt32(tags, 4 + 4 * i);
                Marshal.WriteInt64(props, 16 * i + 8, 0);
                if (values[i] == null)
                {
                    Marshal.WriteInt32(props, 16 * i, (int)((tag & 0xFFFF0000) | PT_ERROR));
                    Marshal.WriteInt32(props, 16 * i + 8, MAPI_E_NOT_FOUND);
                    hr = MAPI_W_ERRORS_RETURNED;
                    continue;
                }
                Marshal.WriteInt32(props, 16 * i, (int)tag);
                Marshal.WriteIntPtr(props, 16 * i + 8, next);
                Marshal.Copy(values[i], 0, next, values[i].Length);
                next += values[i].Length;
            }
            return hr;
        }

        /// <summary>Each name of the internet-headers set gets the ID 0x8000 + its place; the tags go back in a MAPI buffer.</summary>
        static int GetIDsFromNames(IntPtr self, uint count, IntPtr names, uint flags, IntPtr tags, IntPtr retval)
        {
            MapiMessage m = Of(self);
            IntPtr array = Marshal.AllocHGlobal(4 + 4 * (int)count);
            Marshal.WriteInt32(array, (int)count);
            for (int i = 0; i < count; i++)
            {
                IntPtr nameId = Marshal.ReadIntPtr(names, i * IntPtr.Size);
                Guid set = (Guid)Marshal.PtrToStructure(Marshal.ReadIntPtr(nameId), typeof(Guid));
                bool byString = Marshal.ReadInt32(nameId, IntPtr.Size) == 1;
                int id = 0;
                if (set == PS_INTERNET_HEADERS && byString)
                {
                    string header = Marshal.PtrToStringUni(Marshal.ReadIntPtr(nameId, 2 * IntPtr.Size));
                    if (!m.mail.NamedPropertyNames.Contains(header) && (flags & 2) != 0) m.mail.NamedPropertyNames.Add(header);
                    id = m.mail.NamedPropertyNames.IndexOf(header) < 0 ? 0 : 0x8000 + m.mail.NamedPropertyNames.IndexOf(header);
                }
                Marshal.WriteInt32(array, 4 + 4 * i, (id << 16) | (id == 0 ? (int)PT_ERROR : 0));
            }
            Marshal.WriteIntPtr(tags, array);
            if (retval != IntPtr.Zero) Marshal.WriteInt32(retval, S_OK);
            // Returns S_OK even when some names got a PT_ERROR tag, where MAPI answers
            // MAPI_W_ERRORS_RETURNED. The 0x8000-based IDs are kept per mail here, not per message
            // store as in MAPI.
            return S_OK;
        }

        /// <summary>Stores string (PT_STRING8) values of named properties in the mail's InternetHeaders.</summary>
        static int SetProps(IntPtr self, uint count, IntPtr props, IntPtr problems, IntPtr retval)
        {
            MapiMessage m = Of(self);
            for (int i = 0; i < count; i++)
            {
                uint tag = (uint)Marshal.ReadInt32(props, 16 * i);
                int index = (int)(tag >> 16) - 0x8000;
                if ((tag & 0xFFFF) == 0x1E && index >= 0 && index < m.mail.NamedPropertyNames.Count)
                    m.mail.InternetHeaders[m.mail.NamedPropertyNames[index]] = Marshal.PtrToStringAnsi(Marshal.ReadIntPtr(props, 16 * i + 8));
            }
            if (problems != IntPtr.Zero) Marshal.WriteIntPtr(problems, IntPtr.Zero);
            if (retval != IntPtr.Zero) Marshal.WriteInt32(retval, S_OK);
            return S_OK;
        }
    }
}
