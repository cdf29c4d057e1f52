/*
 * Mirrors native structures for use with Marshal on unmanaged memory; Sequential layout keeps
 * declaration order, so field order and sizes must not change.
 */
namespace ChangeSender
{
	#region Imports

	using System;
	using System.Runtime.InteropServices;

	#endregion

	#region MAPINAMEID

    [StructLayout(LayoutKind.Sequential, CharSet=CharSet.Unicode)]
    public struct MAPINAMEID
    {
        public System.IntPtr lpguid;
        public uint ulKind;
        public System.IntPtr lpwstrName;
    }

	#endregion

	#region SPropValue

    /// <summary>
    /// The two 4-byte fields put Value at offset 8, so an array of these advances 16 bytes per
    /// element.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
	public struct SPropValue
	{
		public uint ulPropTag;
		public uint dwAlignPad;
		public long Value;
	}

	#endregion

	#region ADRENTRY

    [StructLayout(LayoutKind.Sequential, CharSet=CharSet.Unicode)]
	public struct ADRENTRY
	{
		public uint ulReserved1;
		public uint cValues;
		public IntPtr rgPropVals;
	}

	#endregion

	#region ADRLIST

	[StructLayout(LayoutKind.Sequential, CharSet=CharSet.Unicode)]
	public struct ADRLIST 
	{
		public uint cEntries;
		public ADRENTRY aEntries;
	}

	#endregion
}
