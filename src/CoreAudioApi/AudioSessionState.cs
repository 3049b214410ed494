/*
 * Three audio session states, inactive, active and expired, numbered 0 to 2.
 */
namespace CoreAudioApi
{
	public enum AudioSessionState
	{
		AudioSessionStateInactive = 0,
		AudioSessionStateActive = 1,
		AudioSessionStateExpired = 2,
	}
}
