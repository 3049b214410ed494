/*
 * One ME key, 32 bytes packed: an 8-byte header followed by a 24-byte ME_CustomStruct.
 */
using System.Runtime.InteropServices;

namespace RenraDex.Keyboard.XKL68
{
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct ME_KeyStruct
    {
        public byte                                      locked;
        public byte                                      mode;
        /// <summary>
        /// nullA and nullB pad the header. The packet has no such gap: IS_CUSTOM_RGB comes straight
        /// after MODE, at 9.
        /// </summary>
        public byte                                      nullA;
        public byte                                      nullB;
        public byte                                      isCustomRGB;
        public byte                                      r;
        public byte                                      g;
        public byte                                      b;
        public ME_CustomStruct custom;
    }
}
