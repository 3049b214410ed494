/*
 * Holds a single integer constant, RST, set to 1, in an otherwise empty class.
 */
using System.Windows;
using System.Windows.Media.Animation;
using System.Windows.Threading;
using System.Windows.Controls;
using System.Security.Principal;

namespace DriverConstants
{
    internal class DeviceCommand
    {
        public const int RST = 1;

        public DeviceCommand()
        {
        }
    }
}
