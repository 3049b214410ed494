/*
 * Declares an internal class holding one integer constant, RST, set to 1.
 */
namespace RenraDex.Audio.XKL68//static 编码器驱动程序
{
    internal class EncCommand
    {
        public const int RST = 1;
    }
}
