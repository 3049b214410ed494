namespace CoreAudioApi
{
	/// <summary>What an endpoint volume notification carries to AudioEndpointVolumeNotificationDelegate.</summary>
	public class AudioVolumeNotificationData
	{
	}
}
