using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace CoreAudioApi.Interfaces
{
	/// <summary>The method order follows the native vtable.</summary>
	[ComImport, Guid("87CE5498-68D6-44E5-9215-6DA47EF883D8"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
	public interface ISimpleAudioVolume
	{
		[MethodImpl(MethodImplOptions.PreserveSig)]
		int SetMasterVolume(float fLevel, ref Guid EventContext);

		[MethodImpl(MethodImplOptions.PreserveSig)]
		int GetMasterVolume(out float pfLevel);

		[MethodImpl(MethodImplOptions.PreserveSig)]
		int SetMute([MarshalAs(UnmanagedType.Bool)] bool bMute, ref Guid EventContext);

		[MethodImpl(MethodImplOptions.PreserveSig)]
		int GetMute([MarshalAs(UnmanagedType.Bool)] out bool pbMute);
	}
}
