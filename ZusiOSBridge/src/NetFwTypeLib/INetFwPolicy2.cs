/*
 * COM interop declaration of the Windows Firewall policy interface, called through IDispatch. It
 * exposes only the current profile types (dispatch id 1) and the rule collection (dispatch id 7).
 */
using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace NetFwTypeLib
{
    [ComImport]
    [Guid("98325047-C671-4174-8D81-DEFCD3F03186")]
    [TypeIdentifier]
    [InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    public interface INetFwPolicy2
    {
        [DispId(1)]
        int CurrentProfileTypes { [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)] [DispId(1)] get; }

        [DispId(7)]
        INetFwRules Rules { [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)] [DispId(7)] [return: MarshalAs(UnmanagedType.Interface)] get; }
    }
}
