namespace ChangeSender
{
	#region Imports

	using System;
	using System.Runtime.InteropServices;

	#endregion

    /// <summary>
    /// Exports of MAPI32.DLL. 32-bit MAPI exports the stdcall-decorated names, 64-bit MAPI the
    /// plain ones; callers choose by IntPtr.Size.
    /// </summary>
    public class MAPI
    {
        [DllImport("MAPI32.DLL", EntryPoint = "HrGetOneProp@12")]
        public static extern int HrGetOneProp(IntPtr pmp, uint ulPropTag, out IntPtr ppprop);

        [DllImport("MAPI32.DLL", EntryPoint = "HrGetOneProp")]
        public static extern int HrGetOneProp64(IntPtr pmp, uint ulPropTag, out IntPtr ppprop);

        [DllImport("MAPI32.DLL", EntryPoint = "MAPIFreeBuffer@4")]
        public static extern int MAPIFreeBuffer(IntPtr lpBuffer);

        [DllImport("MAPI32.DLL", EntryPoint = "MAPIFreeBuffer")]
        public static extern int MAPIFreeBuffer64(IntPtr lpBuffer);
    }
}
