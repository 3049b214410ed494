/*
 * COM callback interface, bound by its GUID and based on IUnknown, through which changes to an
 * audio session are reported to managed code. Each method returns its HRESULT as a plain int,
 * because PreserveSig stops the runtime from turning failure codes into exceptions.
 */
using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace CoreAudioApi.Interfaces
{
	/// <summary>
	/// The order of the declarations below fixes the COM vtable slots, so reordering or inserting
	/// methods would bind calls to the wrong slots.
	/// </summary>
	[InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
	[Guid("24918ACC-64B3-37C1-8CA9-74A66E9957A8")]
	public interface IAudioSessionEvents
	{
		[MethodImpl(MethodImplOptions.PreserveSig)]
		int OnDisplayNameChanged([MarshalAs(UnmanagedType.LPWStr)] string NewDisplayName, Guid EventContext);

		[MethodImpl(MethodImplOptions.PreserveSig)]
		int OnIconPathChanged([MarshalAs(UnmanagedType.LPWStr)] string NewIconPath, Guid EventContext);

		[MethodImpl(MethodImplOptions.PreserveSig)]
		int OnSimpleVolumeChanged(float NewVolume, bool newMute, Guid EventContext);

		[MethodImpl(MethodImplOptions.PreserveSig)]
		int OnChannelVolumeChanged(uint ChannelCount, IntPtr NewChannelVolumeArray, uint ChangedChannel, Guid EventContext);

		[MethodImpl(MethodImplOptions.PreserveSig)]
		int OnGroupingParamChanged(Guid NewGroupingParam, Guid EventContext);

		[MethodImpl(MethodImplOptions.PreserveSig)]
		int OnStateChanged(AudioSessionState NewState);

		[MethodImpl(MethodImplOptions.PreserveSig)]
		int OnSessionDisconnected(AudioSessionDisconnectReason DisconnectReason);
	}
}
