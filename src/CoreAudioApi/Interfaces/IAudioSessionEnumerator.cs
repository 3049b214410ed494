using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace CoreAudioApi.Interfaces
{
	[ComImport, Guid("E2F5BB11-0570-40CA-ACDD-3AA01277DEE8"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
	public interface IAudioSessionEnumerator
	{
		[MethodImpl(MethodImplOptions.PreserveSig)]
		int GetCount(out int SessionCount);

		[MethodImpl(MethodImplOptions.PreserveSig)]
		int GetSession(int SessionCount, out IAudioSessionControl Session);
	}
}
