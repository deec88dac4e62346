using System.Collections;
using System.Runtime.InteropServices;

namespace NetFwTypeLib
{
    /// <summary>
    /// The firewall rules of FirewallAPI (HNetCfg.FwPolicy2). Called through IDispatch by the
    /// dispatch IDs, so only the members Firewall calls are declared.
    /// </summary>
    [ComImport]
    [Guid("9C4C6277-5027-441E-AFAE-CA1F542DA009")]
    [InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    public interface INetFwRules : IEnumerable
    {
        [DispId(2)]
        void Add([MarshalAs(UnmanagedType.Interface)] INetFwRule rule);

        [DispId(3)]
        void Remove([MarshalAs(UnmanagedType.BStr)] string name);

        [DispId(-4)]
        new IEnumerator GetEnumerator();
    }
}
