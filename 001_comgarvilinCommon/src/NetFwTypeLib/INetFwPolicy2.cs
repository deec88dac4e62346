namespace NetFwTypeLib
{
	using System.Runtime.CompilerServices;
	using System.Runtime.InteropServices;

	/// <summary>
	/// COM firewall policy interface, declared only up to the Rules property with its dispatch ID
	/// of 7 and a vtable gap before it, so that member keeps the vtable position the COM object expects.
	/// </summary>
	[ComImport, Guid("98325047-C671-4174-8D81-DEFCD3F03186"), TypeIdentifier]
	public interface INetFwPolicy2
	{
		void _VtblGap1_11();

		[DispId(7)]
		INetFwRules Rules { [return: MarshalAs(UnmanagedType.Interface)] [MethodImpl(MethodImplOptions.InternalCall)] [DispId(7)] get; }
	}
}
