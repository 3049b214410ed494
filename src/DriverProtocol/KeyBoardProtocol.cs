#if SK61
using RenraDex.Keyboard.SK61;
#endif
using System.Management;
using System.Runtime.Serialization.Formatters.Binary;

namespace DriverProtocol
{
    /// <summary>
    /// Protocol constants. RST is the reset command code.
    /// </summary>
    class KeyBoardProtocol
    {
        public const int RST = 0x01; // 复位
    }
}
