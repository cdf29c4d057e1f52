/*
 * Declares a managed COM interop interface for a native IUnknown-based interface identified by the
 * Guid attribute, so a COM object obtained elsewhere can be cast to it and its property methods
 * called directly. Property tag arrays, value arrays, names and problem lists cross the boundary
 * as raw IntPtr values, so callers build and read them with Marshal, and the runtime never frees
 * them.
 */
namespace ChangeSender
{
	#region Imports

	using System;
	using System.Runtime.InteropServices;

	#endregion

    /// <summary>
    /// Method order must match the native vtable exactly: with InterfaceIsIUnknown the runtime
    /// dispatches by slot position after the three IUnknown methods, so reordering, inserting or
    /// removing a declaration would call the wrong native method.
    /// </summary>
    [ComImport]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    [ComVisible(false)]
    [Guid("00020303-0000-0000-C000-000000000046")]
    public interface IMAPIProp
    {
        int GetLastError(
            int hResult,
            uint ulFlags,
            out IntPtr lppMAPIError);
        int SaveChanges(uint ulFlags);
        int GetProps(
            IntPtr lpPropTagArray,
            uint ulFlags,
            out uint lpcValues,
            out IntPtr lppPropArray);
        int GetPropList(
            uint ulFlags,
            out IntPtr lppPropTagArray);
        int OpenProperty(
            uint ulPropTag,
            ref Guid lpiid,
            uint ulInterfaceOptions,
            uint ulFlags,
            out IntPtr lppUnk);
        int SetProps(
            uint cValues,
            IntPtr lpPropArray,
            out IntPtr lppProblems);
        int DeleteProps(
            IntPtr lpPropTagArray,
            out IntPtr lppProblems);
        int CopyTo(
            uint ciidExclude,
            ref Guid rgiidExclude,
            IntPtr lpExcludeProps,
            uint ulUIParam,
            IntPtr lpProgress,
            ref Guid lpInterface,
            IntPtr lpDestObj,
            uint ulFlags,
            out IntPtr lppProblems);
        int CopyProps(
            IntPtr lpIncludeProps,
            uint ulUIParam,
            IntPtr lpProgress,
            ref Guid lpInterface,
            IntPtr lpDestObj,
            uint ulFlags,
            out IntPtr lppProblems);
        int GetNamesFromIDs(
            out IntPtr lppPropTags,
            ref Guid lpPropSetGuid,
            uint ulFlags,
            out uint lpcPropNames,
            out IntPtr lpppPropNames);
        int GetIDsFromNames(
            uint cPropNames,
            ref IntPtr lppPropNames,
            uint ulFlags,
            out IntPtr lppPropTags);
    }
}
