/*
 * Declares a COM interop view of a firewall policy object, called through IDispatch, that exposes
 * only its rule collection. As an embedded type identifier it matches the real COM interface by
 * its GUID.
 */
using NetFwTypeLib;
using System;

namespace NetFwTypeLib
{
    [System.Runtime.InteropServices.ComImport]
    [System.Runtime.InteropServices.Guid("98325047-C671-4174-8D81-DEFCD3F03186")]
    [System.Runtime.InteropServices.TypeIdentifier]
    [System.Runtime.InteropServices.InterfaceType(System.Runtime.InteropServices.ComInterfaceType.InterfaceIsIDispatch)]
    public interface INetFwPolicy2
    {
        /// <summary>
        /// Dispatch ID 7 must match the COM type library's member, because calls through IDispatch
        /// are routed by this number.
        /// </summary>
        [System.Runtime.InteropServices.DispId(7)]
        INetFwRules Rules { [System.Runtime.InteropServices.DispId(7)] [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)] [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.Interface)] get; }
    }

}
