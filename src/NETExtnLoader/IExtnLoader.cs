/*
 * Declares the COM interface a native caller uses to ask for an object, by GUID or by ProgID, from
 * an extension DLL at a given path. Both strings arrive as BSTRs, and the result returns as a bare
 * IUnknown.
 */
using System;
using System.Runtime.InteropServices;

namespace NETExtnLoader
{
    /// <summary>
    /// What the native caller sees of ExtnLoader through COM.
    /// </summary>
    [Guid("0B6D7E2C-5A43-4F1E-9C8D-3E2A71F4B5C9")]
    [ComVisible(true)]
    public interface IExtnLoader
    {
        [return: MarshalAs(UnmanagedType.IUnknown)]
        Object CreateObjectWithGuidInDLL(
            [In, MarshalAs(UnmanagedType.BStr)] String guid,
            [In, MarshalAs(UnmanagedType.BStr)] String path);

        [return: MarshalAs(UnmanagedType.IUnknown)]
        Object CreateObjectWithProgIdInDLL(
            [In, MarshalAs(UnmanagedType.BStr)] String progId,
            [In, MarshalAs(UnmanagedType.BStr)] String path);
    }
}
