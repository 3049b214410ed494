using System.Windows.Forms;
using System.Windows;
using System.Windows.Controls;
using RenraDex.Keyboard;
using RenraDex;
#if IFDNL68
using RenraDex.Keyboard.IFDNL68;
#endif
namespace DeviceProtocol
{
    /// <summary>
    /// Command codes, held as int constants.
    /// </summary>
    class CommandCode
    {
        public const int RST = 0x01;
    }
}
