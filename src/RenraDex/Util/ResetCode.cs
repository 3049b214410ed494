/*
 * Defines the single constant RST with the value 1.
 */
using System.Windows.Media.Media3D;

namespace RenraDex.Util
{
	internal class ResetCode
	{
		public const int RST = 1;
	}
}
