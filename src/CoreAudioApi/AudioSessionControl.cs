using CoreAudioApi.Interfaces;

namespace CoreAudioApi
{
	/// <summary>One audio session, as SessionCollection hands it out.</summary>
	public class AudioSessionControl
	{
		private readonly IAudioSessionControl audioSessionControl;

		internal AudioSessionControl(IAudioSessionControl audioSessionControl)
		{
			this.audioSessionControl = audioSessionControl;
		}
	}
}
