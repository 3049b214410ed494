/*
 * Holds one internal constant, RST, whose value is 1.
 */
using System.Windows;

namespace RenraDex.Internal
{
	internal class DeviceConst
	{
		public const int RST = 1;
	}
}
