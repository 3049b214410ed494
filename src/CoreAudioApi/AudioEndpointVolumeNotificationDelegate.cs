/*
 * Delegate type for callbacks that receive one AudioVolumeNotificationData value.
 */
namespace CoreAudioApi
{
	public delegate void AudioEndpointVolumeNotificationDelegate(AudioVolumeNotificationData data);
}
