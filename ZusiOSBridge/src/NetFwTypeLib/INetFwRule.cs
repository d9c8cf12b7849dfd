/*
 * Declares the firewall rule properties that EnsureFirewallRule sets, for late-bound COM calls
 * through IDispatch. Each getter and setter is dispatched by its DispId, not by its name.
 */
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace NetFwTypeLib
{
    /// <summary>
    /// COM interop view of one firewall rule, holding only the members this code calls. Direction
    /// (1 inbound) and Action (1 allow) are the COM type's enums, taken as their int values.
    /// </summary>
    [ComImport]
    [Guid("AF230D27-BABA-4E42-ACED-F524F22CFCE2")]
    [TypeIdentifier]
    [InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    public interface INetFwRule
    {
        /// <summary>
        /// Because calls go through IDispatch, these DispIds must match the COM type's dispatch
        /// ids; renaming a property does not change the binding.
        /// </summary>
        [DispId(1)]
        string Name { [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)] [DispId(1)] [return: MarshalAs(UnmanagedType.BStr)] get; [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)] [DispId(1)] [param: In] [param: MarshalAs(UnmanagedType.BStr)] set; }

        /// <summary>
        /// The IP protocol number; EnsureFirewallRule sets 6, which is TCP.
        /// </summary>
        [DispId(5)]
        int Protocol { [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)] [DispId(5)] get; [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)] [DispId(5)] [param: In] set; }

        /// <summary>
        /// Holds port text rather than a number, so a single port is passed as its decimal string.
        /// </summary>
        [DispId(6)]
        string LocalPorts { [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)] [DispId(6)] [return: MarshalAs(UnmanagedType.BStr)] get; [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)] [DispId(6)] [param: In] [param: MarshalAs(UnmanagedType.BStr)] set; }

        [DispId(11)]
        int Direction { [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)] [DispId(11)] get; [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)] [DispId(11)] [param: In] set; }

        [DispId(14)]
        bool Enabled { [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)] [DispId(14)] get; [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)] [DispId(14)] [param: In] set; }

        /// <summary>
        /// EnsureFirewallRule copies the policy's CurrentProfileTypes here, so the rule covers the
        /// profiles active when it is added.
        /// </summary>
        [DispId(16)]
        int Profiles { [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)] [DispId(16)] get; [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)] [DispId(16)] [param: In] set; }

        [DispId(18)]
        int Action { [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)] [DispId(18)] get; [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)] [DispId(18)] [param: In] set; }
    }
}
