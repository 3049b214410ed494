using System.Runtime.InteropServices;

namespace CoreAudioApi.Interfaces
{
	/// <summary>The session's COM interface; AudioSessionControl only holds it, so no method is declared.</summary>
	[ComImport, Guid("F4B1A599-7266-4319-A8CA-E70ACB11E8CD"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
	public interface IAudioSessionControl
	{
	}
}
