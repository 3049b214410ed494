/*
 * Declares one shared integer constant, RST, with the value 0x01.
 */
namespace RenraDex.Keyboard.MixSe64
{
    class SoundCommon
    {
        public const int RST = 0x01;
    }
}
