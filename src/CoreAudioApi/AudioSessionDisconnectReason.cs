/*
 * Lists reasons an audio session was disconnected, numbered 0 to 5. These are the values passed to
 * IAudioSessionEvents.OnSessionDisconnected.
 */
namespace CoreAudioApi
{
	public enum AudioSessionDisconnectReason
	{
		DisconnectReasonDeviceRemoval = 0,
		DisconnectReasonServerShutdown = 1,
		DisconnectReasonFormatChanged = 2,
		DisconnectReasonSessionLogoff = 3,
		DisconnectReasonSessionDisconnected = 4,
		DisconnectReasonExclusiveModeOverride = 5,
	}
}
