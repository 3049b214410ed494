/*
 * Direction of audio data: render, capture or both. The last member counts them.
 */
namespace CoreAudioApi
{
	public enum EDataFlow
	{
		eRender = 0,
		eCapture = 1,
		eAll = 2,
		EDataFlow_enum_count = 3,
	}
}
