/*
 * Device roles: console, multimedia and communications. The final member holds their count.
 */
namespace CoreAudioApi
{
	public enum ERole
	{
		eConsole = 0,
		eMultimedia = 1,
		eCommunications = 2,
		ERole_enum_count = 3,
	}
}
