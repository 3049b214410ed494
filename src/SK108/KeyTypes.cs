using System;

namespace RenraDex.Keyboard.SK108
{
    // The key types FullKeyProg, ModModeViewModel, MixEnter and the structs in SerialStructList name:
    // ModKey and ME_Key are the class forms of ModeKeyStruct and ME_KeyStruct; the three structs below are
    // the fixed fields of ProgKey, MediaKey and ME_Custom.
    [Serializable]
    public class ModKey
    {
        public byte type;           // 0: key, 1: mouse, 2: mod
        public byte keyCol;
        public byte keyRow;
        public byte mouseButton;
        public ushort mouseX;
        public ushort mouseY;
        public byte mouseWheel;
        public byte mode;
        public ushort interval;     // unit 10 ms

        public ModKey Clone()
        {
            return (ModKey)MemberwiseClone();
        }
    }

    [Serializable]
    public class ME_Key
    {
        public byte locked;
        public byte mode;
        public byte isCustomRGB;
        public byte r;
        public byte g;
        public byte b;
        public ME_Custom custom = new ME_Custom();
    }

    // The fixed fields of a key's macro, media key and custom lighting as the device rows carry them; the
    // steps themselves come in the sequence replies (InitReply.ToKeySeq / ToMeSeq).
    public struct ProgKeyStruct
    {
        public ushort step;
        public byte isRoll;
        public byte nullA;
        public ushort rollDelay;
    }

    public struct MediaKeyStruct
    {
        public byte index;
        public byte data;
        public byte is_up_clear;
        public byte nullA;
    }

    public struct ME_CustomStruct
    {
        public byte isMulti;
        public byte isRoll;
        public ushort step;
        public uint rollDelay;
    }
}
