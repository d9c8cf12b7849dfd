using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace NetFwTypeLib
{
    /// <summary>
    /// COM interop view of the firewall's rule collection, holding only the members this code calls.
    /// </summary>
    [ComImport]
    [Guid("9C4C6277-5027-441E-AFAE-CA1F542DA009")]
    [TypeIdentifier]
    [InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    public interface INetFwRules
    {
        [DispId(2)]
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
        void Add([In] [MarshalAs(UnmanagedType.Interface)] INetFwRule rule);

        /// <summary>
        /// Throws FileNotFoundException when there is no rule of that name.
        /// </summary>
        [DispId(4)]
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
        [return: MarshalAs(UnmanagedType.Interface)]
        INetFwRule Item([In] [MarshalAs(UnmanagedType.BStr)] string name);
    }
}
